using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Util;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 랭킹 하나의 데이터를 담고 있는 클래스
	/// </summary>
	[System.Serializable]
	public class PvpRankData
	{
		public int rank;
		public int score;
		public string name;
		public List<int> characters;
		/// <summary>
		/// 오픈 당시에는 리스트가 없어질 수도 있도록 대비
		/// </summary>
		public List<int> AvatarList
		{
			// Stores the new empty list in the field, so later reads and serialization see it
			// instead of null.
			get { return characters ?? (characters = new List<int>()); }
		}
	}

	/// <summary>
	/// TOP30위
	/// </summary>
	[System.Serializable]
	public class ResponseTopData
	{
		public NetworkError error;
		public List<PvpRankData> pvp_top;
		public int rank;
		public int top_size;

		/// <summary>
		/// 플레이어의 현재 랭킹
		/// </summary>
		public int PlayerNowRank
		{
			get { return rank; }
		}

		/// <summary>
		/// 탑랭킹 명수
		/// </summary>
		public int TotalCount
		{
			get { return top_size; }
		}

		/// <summary>
		/// Top 랭킹
		/// </summary>
		public List<PvpRankData> TopList
		{
			// Same lazy fallback as AvatarList: a missing pvp_top becomes an empty list stored in
			// the field.
			get { return pvp_top ?? (pvp_top = new List<PvpRankData>()); }
		}
	}

	/// <summary>
	/// 상대 리스트 새로고침
	/// </summary>
	[System.Serializable]
	public class ResponseRefreshOpponent
	{
		public NetworkError error;
		public List<PvpOpponent> opp_list;
		public string opp_list_cd;
		public int crystal;
		public ScoreObject score;
	}

	/// <summary>
	/// PVP 시작
	/// </summary>
	[System.Serializable]
	public class ResponseStartPvp
	{
		public NetworkError error;
		public TicketData ticket;
		public ScoreObject score;
		public int rank;
		public JSONObject connectResult;
	}

	/// <summary>
	/// 경기 스코어
	/// </summary>
	[System.Serializable]
	public class ScoreObject
	{
		public int score;
		public int battle_count;
		public int victory;
		public int streak;
		public int status;

		public int bef_score;
		public int bef_rank;

		/// <summary>
		/// Shallow copy, but every field is an int, so the clone shares no state with the original.
		/// </summary>
		public ScoreObject Clone()
		{
			return MemberwiseClone() as ScoreObject;
		}

	}
}
