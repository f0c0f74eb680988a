/*
 * Interaction kinds sent as ints; the values start at 1.
 */
namespace ZalviMex.NetworkData
{
    public enum EInteractiveAction
    {
        Walk = 1,
        Feed,
        Award,
    }
}
