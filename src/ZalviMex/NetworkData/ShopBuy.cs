namespace ZalviMex.NetworkData
{
	/// <summary>
	/// Purchase request carrying a single id.
	/// </summary>
	public class ReqeustShopBuy
	{
		public int id;
	}

	public class ResponseShopBuy
	{
		/// <summary>
		/// 보석인 경우에만 들어온다
		/// </summary>
		public TicketData ticket;

		public RewardData reward;
		public ShopRecord record;
	}
}
