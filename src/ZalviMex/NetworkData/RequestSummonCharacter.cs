/*
 * Summon request body holding the character id.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class RequestSummonCharacter
    {
        public int id; // character_id
    }
}
