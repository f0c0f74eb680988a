using System;
using UnityEngine;

namespace ZalviMex.NetworkData
{
	[Serializable]
	public class TicketData
	{
		public const string TicketKey = "ticket";

		public int ticket_id;
		public int ticket_count;
		public int buy_count;

		public string cd_finish;
		public string last_time;

		/// <summary>
		/// Shallow copy; fields are ints and immutable strings, so changing the clone leaves the
		/// original intact.
		/// </summary>
		public TicketData Clone()
		{
			return MemberwiseClone() as TicketData;
		}
	}

	/// <summary>
	/// 티켓 구입
	/// </summary>
	[Serializable]
	public class ResponseBuyTicket
	{
		public NetworkError error;
		public TicketData ticket;
		public RewardData cost;
	}

	/// <summary>
	/// 티켓 사용 요청
	/// </summary>
	public class RequestUseTicket
	{
		public int id;
	}

	/// <summary>
	/// 티켓 사용 요청에 대한 응답
	/// </summary>
	public class ResponseUseTicket
	{
		/// <summary>
		/// 사용 결과
		/// </summary>
		public TicketData ticket;

		/// <summary>
		/// 사용 결과로 나온 보상
		/// </summary>
		public RewardData reward;
	}
}
