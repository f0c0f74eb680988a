/*
 * Gacha reply: the ticket, the cost kind and coin amount, and the rewards granted.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class ResponseDoGacha
    {
        public TicketData ticket; // 使用票券時
        public E_CostKind CostKind;
        public int cost_coin;
        public RewardData reward;
    }
}
