/*
 * Holds a raid's boss id, level and remaining hp, its end time as a string, and the participating
 * players, with helpers to parse the end time, count the seconds left and order players by points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex.NetworkData
{
	public class RaidPlayerData
	{
		public string Name;
		public string PlayerId;
		public int BattleCount;
		public int Points;
	}

	/// <summary>
	/// 레이드 (부활 포함)
	/// </summary>
	[Serializable]
	public class RaidBattleData
	{
		public string UUID;
		public int RaidEventId;
		public int RaidBossId;		// = npc_id
		public int BossLevel;
		public int NowHp;
		public string EndTimeString;
		public List<RaidPlayerData> Players;

		public DateTime GetEndTime()
		{
			return Util.DateTimeHelper.GetDateTime(this.EndTimeString);
		}

		public int GetLeftSeconds()
		{
			// Fractions are truncated toward zero, and the result turns negative once the end time
			// has passed.
			return (int)(this.GetEndTime() - Util.DateTimeHelper.DateTimeNow).TotalSeconds;
		}

		/// <summary>
		/// 포인트 순으로 정렬
		/// </summary>
		public void SortPlayersByPoints()
		{
			this.Players.Sort((RaidPlayerData x, RaidPlayerData y) =>
				{
					// y is compared with x, giving descending order, so 300 points sorts before
					// 120. Players must be non-null.
					return y.Points.CompareTo(x.Points);
				});
		}
	}
}
