/*
 * Sweep reply: biscuit count and time, sweep time and count, coins, and rewards.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class ResponseSweepData
    {
        public int biscuit;
        public string biscuit_time;
        public string battle_sweep_time;
        public int battle_sweep_count;
        public int coin;
        public RewardData reward;
    }
}
