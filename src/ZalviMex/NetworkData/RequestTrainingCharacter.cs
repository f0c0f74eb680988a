/*
 * Training request body holding the character id.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class RequestTrainingCharacter
    {
        public int id; // character_id
    }
}
