/*
 * Declares an empty event reward unit with a no-op constructor.
 */
using ZalviMex;


public class unitEventReward
{
    public unitEventReward()
    {
    }
}
