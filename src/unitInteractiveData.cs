/*
 * Tracks the player's pet interaction state: remaining feed, walk and award counts, a team space
 * count, four toy slots holding shop item UUIDs, and the daily reset and walk cooldown times.
 * SetData loads all of it from the playerinfo section of a server reply. The maximum counts and
 * the daily reset value are read from game parameters on first use and cached. Computed properties
 * turn the stored times into remaining seconds and display strings, and decide whether feeding,
 * walking or awarding is allowed now.
 */
using System;
using UnityEngine;

public class unitInteractiveData
{
	public const int PetToySlotCount = 4;

	public const string MaxFeedKey = "InteractiveFeed";
	public const string MaxWalkKey = "InteractiveWalk";
	public const string DailyResetKey = "InteractiveResetTime";

	public const string PlayerInfo = "playerinfo";

	#region 數值相關
	public int FeedCount;
	public int WalkCount;
	public int AwardCount;
	public int TeamSpaceCount;

	/// <summary>
	/// An empty string marks a free slot; the four entries match PetToySlotCount.
	/// </summary>
	public string[] PetToySlots = new string[]{string.Empty,string.Empty,string.Empty,string.Empty};
	
	public DateTime ResetTime = Util.DateTimeHelper.DateTimeNow;
	public DateTime WalkCdTime = Util.DateTimeHelper.DateTimeNow;
	#endregion
	#region 參數相關
	/// <summary>
	/// -1 means not loaded yet; the first read of the matching property fetches the parameter and
	/// caches it. A parameter whose value is itself negative is fetched again on every read.
	/// </summary>
	private int _feedCountMax = -1;
	private int _walkCountMax = -1;
	private int _dailyResetTime = -1;

	#endregion
	public int GetToySlotId(string inUUID)
	{
		// A null or empty UUID returns -1, so it never matches a free slot.
		if(string.IsNullOrEmpty(inUUID))
			return -1;
		for (int i = 0; i < PetToySlots.Length; i++)
		{
			if(PetToySlots[i] == inUUID)
				return i;
		}
		return -1;
	}

	public string GetToySlot(int inSlotId)
	{
		if(inSlotId >= PetToySlots.Length || inSlotId < 0)
			return string.Empty;
		return PetToySlots[inSlotId];
	}

	public bool SetToySlot(int inSlotId, string inShopItemUuid)
	{
		if(inSlotId >= PetToySlots.Length || inSlotId < 0)
			return false;
		PetToySlots[inSlotId] = inShopItemUuid;
		return true;
	}

	public bool IsToSlotFree(int inSlotId)
	{
		if(inSlotId < 0 || inSlotId >= PetToySlotCount)
			return false;
		return string.IsNullOrEmpty(PetToySlots[inSlotId]);
	}

	public unitShopItem GetSlotShopItem(int inSlotId)
	{
		if(inSlotId < 0 || inSlotId >= PetToySlotCount)
			return null;
		string inShopItemUuid = PetToySlots[inSlotId];
		if(string.IsNullOrEmpty(inShopItemUuid))
			return null;
		
		return ManagerSave.Player.FindShopItem(inShopItemUuid);
	}

	public int FeedCountMax
	{
		get
		{
			if (_feedCountMax < 0)
			{
				_feedCountMax = ManagerData.GameData.GetParameterInt(MaxFeedKey , 0);
			}
			return _feedCountMax;
		}
	}
	public int WalkCountMax
	{
		get
		{
			if (_walkCountMax < 0)
			{
				_walkCountMax = ManagerData.GameData.GetParameterInt(MaxWalkKey , 0);
			}
			return _walkCountMax;
		}
	}
	public int DailyResetTime
	{
		get
		{
			if (_dailyResetTime < 0)
			{
				_dailyResetTime = (int)ManagerData.GameData.GetParameterValue(DailyResetKey , 0);
			}
			return _dailyResetTime;
		}
	}

	public void SetData(JSONObject inJson)
	{
		FeedCount = inJson.GetIntValue(PlayerInfo,"player_interactive_feed");
		WalkCount = inJson.GetIntValue(PlayerInfo,"player_interactive_walk");
		AwardCount = inJson.GetIntValue(PlayerInfo,"player_interactive_award");
		ManagerSave.Player.RenewAwardCount();
		ManagerSave.Player.RenewWalkCount();
		ManagerSave.Player.RenewFeedCount();
		ResetTime = Util.DateTimeHelper.GetDateTime(inJson.GetStrValue(PlayerInfo,"player_interactive_time"));
		WalkCdTime = Util.DateTimeHelper.GetDateTime(inJson.GetStrValue(PlayerInfo, "player_interactive_walk_cd"));

		for (int i = 0; i < PetToySlotCount; i++)
		{
			// Reads exactly four entries from player_toy_layout, one per slot.
			PetToySlots[i] = inJson[PlayerInfo]["player_toy_layout"][i].str;
		}

		TeamSpaceCount = inJson.GetIntValue(PlayerInfo, "player_interactive_count");
	}

	public void SetResetTime(string inStrMs)
	{
		//ms是距離1970年的毫秒數
		ResetTime = Util.DateTimeHelper.MsToDateTime(inStrMs);
	}
	public void SetWalkCdTime(string inStrMs)
	{
		WalkCdTime = Util.DateTimeHelper.MsToDateTime(inStrMs);
	}

	#region 計算
	public string LeftTimeString => Util.DateTimeHelper.SecondsToTimeString(LeftSeconds);
	public string LeftWalkCdString => Util.DateTimeHelper.SecondsToTimeString(LeftWalkCd);
	/// <summary>
	/// Fractions are truncated, and the value turns negative once the time has passed. For example,
	/// a ResetTime 90.7 seconds ahead gives 90, which LeftTimeString formats.
	/// </summary>
	public int LeftSeconds => (int)(ResetTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds;
	public int LeftWalkCd => (int)(WalkCdTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds;

	public bool Feedable => FeedCount > 0;
	/// <summary>
	/// Walking needs both a remaining count and an expired cooldown, meaning LeftWalkCd is zero or
	/// less.
	/// </summary>
	public bool Walkable => WalkCount > 0 && LeftWalkCd <= 0;
	public bool Awardable => AwardCount > 0;
	#endregion

}
