/*
 * Summon reply: the reward data and a list of destroy data.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class ResponseSummonCharacter
    {
        public RewardData reward;
        public List<DestroyData> destroy;
    }
}
