namespace ZalviMex.NetworkData
{
    /// <summary>
    /// Request
    /// </summary>
    public class RequestDecorationBuy
    {
        public int id; // id is decoration shop id
    }

    /// <summary>
    /// buy Response
    /// </summary>
    public class ResponseDecorationBuy
    {
        public RewardData reward;
        /// <summary>
        /// CostData.GetPlayerValues returns an empty list when player is null or empty.
        /// </summary>
        public CostData cost;
    }
}
