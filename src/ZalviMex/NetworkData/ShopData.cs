/*
 * Serializable shop item, item-use request and response, and purchase record types.
 * ShopRecord.time defaults to "0" and is converted to a DateTime by Util.DateTimeHelper in
 * GetRefreshTime.
 */
using System;

namespace ZalviMex.NetworkData
{
	[Serializable]
	public class ShopItemData
	{
		public int shopitem_id;
		public string shopitem_uuid;
		public int shopitem_count;

		/// <summary>
		/// 보여줄 때만 쓸 수 있다
		/// </summary>
		public int CountDiff { get; set; }
	}

	[Serializable]
	public class RequestShopItemUse
	{
		public int id; // shopitem_id
		public int character_id;
		public int toyplace;
	}

	[Serializable]
	public class ResponseShoptItemUse
	{
		public NetworkError error;
		public System.Collections.Generic.List<Take> take;
		public AwardBuffData character_buff;
		public BuffData buff;
		public int character_id;
	}

	[Serializable]
	public class ShopRecord
	{
		public int id;
		public int count;
		/// <summary>
		/// A record whose server reply carried no time still parses from "0".
		/// </summary>
		public string time = "0";

		public DateTime GetRefreshTime()
		{
			return Util.DateTimeHelper.GetDateTime(this.time);
		}
	}
}
