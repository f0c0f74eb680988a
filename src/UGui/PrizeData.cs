/*
 * Bare data holder: a kind, an ID, a count and character-experience data.
 */
namespace UGui
{
    public class PrizeData
    {
        public E_OwnerKind eKind;
        public int ID;
        public int Count;
        public ZalviMex.NetworkData.CharacterExpData CharacterExp;
    }
}
