/*
 * Reply to the new-start reward request, carrying the reward data.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class ResponseNewStrtRewardData
    {
        public RewardData reward;
    }
}
