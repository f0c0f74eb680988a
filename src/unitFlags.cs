/*
 * Keeps the player's progress flags as in-memory lists that other code reads through the public
 * properties: event unlocks, battle results with stars per difficulty, missions, achievements,
 * album entries and mix-table recipes. SetAllFlag clears every list and rebuilds them from one
 * JSON blob. Each Refresh method asks ManagerConnect.Info for one category; once
 * ServerCallbackCheck accepts the reply, it replaces that list and then calls the optional
 * finished callback. Battle, album and mix entries are merged into existing ones rather than added
 * twice. Query methods combine these lists with static data from ManagerData.GameData, for example
 * to find the highest reached main-story chapter and stage.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Util;

public class unitFlags
{
	#region Instance Variable
	/// <summary>	  
	/// 玩家所有解鎖關卡  
	/// </summary>
	private List<EventFlag> listEventFlags = new List<EventFlag>();
	/// <summary>
	/// 玩家所有戰鬥旗標
	/// </summary>
	private List<BattleFlag> listBattleFlags = new List<BattleFlag>();
	/// <summary>	 	
	/// 玩家任務旗標	
	/// </summary>
	private List<unitMission> listMissionFlags = new List<unitMission>();
	/// <summary>
	/// 玩家成就旗標
	/// </summary>
	private List<unitAchievement> listAchievementFlags = new List<unitAchievement>();
	/// <summary>
	/// 圖鑑旗標
	/// </summary>
	private List<AlbumFlag> listAlbumFlags = new List<AlbumFlag>();
	/// <summary>
	/// 配方旗標
	/// </summary>
	private List<unitMix> listMixtableFlags = new List<unitMix>();
	
	#endregion Instance Variable
	
	#region Public Function	
	/// <summary>
	/// 設置所有資訊
	/// </summary>
	/// <param name="_value"></param>
	public void SetAllFlag(JSONObject _value)
	{		
		// Every list is emptied first so the blob fully replaces the old state.
		listAlbumFlags.Clear();
		listEventFlags.Clear();
		listBattleFlags.Clear();
		listAchievementFlags.Clear();
		listMissionFlags.Clear();
		listMixtableFlags.Clear();

		{
			for (int i = 0; i < _value["flags_album"].Count; ++i)
			{
				// Album entries without a kind field are skipped.
				if (!_value["flags_album"][i].HasField("kind"))
					continue;
				
				AlbumFlag newData = new AlbumFlag();
				newData.Kind = (eAlbumType)_value["flags_album"][i]["kind"].IntNum;
				newData.DataID = _value["flags_album"][i]["id"].IntNum;
				
				// Contains relies on AlbumFlag's Equals to skip entries already in the list.
				if (!listAlbumFlags.Contains(newData))
				listAlbumFlags.Add(newData);
			}
		}		
		
		for (int i = 0;i < _value["flags_event"].Count;i ++)
		{
			EventFlag data = new EventFlag();
			data.EventID = _value["flags_event"][i]["flags_event_id"].IntNum;
			listEventFlags.Add(data);
		}

		for (int i = 0; i < _value["flags_battle"].Count; i++)
		{
			JSONObject data = _value["flags_battle"][i];
			
			int inID = data.GetIntValue("flags_battle_id");
			// The difficulty comes from the type field and is cast to eBattleDifficulty.
			int type = data.GetIntValue(0,"type");
			string star = data.GetStrValue("flags_battle_star");
			
			// The star string is read one character per star, where '1' means earned; for example
			// "101" gives [true, false, true]. A missing string, or one whose length is not three,
			// leaves all three stars false.
			bool[] tmpBattleStar = new bool[3];
			if (!string.IsNullOrEmpty(star))
			{
				for (int j = 0; j < tmpBattleStar.Length; ++j)
				{
					int index = tmpBattleStar.Length - 1 - j;
					tmpBattleStar[index] = star.Length == tmpBattleStar.Length ? star[index].Equals('1') : false;
				}
			}
				
			// AddBattleFlag merges into an existing entry with the same battle and difficulty
			// instead of adding a second one.
			AddBattleFlag(inID, tmpBattleStar, (eBattleDifficulty)type);
		}

		for (int i = 0;i < _value["flags_achievement"].Count;i ++)
		{
			unitAchievement data = new unitAchievement();
			data.SetInfo(_value["flags_achievement"][i]);
			listAchievementFlags.Add(data);
		}
		
		for (int i = 0;i < _value["flags_mission"].Count;i ++)
		{
			unitMission data = new unitMission();
			data.SetInfo(_value["flags_mission"][i]);
			listMissionFlags.Add(data);
		}
				
		SetMixDatas(_value["flags_mixtable"],true);
	}
	#region Mix 處理
	public unitMix GetMixData(int inId)
	{
		return listMixtableFlags.Find(x => x.ID == inId);
	}
	public bool IsMixExist(int inId)
	{
		return listMixtableFlags.Exists(x => x.ID == inId);
	}
	public void SetMixDatas(JSONObject inJsonMixs,bool inClear = false)
	{
		// The list is emptied on every call, whatever inClear says, so a null or empty array
		// leaves no recipes.
		listMixtableFlags.Clear();
		
		if(inJsonMixs == null)
		{
			return;
		}
		
		for (int i = 0; i < inJsonMixs.Count; i++)
		{
			JSONObject mixJson = inJsonMixs[i];
			// Each element is turned back into text and parsed with Unity's JsonUtility into the
			// network MixData shape, then merged by ID.
			ZalviMex.NetworkData.MixData data = UnityEngine.JsonUtility.FromJson<ZalviMex.NetworkData.MixData>(mixJson.ToString());
			SetMixData(data);
		}
	}
	public void SetMixData(ZalviMex.NetworkData.MixData inData)
	{
		// A recipe already present with this ID only has its level updated. Otherwise a new
		// unitMix is added, with its static Info fetched from game data.
		unitMix mixData = listMixtableFlags.Find(x => x.ID == inData.flags_mixtable_id);
		if(mixData == null)
		{
			listMixtableFlags.Add(new unitMix()
			{
				ID = inData.flags_mixtable_id,
				Info = ManagerData.GameData.GetMix(inData.flags_mixtable_id),
				Level = inData.lv,
			});
		}
		else
		{
			mixData.Level = inData.lv;
		}
	}
	#endregion
	/// <summary>
	/// 更新事件旗標
	/// </summary>
	public void RefreshEventFlags(Action _onFinished = null)
	{
		// The handler runs when the reply arrives. If ServerCallbackCheck rejects the reply, the
		// list stays as it was and _onFinished is not called.
		ManagerConnect.Info.GetFlagsEvent((_callback) =>{
			string errorMassage = "EventFlags";
			if(!ManagerInfo.ServerCallbackCheck(errorMassage, _callback))
				return;
						
			listEventFlags.Clear();

			for (int i = 0; i < _callback["flags_event"].Count; i++)
			{
				EventFlag data = new EventFlag();
				data.Init();
				data.EventID = _callback["flags_event"][i]["flags_event_id"].IntNum;
				listEventFlags.Add(data);
			}

            // Among the Refresh methods, only this one sends a framework message, and it does so
            // before the finished callback.
            FrameworkManager.Instance.SendMessage("RefreshEventFlags");

            if (_onFinished != null)
				_onFinished();
        });
	}
	
	/// <summary>
	/// 更新戰鬥旗標
	/// </summary>
	public void RefreshBattleFlags(Action _onFinished = null)
	{
		ManagerConnect.Info.GetFlagsBattle((_callback) =>{
			string errorMassage = "BattleFlags";
			if(!ManagerInfo.ServerCallbackCheck(errorMassage, _callback))
				return;
			
			listBattleFlags.Clear();

			for (int i = 0; i < _callback["flags_battle"].Count; i++)
			{
				BattleFlag data = new BattleFlag();
				data.Init();
				data.BattleID = _callback["flags_battle"][i]["flags_battle_id"].IntNum;
				data.Difficulty = (eBattleDifficulty)_callback["flags_battle"][i].GetIntValue(0,"type");

				string star = _callback["flags_battle"][i].GetStrValue("flags_battle_star");
				if (!string.IsNullOrEmpty(star))
				{
					for (int j = 0; j < data.BattleStar.Length; ++j)
					{
						// Stars are parsed the same way as in SetAllFlag. Here, though, each entry
						// is added directly instead of going through AddBattleFlag, so entries
						// with the same battle and difficulty are not merged.
						data.BattleStar[data.BattleStar.Length - 1 - j] = star.Length == data.BattleStar.Length ? star[data.BattleStar.Length - 1 - j].Equals('1') : false;
					}
				}			

				listBattleFlags.Add(data);
            }

			if (_onFinished != null)
				_onFinished();
        });
	}
	
	/// <summary>
	/// 更新任務旗標
	/// </summary>
	public void RefreshMissionFlags(Action _onFinished = null)
	{
		ManagerConnect.Info.GetFlagsMission((_callback) =>{
			string errorMassage = "MissionFlags";
			if(!ManagerInfo.ServerCallbackCheck(errorMassage, _callback))
				return;

			listMissionFlags.Clear();

			for (int i = 0; i < _callback["flags_mission"].Count; i++)
			{
				unitMission data = new unitMission();
				data.SetInfo(_callback["flags_mission"][i]);
				listMissionFlags.Add(data);
			}
			
			if (_onFinished != null)
				_onFinished();
        });
	}
	
	/// <summary>
	/// 更新配方旗標
	/// </summary>
	public void RefreshMixtableFlags(Action _onFinished = null)
	{
		ManagerConnect.Info.GetFlagsMixTable((_callback) =>{
			string errorMassage = "MixTable";
			if(!ManagerInfo.ServerCallbackCheck(errorMassage, _callback))
				return;
			
			SetMixDatas(_callback["flags_mixtable"],true);
			if (_onFinished != null)
				_onFinished();
		});
	}
	
	/// <summary>
	/// 更新配方旗標
	/// </summary>
	public void AddMixTableFlags(List<ZalviMex.NetworkData.MixData> inMixDatas)
	{
		if(inMixDatas == null)
		{
			return;
		}
		
		// Merges each record by ID without clearing the list, unlike SetMixDatas.
		foreach(var temp in inMixDatas)
		{
			SetMixData(temp);
		}
	}
	/// <summary>
	/// 更新成就旗標
	/// </summary>
	public void RefreshAchiFlags(Action _onFinished = null)
	{
		ManagerConnect.Info.GetFlagsAchievement((_callback) =>{
			string errorMassage = "Achi";
			if(!ManagerInfo.ServerCallbackCheck(errorMassage, _callback))
				return;
						
			listAchievementFlags.Clear();

			for (int i = 0; i < _callback["flags_achievement"].Count; i++)
			{
				unitAchievement data = new unitAchievement();
				data.SetInfo(_callback["flags_achievement"][i]);
				listAchievementFlags.Add(data);
			}
			
			if (_onFinished != null)
				_onFinished();
        });
	}
	
	public void RefreshAlbum(Action _onFinished = null)
	{
		ManagerConnect.Info.GetFlagsAlbum((_value) =>{
			// Album entries are appended to the current list without clearing it, skipping any
			// already present.
			for (int i = 0; i < _value["flags_album"].Count; ++i)
			{
				if (!_value["flags_album"][i].HasField("kind"))
					continue;
				
				AlbumFlag newData = new AlbumFlag();
				newData.Kind = (eAlbumType)_value["flags_album"][i]["kind"].IntNum;
				newData.DataID = _value["flags_album"][i]["id"].IntNum;
				
				if (!listAlbumFlags.Contains(newData))
				listAlbumFlags.Add(newData);
			}
			
			if (_onFinished != null)
				_onFinished();
        });
	}

	/// <summary>	  
	/// 增加圖鑑旗標 
	/// </summary>
	public void AddAlbumFlag(eAlbumType inType, int inID)
	{
		if (!HasAlbumFlag(inType, inID))
		{
			AlbumFlag tmpFlag = new AlbumFlag();
			tmpFlag.Kind = inType;
			tmpFlag.DataID = inID;
			listAlbumFlags.Add(tmpFlag);
		}
	}
	
	/// <summary>	  
	/// 是否有圖鑑旗標 
	/// </summary>
	public bool HasAlbumFlag(eAlbumType inType, int inID)
	{
		return listAlbumFlags.Exists(x => x.Kind == inType && x.DataID == inID);
	}
	
	/// <summary>	  
	/// 取得圖鑑旗標數量 
	/// </summary>
	public int GetAlbumFlagCount(eAlbumType inType)
	{
		return listAlbumFlags.Count(x=>x.Kind == inType);
	}
	
	#endregion Public Function
	
	#region Public Property
	public List<EventFlag> EventFlags { get { return listEventFlags; } }
	public List<BattleFlag> BattleFlags { get { return listBattleFlags; } }
	public List<unitMission> MissionFlags { get { return listMissionFlags; } }
	public List<unitAchievement> AchievementFlags { get { return listAchievementFlags; } }
	public List<AlbumFlag> AlbumFlags { get { return listAlbumFlags; } }
	
	public List<unitMix> MixtableFlags { get { return listMixtableFlags; } }

	public unitMix FindMixByItem(int inItemId)
	{
		// Matches on the item a recipe produces (Info.ItemId), not on the recipe ID; baseItem uses
		// this to find its level. If several recipes make the same item, the first in the list
		// wins.
		return MixtableFlags.Find(x=>x.Info.ItemId == inItemId);
	}
	#endregion Public Property
	
	#region Achievement Function
	/// <summary>
	/// 想server送成就值
	/// </summary>
	/// <param name="_AchievementID"></param>
	/// <param name="_AchievementValue"></param>
	public void SendAchievement(int _AchievementID, int _AchievementValue, Action _onFinished = null)
	{
		// 封包類型
		{
			JSONObject jsonValue = new JSONObject();
			jsonValue.AddField("achievement_id",_AchievementID);
			jsonValue.AddField("achievement_value",_AchievementValue);
			
			ManagerConnect.Revision.DoAchievement(jsonValue,(_callback) =>{
				string errorMassage = "Achievement";
				if(!ManagerInfo.ServerCallbackCheck(errorMassage, _callback))
					return;

				// The reply names the achievement. An existing entry only has its CurrentValue
				// replaced; otherwise a new entry is built from the whole reply.
				unitAchievement achievement =GetAchievement(_callback["flags_achievement_id"].IntNum);
				if (achievement != null)
				{
					listAchievementFlags.Find(x => x.DataID == _callback["flags_achievement_id"].IntNum).CurrentValue = _callback["flags_achievement_value"].IntNum;
				}
				else
				{
					achievement = new unitAchievement();
					achievement.SetInfo(_callback);
					listAchievementFlags.Add(achievement);
				}
				if (_onFinished != null)
					_onFinished();
			});
		}

	}

	/// <summary>
	/// 取得成就資訊
	/// </summary>
	/// <param name="_ID"></param>
	public unitAchievement GetAchievement(int _ID)
	{
		return listAchievementFlags.Find(x=>x.DataID == _ID); 
	}
	
	public List<unitAchievement> AllAchievement()
	{
		// Daily achievements are left out.
		return listAchievementFlags.FindAll(x=>x.bDaily == false);
	}
	#endregion Achievement Function
	
	#region Battle Function
	/// <summary>
	/// 取得戰鬥旗標
	/// </summary>
	/// <param name="_battleFlag"></param>
	/// <returns></returns>
	public BattleFlag GetBattleFlag(int inID, eBattleDifficulty inType = eBattleDifficulty.Easy)
	{
		return listBattleFlags.Find(x=>x.BattleID == inID && x.Difficulty == inType);
	}

	/// <summary>
	/// 是否已經完成這場戰鬥
	/// </summary>
	/// <param name="_battleFlag"></param>
	/// <returns></returns>
	public bool HasBattleFlag(int _battleFlag, eBattleDifficulty inType = eBattleDifficulty.Easy)
	{
		int battleIndex = listBattleFlags.FindIndex(x => (x.BattleID == _battleFlag && x.Difficulty == inType));

		if(battleIndex < 0)
			return false;
		else
			return true;
	}

	public void AddBattleFlag(int inID, bool[] inStar, eBattleDifficulty inType = eBattleDifficulty.Easy)
	{
		if (listBattleFlags.Exists(x => (x.BattleID == inID && x.Difficulty == inType)))
		{
			BattleFlag tmpFlag = listBattleFlags.Find(x => (x.BattleID == inID && x.Difficulty == inType));
			// New stars are OR-ed in, so a later, weaker result never removes an earned star.
			// inStar must be at least as long as BattleStarArray.
			for (int i = 0; i < tmpFlag.BattleStarArray.Length; ++i)
			{
				tmpFlag.BattleStarArray[i] |= inStar[i];
			}
		}
		else
		{
			BattleFlag tmpFlag = new BattleFlag();
			tmpFlag.Init();
			tmpFlag.BattleID = inID;
			tmpFlag.Difficulty = inType;
			tmpFlag.BattleStar = inStar;
			listBattleFlags.Add(tmpFlag);
		}
	}
	#endregion Battle Function
	
	#region Event Function
	/// <summary>
	/// 確認事件旗標
	/// </summary>
	/// <param name="_eventID"></param>
	/// <returns></returns>
	public bool ChcekEvent(int _eventID)
	{
		bool bReturn = false;

		int eventIndex = listEventFlags.FindIndex(x=>x.EventID.Equals(_eventID));
		if(eventIndex >= 0) 
		{
			bReturn = true;
		}

		return bReturn;
	}
    /// <summary>
    /// 目前最高關卡
    /// </summary>
    /// <param name="inChapterIndex"></param>
    /// <returns></returns>
    public int GetMainBattleEventMaxStageIndex(int inChapterIndex)
    {
        // Scans unlocked events for battle events in the requested chapter and keeps the largest
        // stage number. Chapter and stage are stored as strings, and a failed TryParse writes 0,
        // so such an event never matches a chapter of 1 or more.
        int result = 0;

        for (int i = 0; i < listEventFlags.Count; i++)
        {
            baseEvent baseEvent = ManagerData.GameData.GetEvent(listEventFlags[i].EventID);
            if (baseEvent.Kind != E_EventKind.Battle)
            {
                continue;
            }
            int stgIndex = 1;
            int charterIndex = 1;
            int.TryParse(baseEvent.CharterIndex, out charterIndex);
            int.TryParse(baseEvent.StageIndex, out stgIndex);
            if (charterIndex == inChapterIndex)
            {
                if (stgIndex > result)
                {
                    result = stgIndex;
                }
            }
        }

		//read data in 
		int datamaxStageIndex = ManagerData.GameData.GetMainBattleEventMaxStageIndex(inChapterIndex);

		//只有當判斷有解鎖下一關才判斷是否為最後關卡
		if (result < datamaxStageIndex)
		{
			// The next stage also counts as reached when it has no battle (BattleID 0) and the
			// mission named by its MarkFinishedMissionID is at Step 1. For example: highest
			// unlocked stage 3 of 5, stage 4 gated by a mission at Step 1, so the result is 4.
			baseEvent nextEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(inChapterIndex, result + 1);
			//解鎖條件是任務
			if (nextEvent.BattleID == 0)
			{
				// Missions are read through ManagerSave.Flags rather than this instance's list.
				List<unitMission> missions = ManagerSave.Flags.MissionFlags;
				foreach(var mission in missions)
				{
					if (mission.ID == nextEvent.MarkFinishedMissionID && mission.Step == 1)
					{
						return result + 1;
					}
				}
			}
		}

        return result;
    }

    /// <summary>
    /// 目前最高章節
    /// </summary>
    /// <returns></returns>
    public int GetMainBattleEventMaxChapterIndex()
    {
		//default
        int result = 1;

        // The result starts at 1, so a player with no battle events is in chapter 1. A chapter
        // string that fails to parse becomes 0 and never raises the result.
        for (int i = 0; i < listEventFlags.Count; i++)
        {
            baseEvent baseEvent = ManagerData.GameData.GetEvent(listEventFlags[i].EventID);
            if (baseEvent.Kind != E_EventKind.Battle)
            {
                continue;
            }
            int charterIndex = 1;
            int.TryParse(baseEvent.CharterIndex, out charterIndex);
            if (charterIndex > result)
            {
                result = charterIndex;
            }
        }
        return result;
    }

	//是否已經解鎖最後的關卡
	public bool IsPassMainBattleEventLastStage()
	{
		// Looks up the last-stage event of the highest reached chapter; an event ID of 0 means
		// none was found, which gives false. A mission-gated stage counts as passed when its
		// mission is at Step 1; otherwise the event itself must be unlocked.
		int counter = GetMainBattleEventMaxChapterIndex();
		baseEvent baseEvent = ManagerData.GameData.GetMainBattleMaxStageIndexEvent(counter);
		if (baseEvent.ID != 0)
		{
			//解鎖條件是任務
			if (baseEvent.BattleID == 0)
			{
				List<unitMission> missions = ManagerSave.Flags.MissionFlags;
				foreach (var mission in missions)
				{
					if (mission.ID == baseEvent.MarkFinishedMissionID && mission.Step == 1)
					{
						return true;
					}
				}
				return false;
			}
			else
				return ChcekEvent(baseEvent.ID);
		}
		return false;
		
	}
	
	/// <summary>
	/// 確認戰鬥旗標
	/// </summary>
	/// <param name="_battleID"></param>
	/// <returns></returns>
	public bool CheckBattle(int _battleID)
	{
		bool bReturn = false;

		// Matches any difficulty, unlike HasBattleFlag, which also filters by difficulty.
		int battleIndex = listBattleFlags.FindIndex(x=>x.BattleID.Equals(_battleID));
		// stage旗標
		if (battleIndex >= 0)
		{
			bReturn = true;
		}
		
		return bReturn;
	}
	#endregion Event Function
	
	#region Mission Function
	/// <summary>
	/// 透過類型取得任務資訊
	/// </summary>
	/// <param name="MissionKind"></param>
	/// <param name="_result"></param>
	public void GetMissionByKind(int MissionKind, ref List<unitMission> _result)
	{
		int size = listMissionFlags.Count;
		for (int i = 0; i < size; ++i)
		{
			// Each mission's Specialty from game data is compared, as an int, with MissionKind.
			// Matches are appended, so _result must already exist and is not cleared first.
			if ((int)ManagerData.GameData.GetMission(listMissionFlags[i].ID).Specialty != MissionKind)
				continue;

			_result.Add(listMissionFlags[i]);
		}
	}
	#endregion Mission Function
	
	#region Achievement Function	
	/// <summary>
	/// 取得成就資訊
	/// </summary>
	/// <param name="Kind">-1 = 重設 / 0 = 成就 / 1= 每日</param>
	/// <param name="_result"></param>
	public void GetAchievementByKind(int Kind, ref List<unitAchievement> _result)
	{
		int size = listAchievementFlags.Count;
		for (int i = 0; i < size; ++i)
		{
			baseAchievement _baseAchievement = ManagerData.GameData.GetAchievement(listAchievementFlags[i].DataID);
			
			// A Kind above 1 takes every entry. Otherwise an entry is kept only when its bDaily
			// equals Kind > 0: 1 keeps daily achievements, and 0 or any negative value keeps the
			// others.
			if (Kind > 1)
			{
				_result.Add(listAchievementFlags[i]);
			}
			else
			{
				if ((_baseAchievement.bDaily == true) != (Kind > 0))
					continue;

				_result.Add(listAchievementFlags[i]);
			}
		}
	}
	#endregion
}
