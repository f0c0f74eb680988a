/*
 * Holds the state of one battle in progress, so that it can be sent to and restored from the
 * server and so that the game can return to the scene it came from. Setup and SetupPvp start a
 * battle by running Init and filling in the basics. The two begin-cache methods load server
 * rewards, drops and support items, and the Set*Cache methods copy live fighter, item and
 * condition state into the cache. GetCache writes everything as a "wave_info" JSON object, and
 * SetCache reads that same shape back. A separate LocalSaveData part (talk IDs, camera, character
 * and NPC transforms) goes to PlayerPrefs under strBattlePref, and chapter page choices go under
 * strChapterPref. Because this is a struct, calling a method on a copy changes only that copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;
using ZalviMex;
using UGui;

[System.Serializable]
public struct NewBattleCache
{
    /// <summary>
    /// Setup sets this true, and so does SetCache when the payload has wave_info. Init and Clear
    /// set it false, and IsCacheExist returns it. SetupPvp leaves it false after its Init.
    /// </summary>
    public bool IsExist;
    /// <summary>
    /// Init sets this true and no shown code sets it false, so it only tells whether Init has run
    /// at least once on this value.
    /// </summary>
    public bool IsInitDone;
    /// <summary>
    /// Controls both sides of enemy persistence: GetCache writes EnemyCache and SetCache reads it
    /// only when this is true, and SetEnemyCache does nothing when it is false.
    /// </summary>
    public bool UseEnemyData;
    public bool UseFirstWave;
    public bool IsEverHeal;
    /// <summary>
    /// Only SetupPvp sets this true, and Init resets it, so any later Setup or SetCache clears it.
    /// </summary>
    public bool IsLastGamePvp;

    /// <summary>
    /// Cache data 存檔所用的KEY
    /// </summary>
    public static string strBattlePref = "NewBattleCache";
    /// <summary>
    /// PlayerPrefs key for a JSON object that maps "Chapter_N" to the last picked page of chapter
    /// N.
    /// </summary>
    public static string strChapterPref = "StageCache";

    /// <summary>
    /// Together with Difficulty, selects the saved BattleFlag whose star results Setup copies in.
    /// </summary>
    public int BattleID;
    /// <summary>
    /// Its decimal digits are parsed by PickCurChapter and PickStagePage, and BattleBeginLocalCache
    /// looks the event up by this ID. Setup skips stage caching when it is zero.
    /// </summary>
    public int EventID;
    public int FinalWave;
    /// <summary>
    /// Build index of the scene that was active when Setup or SetupPvp ran.
    /// </summary>
    public int PreSceneIdx;
    /// <summary>
    /// BattleBeginCache takes this from reward_count, while NewBattleBeginCache sets it to the
    /// number of drop entries.
    /// </summary>
    public int RewardCount;
    public int CurDropCount;

    /// <summary>
    /// 戰鬥結果評價記錄 </summary>
    public bool[] BattleStarArray;

    /// <summary>
    /// 現在回合數 </summary>
    public int NowRound;
    /// <summary>
    /// 總回數 </summary>
    public int TotalRound;

    public ItemCacheData ItemCache;
    public HelperCacheData FriendCache;
    /// <summary>
    /// Init fills each side with six default fighters, but SetFighterJson, SetPlayerCache and
    /// SetEnemyCache clear and refill them, so afterwards the count follows their input.
    /// </summary>
    public List<FighterCacheData> PlayerCache;
    public List<FighterCacheData> EnemyCache;
    /// <summary>
    /// Init fills this with four all-zero rewards. Both begin-cache methods clear and refill it,
    /// and SetupPvp leaves it empty.
    /// </summary>
    public List<ZalviMex.NetworkData.RewardInfo> LotteryCache;
    
    public LocalSaveData LocalData;
    public BattleConditionData ConditionData;
	public List<baseGift> DropGift;
	/// <summary>
	/// Support items from friend_give. UseSupportItem marks entries in place, and GetNowSupportItem
	/// walks them in list order.
	/// </summary>
	public List<SupportItem> SupportList;
    public eBattleType BattleType;              // 戰鬥模式
    public PvpOpponent PvpData;                 // PVP 用
    public eBattleDifficulty Difficulty;

    /// <summary>
    /// Resets every flag and counter and allocates fresh lists, arrays and nested data, so anything
    /// held before is dropped. BattleID, EventID, BattleType and Difficulty are not touched here.
    /// Setup, SetupPvp and SetCache all call this first, and every method that indexes a list or
    /// array depends on it having run.
    /// </summary>
    public void Init()
    {
        IsExist = false;
        IsInitDone = true;

        UseEnemyData = false;
        UseFirstWave = false;
        IsEverHeal = false;
        IsLastGamePvp = false;

        FinalWave = 0;
        PreSceneIdx = 0;
        RewardCount = 0;
        CurDropCount = 0;
        // Three slots, matching the BattleStar_0..2 keys used by GetCache and SetCache and the
        // copy length in Setup.
        BattleStarArray = new bool[3];

        NowRound = 0;
        TotalRound = 0;
        
        ItemCache = new ItemCacheData();
        FriendCache = new HelperCacheData();
        PlayerCache = new List<FighterCacheData>();
        EnemyCache = new List<FighterCacheData>();
        LotteryCache = new List<ZalviMex.NetworkData.RewardInfo>();
        LocalData = new LocalSaveData();
        ConditionData = new BattleConditionData();
		DropGift = new List<baseGift>();
        SupportList = new List<SupportItem>();
        PvpData = new PvpOpponent();
        
        // The nested Init calls allocate the item arrays, the skill level array and the condition
        // lists. Without them, the loops in GetCache and SetCache would hit null arrays.
        ItemCache.Init();
        FriendCache.Init();
        LocalData.Init();
        ConditionData.Init();
        

        // 玩家戰鬥資料
        for (int i = 0; i < 6; ++i)
        {
            FighterCacheData data = new FighterCacheData();
            data.Init();
            PlayerCache.Add(data);
        }
        
        // 敵方戰鬥資料
        for (int i = 0; i < 6; ++i)
        {
            FighterCacheData data = new FighterCacheData();
            data.Init();
            EnemyCache.Add(data);
        }

        // 抽獎資料
        for (int i = 0; i < 4; ++i)
        {
            // Each placeholder is built from three zeros, in the same kind, id, count order that
            // the begin-cache methods later fill.
            ZalviMex.NetworkData.RewardInfo data = new ZalviMex.NetworkData.RewardInfo(new List<int>() { 0, 0, 0 });
            LotteryCache.Add(data);
        }
    }

    /// <summary>
    /// 檢查是否有暫存的資料
    /// </summary>
    /// <returns></returns>
    public bool IsCacheExist()
    {
        return IsExist;
    }

    /// <summary>
    /// 設定關卡會用的基本資料
    /// </summary>
    /// <param name="inEventID"></param>
    /// <param name="inBattleID"></param>
    /// <param name="eType"></param>
    /// <param name="bStageCache"></param>
    /// <param name="cacheEventObjName"></param>
    public void Setup(int inEventID, int inBattleID, eBattleDifficulty eType = eBattleDifficulty.Easy, bool bStageCache = true, string cacheEventObjName = "")
    {
        // Init wipes any earlier battle, including a PvP setup.
        Init();
        IsExist = true;
        BattleID = inBattleID;
        Difficulty = eType;
        EventID = inEventID;
        BattleType = eBattleType.PVE;

        // Copies the stars already earned for this battle and difficulty. If the flag has none,
        // all three stay false from Init. Array.Copy copies BattleStarArray.Length elements, so a
        // stored array must hold at least three.
        BattleFlag bf = ManagerSave.Flags.GetBattleFlag(BattleID, Difficulty);
        if (bf.BattleStarArray != null)
            Array.Copy(bf.BattleStarArray, BattleStarArray, BattleStarArray.Length);

        PreSceneIdx = SceneManager.GetActiveScene().buildIndex;

        // BattleBeginLocalCache later finds the NPC object by this name to save its scale.
        LocalData.BattleEventObjName = cacheEventObjName;
        // For example, Setup(10203, …) with the default bStageCache writes Chapter_2 = 3 to the
        // stage cache.
        if (bStageCache && inEventID != 0) SetStageCahce();
    }

    /// <summary>
    /// 與 Setup 類型，但用於設定PVP Battle的資料 
    /// </summary>
    /// <param name="inInfo"></param>
    public void SetupPvp(PvpOpponent inInfo)
    {
        // Init adds four placeholder lottery entries, so they are cleared right after it: a PvP
        // battle starts with no lottery or drops.
        Init();
        LotteryCache.Clear();
        DropGift.Clear();
        IsLastGamePvp = true;
        BattleType = eBattleType.PVP;

        PreSceneIdx = SceneManager.GetActiveScene().buildIndex;
        // Stores the result of inInfo.Clone(). EnemyLeaderIndex and GetEnemyLeaderData read from
        // it.
        PvpData = inInfo.Clone();
    }

    /// <summary>
    /// 將選擇的關卡的章節與頁數記錄到PlayerPrefs中
    /// </summary>
    private void SetStageCahce()
    {
        // This is a read-modify-write of the whole JSON object, so the pages already stored for
        // other chapters are kept.
        string strData = PlayerPrefs.GetString(strChapterPref);
        JSONObject jData;
        jData = string.IsNullOrEmpty(strData) ? new JSONObject() : new JSONObject(strData);

        int ChapterIdx = PickCurChapter;
        int Page = PickStagePage;

        string KeyStr = "Chapter_" + ChapterIdx.ToString();
        // AddField is used when the key is absent and SetField when it exists, so each chapter key
        // appears once and the latest page wins.
        if (!jData.HasField(KeyStr))
            jData.AddField(KeyStr, Page);
        else
            jData.SetField(KeyStr, Page);

        PlayerPrefs.SetString(strChapterPref, jData.ToString());
    }

    /// <summary>
    /// 讀取現在的EventID解析出章節數
    /// </summary>
    public int PickCurChapter
    {
        get
        {
            // Takes the two digits after the first one. For example, EventID 10203 gives "10203",
            // then "02", then chapter 2. A one-digit ID returns 0.
            string IntToStr = EventID.ToString();
            if (string.IsNullOrEmpty(IntToStr) || IntToStr.Length < 2) return 0;
            return int.Parse(IntToStr.Substring(1, 2));
        }
    }

    /// <summary>
    /// 讀取現在的EventID解析出該選到的頁數
    /// </summary>
    public int PickStagePage
    {
        get
        {
            // Takes the fourth and fifth digits. For example, EventID 10203 gives "03", so page 3.
            string IntToStr = EventID.ToString();
            return int.Parse(IntToStr.Substring(3, 2));
        }
    }

    /// <summary>
    /// 取得指定的章節頁數
    /// </summary>
    /// <param name="_chapter"></param>
    /// <returns></returns>
    public int GetStagePage(int _chapter)
    {
        // Returns the stored page for the chapter. It returns 1 when nothing is stored, the key is
        // missing, or the stored value is not positive. For example, after Setup(10203),
        // GetStagePage(2) returns 3.
        string keyStr = "Chapter_" + _chapter.ToString();
        string strData = PlayerPrefs.GetString(strChapterPref);
        if (string.IsNullOrEmpty(strData)) return 1;

        JSONObject jData = new JSONObject(strData);
        if (!jData.HasField(keyStr) || jData[keyStr].IntNum <= 0) return 1;

        return jData[keyStr].IntNum;
    }

    /// <summary>
    /// 清除暫存的資料
    /// </summary>
    public void Clear()
    {
        // Resets only IsExist, the talk fields of LocalData and the stored local cache. Fighter,
        // item and reward data stay in memory until the next Init.
        IsExist = false;
        ClearTalk();
        ClearFailedTalk();
        ClearLocalCache();
    }

    /// <summary>
    /// 接收伺服器回傳的CacheData
    /// </summary>
    /// <param name="inJson"></param>
    public void SetCache(JSONObject inJson)
    {
        // Init runs first, so a payload without wave_info leaves a fresh cache with IsExist false.
        Init();
        if (!inJson.HasField("wave_info") || inJson["wave_info"] == null)
            return;

        IsExist = true;
        JSONObject infoJson = inJson["wave_info"];

        BattleID = infoJson.GetIntValue("BattleID");
        EventID = infoJson.GetIntValue("EventID");
        FinalWave = infoJson.GetIntValue("FinalWave");
        PreSceneIdx = infoJson.GetIntValue("PreSceneIdx");
        RewardCount = infoJson.GetIntValue("RewardCount");
        CurDropCount = infoJson.GetIntValue("CurDropCount");

        BattleStarArray[0] = infoJson.GetBoolValue("BattleStar_0");
        BattleStarArray[1] = infoJson.GetBoolValue("BattleStar_1");
        BattleStarArray[2] = infoJson.GetBoolValue("BattleStar_2");

        NowRound = infoJson.GetIntValue("NowRound");
        TotalRound = infoJson.GetIntValue("TotalRound");

        UseEnemyData = infoJson.GetBoolValue("UseEnemyData");
        UseFirstWave = infoJson.GetBoolValue("UseFirstWave");
        IsEverHeal = infoJson.GetBoolValue("IsEverHeal");

        // GetCache stores the difficulty as an int, and it is cast back here.
        Difficulty = (eBattleDifficulty)infoJson.GetIntValue("Difficulty");

        if (infoJson.HasField("UseItemCount"))
        {
            // The loop runs over the cache's own array length (five from Init), so each stored
            // array must have at least that many entries.
            for (int i = 0; i < ItemCache.UseItemCount.Length; ++i)
                ItemCache.UseItemCount[i] = infoJson["UseItemCount"][i].IntNum;
        }
        if (infoJson.HasField("TotalItemCount"))
        {
            for (int i = 0; i < ItemCache.TotalItemCount.Length; ++i)
                ItemCache.TotalItemCount[i] = infoJson["TotalItemCount"][i].IntNum;
        }
        if (infoJson.HasField("ItemCD"))
        {
            for (int i = 0; i < ItemCache.ItemCD.Length; ++i)
                ItemCache.ItemCD[i] = infoJson["ItemCD"][i].IntNum;
        }

        if (infoJson.HasField("FriendCache"))
        {
            // Reads the same keys that GetCache writes under FriendCache.
            JSONObject fcj = infoJson["FriendCache"];

            FriendCache.PlayerName = fcj.GetStrValue("PlayerName");
            FriendCache.PlayerID = fcj.GetStrValue("PlayerID");
            FriendCache.ItsID = fcj.GetIntValue("ItsID");
            FriendCache.ItsLevel = fcj.GetIntValue("ItsLevel");
            FriendCache.EquipID = fcj.GetIntValue("EquipID");
            FriendCache.EquipLevel = fcj.GetIntValue("EquipLevel");
            FriendCache.FriendShip = fcj.GetIntValue("FriendShip");
            FriendCache.FriendType = (eFriendType)fcj.GetIntValue("FriendType");

            if (fcj.HasField("character_rank_skill"))
            {
                JSONObject cjson = fcj["character_rank_skill"];
                for (int i = 0; i < cjson.Count; ++i)
                {
                    // Copies at most FriendSkillLv.Length (three) levels, and extra entries are
                    // ignored.
                    if (i < FriendCache.FriendSkillLv.Length) FriendCache.FriendSkillLv[i] = cjson[i].IntNum;
                }
            }
        }

        if (infoJson.HasField("PlayerCache"))
            SetFighterJson(PlayerCache, infoJson["PlayerCache"]);

        // Relies on UseEnemyData having been read above. If it is false, EnemyCache keeps the six
        // defaults from Init.
        if (infoJson.HasField("EnemyCache") && UseEnemyData)
            SetFighterJson(EnemyCache, infoJson["EnemyCache"]);

        if (infoJson.HasField("BattleCondition"))
            ConditionData = infoJson["BattleCondition"].JSONObjectToObject<BattleConditionData>();

        if (infoJson.HasField("friend_give"))
        {
            // Appends to the SupportList that Init emptied, so the result holds only the stored
            // items.
            for (int i = 0; i < infoJson["friend_give"].Count; ++i)
            {
                SupportItem item = infoJson["friend_give"][i].JSONObjectToObject<SupportItem>();
                SupportList.Add(item);
            }
        }
    }

    /// <summary>
    /// 取得目前的CacheData
    /// </summary>
    /// <returns></returns>
    public JSONObject GetCache()
    {
        // Builds {"type":1,"wave_info":{...}}, and every key written here is one that SetCache
        // reads.
        JSONObject resultJson = new JSONObject();
        JSONObject waveInfoJson = new JSONObject();
        JSONObject useItemJson = new JSONObject();
        JSONObject totalItemJson = new JSONObject();
        JSONObject ItemCDJson = new JSONObject();
        JSONObject friendCacheObj = new JSONObject();
        // Created as an explicit array, it holds the SupportList entries, which are written as
        // friend_give.
        JSONObject ConditionJson = new JSONObject(JSONObject.Type.ARRAY);

        resultJson.AddField("type", 1);

        // 基本關卡資訊
        waveInfoJson.AddField("BattleID", BattleID);
        waveInfoJson.AddField("EventID", EventID);
        waveInfoJson.AddField("FinalWave", FinalWave);
        waveInfoJson.AddField("PreSceneIdx", PreSceneIdx);
        waveInfoJson.AddField("RewardCount", RewardCount);
        waveInfoJson.AddField("UseEnemyData", UseEnemyData);
        waveInfoJson.AddField("UseFirstWave", UseFirstWave);
        waveInfoJson.AddField("NowRound", NowRound);
        waveInfoJson.AddField("TotalRound", TotalRound);
        waveInfoJson.AddField("CurDropCount", CurDropCount);
        waveInfoJson.AddField("BattleStar_0", BattleStarArray[0]);
        waveInfoJson.AddField("BattleStar_1", BattleStarArray[1]);
        waveInfoJson.AddField("BattleStar_2", BattleStarArray[2]);
        waveInfoJson.AddField("IsEverHeal", IsEverHeal);
        waveInfoJson.AddField("Difficulty", (int)Difficulty);

        for (int i = 0; i < ItemCache.UseItemCount.Length; ++i)
            useItemJson.Add(ItemCache.UseItemCount[i]);
        waveInfoJson.AddField("UseItemCount", useItemJson);

        for (int i = 0; i < ItemCache.TotalItemCount.Length; ++i)
            totalItemJson.Add(ItemCache.TotalItemCount[i]);
        waveInfoJson.AddField("TotalItemCount", totalItemJson);

        for (int i = 0; i < ItemCache.ItemCD.Length; ++i)
            ItemCDJson.Add(ItemCache.ItemCD[i]);
        waveInfoJson.AddField("ItemCD", ItemCDJson);

        friendCacheObj.AddField("PlayerName", FriendCache.PlayerName);
        friendCacheObj.AddField("PlayerID", FriendCache.PlayerID);
        friendCacheObj.AddField("ItsID", FriendCache.ItsID);
        friendCacheObj.AddField("ItsLevel", FriendCache.ItsLevel);
        friendCacheObj.AddField("EquipID", FriendCache.EquipID);
        friendCacheObj.AddField("EquipLevel", FriendCache.EquipLevel);
        friendCacheObj.AddField("FriendShip", FriendCache.FriendShip);
        friendCacheObj.AddField("FriendType", (int)FriendCache.FriendType);
        // The empty array is added first and then fetched back by key to be filled.
        friendCacheObj.AddField("character_rank_skill", new JSONObject(JSONObject.Type.ARRAY));
        JSONObject charJson = friendCacheObj["character_rank_skill"];
        for (int i = 0; i < FriendCache.FriendSkillLv.Length; ++i)
            charJson.Add(FriendCache.FriendSkillLv[i]);
        waveInfoJson.AddField("FriendCache", friendCacheObj);

        waveInfoJson.AddField("PlayerCache", GetFighterJson(PlayerCache));
        // Enemies are written only when UseEnemyData is true, which matches SetCache's read.
        if (UseEnemyData)
            waveInfoJson.AddField("EnemyCache", GetFighterJson(EnemyCache));

        // ConditionData is written through JsonHelper, and SetCache reads it back with
        // JSONObjectToObject.
        waveInfoJson.AddField("BattleCondition", JsonHelper.ObjectToJSONObject(ConditionData));
        for (int i = 0; i < SupportList.Count; ++i)
            ConditionJson.Add(JsonHelper.ObjectToJSONObject(SupportList[i]));

        waveInfoJson.AddField("friend_give", ConditionJson);

        resultJson.AddField("wave_info", waveInfoJson);
        return resultJson;
    }

    private JSONObject GetFighterJson(List<FighterCacheData> inList)
    {
        // Writes one object per fighter, in list order. Each buff or debuff dictionary becomes an
        // array of objects, with the dictionary key stored in the SkillKind field and enums stored
        // as ints.
        JSONObject resultJson = new JSONObject();
        for (int i = 0; i < inList.Count; ++i)
        {
            JSONObject fighterJson = new JSONObject();
            
            JSONObject buffArray = new JSONObject();
            JSONObject debuffArray = new JSONObject();

            fighterJson.AddField("Hp", inList[i].Hp);
            fighterJson.AddField("Mp", inList[i].Mp);
            fighterJson.AddField("UseSkillAtk", inList[i].UseSkillAtk);
            fighterJson.AddField("eProperty", (int)inList[i].eProperty);
            fighterJson.AddField("LeaderSkillCounter", inList[i].LeaderSkillCounter);

            foreach (KeyValuePair<E_SkillKind_Target, SkillBuff> entry in inList[i].BuffMap)
            {
                SkillBuff buff = entry.Value;
                JSONObject buffJson = new JSONObject();
                buffJson.AddField("SkillKind", (int)entry.Key);
                buffJson.AddField("eTiming", (int)buff.eTiming);
                buffJson.AddField("BuffValue", buff.BuffValue);
                buffJson.AddField("eAmount", (int)buff.eAmount);
                buffJson.AddField("AvaliableCount", buff.AvaliableCount);
                buffArray.Add(buffJson);
            }

            fighterJson.AddField("BuffMap", buffArray);

            foreach (KeyValuePair<E_SkillKind_Target, SkillBuff> entry in inList[i].DebuffMap)
            {
                SkillBuff debuff = entry.Value;
                JSONObject debuffJson = new JSONObject();
                debuffJson.AddField("SkillKind", (int)entry.Key);
                debuffJson.AddField("eTiming", (int)debuff.eTiming);
                debuffJson.AddField("BuffValue", debuff.BuffValue);
                debuffJson.AddField("eAmount", (int)debuff.eAmount);
                debuffJson.AddField("AvaliableCount", debuff.AvaliableCount);
                debuffArray.Add(debuffJson);
            }
            fighterJson.AddField("DebuffMap", debuffArray);

            resultJson.Add(fighterJson);
        }
        return resultJson;
    }

    private void SetFighterJson(List<FighterCacheData> inList, JSONObject inJson)
    {
        // The target list is cleared first, so afterwards its length equals the JSON array length
        // rather than the six defaults.
        inList.Clear();
        for (int i = 0; i < inJson.Count; ++i)
        {
            JSONObject infoJson = inJson[i];

            FighterCacheData data = new FighterCacheData();
            data.Init();

            // A missing Hp, Mp, UseSkillAtk or eProperty keeps the default value from data.Init.
            if (infoJson.HasField("Hp"))
                data.Hp = infoJson["Hp"].IntNum;
            if (infoJson.HasField("Mp"))
                data.Mp = infoJson["Mp"].IntNum;
            if (infoJson.HasField("UseSkillAtk"))
                data.UseSkillAtk = infoJson["UseSkillAtk"].b;
            if (infoJson.HasField("eProperty"))
                data.eProperty = (E_Property)infoJson["eProperty"].IntNum;

            data.LeaderSkillCounter = infoJson.GetIntValue("LeaderSkillCounter");

            if (infoJson.HasField("BuffMap"))
            {
                for (int j = 0; j < infoJson["BuffMap"].Count; ++j)
                {
                    JSONObject buffJson = infoJson["BuffMap"][j];
                    E_SkillKind_Target kind = (E_SkillKind_Target)buffJson["SkillKind"].IntNum;

                    SkillBuff buff = new SkillBuff();
                    buff.eTiming = (eSkillActiveTiming)buffJson["eTiming"].IntNum;
                    buff.BuffValue = buffJson["BuffValue"].IntNum;
                    buff.eAmount = (E_Skill_Amount)buffJson["eAmount"].IntNum;
                    buff.AvaliableCount = buffJson["AvaliableCount"].IntNum;
                    // The dictionary is rebuilt keyed by SkillKind. Dictionary.Add throws if two
                    // stored entries share a SkillKind.
                    data.BuffMap.Add(kind, buff);
                }
            }

            if (infoJson.HasField("DebuffMap"))
            {
                for (int j = 0; j < infoJson["DebuffMap"].Count; ++j)
                {
                    JSONObject debuffJson = infoJson["DebuffMap"][j];
                    E_SkillKind_Target kind = (E_SkillKind_Target)debuffJson["SkillKind"].IntNum;

                    SkillBuff debuff = new SkillBuff();
                    debuff.eTiming = (eSkillActiveTiming)debuffJson["eTiming"].IntNum;
                    debuff.BuffValue = debuffJson["BuffValue"].IntNum;
                    debuff.eAmount = (E_Skill_Amount)debuffJson["eAmount"].IntNum;
                    debuff.AvaliableCount = debuffJson["AvaliableCount"].IntNum;
                    data.DebuffMap.Add(kind, debuff);
                }
            }

            inList.Add(data);
        }
    }
    
    public void SetItemCache(List<int> nowList, List<int> totalList, List<float> cdList)
    {
        // Returns silently unless both counts match the cache arrays and nowList holds exactly
        // five entries. cdList is read over the same five indexes, so it must have at least five
        // entries.
        if (nowList.Count != ItemCache.UseItemCount.Length) return;
        if (totalList.Count != ItemCache.TotalItemCount.Length) return;

        if (nowList.Count != 5) return;

        for (int i = 0; i < nowList.Count; ++i)
        {
            ItemCache.UseItemCount[i] = nowList[i];
            ItemCache.TotalItemCount[i] = totalList[i];
            ItemCache.ItemCD[i] = cdList[i];
        }
    }

    public void SetPlayerCache(List<FighterCommander> inList)
    {
        // Writes one entry per commander, so positions line up with inList. An empty slot keeps
        // zero Hp and Mp and empty buff maps.
        PlayerCache.Clear();
        for (int i = 0; i < inList.Count; ++i)
        {
            FighterCacheData data = new FighterCacheData();
            data.Init();
            if (!inList[i].IsEmpty)
            {
                data.Hp = inList[i].Hp;
                data.Mp = inList[i].Mp;
                data.eProperty = inList[i].Property;
                data.UseSkillAtk = inList[i].IsSkillAtk;
                data.LeaderSkillCounter = inList[i].LeaderData.Counter;
                data.BuffMap = inList[i].BuffMap;
                data.DebuffMap = inList[i].DeBuffMap;
            }

            PlayerCache.Add(data);
        }
    }

    public void SetEnemyCache(List<FighterCommander> inList)
    {
        // When enemy data is not in use, EnemyCache is left exactly as it was.
        if (!UseEnemyData) return;

        EnemyCache.Clear();
        for (int i = 0; i < inList.Count; ++i)
        {
            FighterCacheData data = new FighterCacheData();
            data.Init();
            if (!inList[i].IsEmpty)
            {
                data.Hp = inList[i].Hp;
                data.Mp = inList[i].Mp;
                data.eProperty = inList[i].Property;
                data.UseSkillAtk = inList[i].IsSkillAtk;
                data.LeaderSkillCounter = inList[i].LeaderData.Counter;
                data.BuffMap = inList[i].BuffMap;
                data.DebuffMap = inList[i].DeBuffMap;
            }
            EnemyCache.Add(data);
        }
    }

    public void SetBattleConditionCache(GameBattleMode inMode)
    {
        // Each list is built with new List<int>(…), so later changes to the mode's lists do not
        // reach the cache.
        ConditionData.UseItemList = new List<int>(inMode.UseItemList);
        ConditionData.UseItemToBossList = new List<int>(inMode.UseItemToBossList);
        ConditionData.UseSkillList = new List<int>(inMode.UseSkillList);
        ConditionData.UseSkillToBossList = new List<int>(inMode.UseSkillToBossList);
        ConditionData.UseItemCount = inMode.UseItemCount;
        ConditionData.UseSkillCount = inMode.UseSkillCount;
    }

    /// <summary>
    /// Loads a begin-battle payload whose lottery entries are objects with lotterykind, lotteryid
    /// and lotterycount. A null payload changes nothing.
    /// </summary>
    public void BattleBeginCache(JSONObject _json)
    {
        if (_json == null) return;
        RewardCount = _json.GetIntValue("reward_count");

        LotteryCache.Clear();
        if (_json.HasField("battle_lottery"))
        {
            int iMax = _json["battle_lottery"].Count;
            for (int i = 0; i < iMax; ++i)
            {
                JSONObject jsonData = _json["battle_lottery"][i];
                ZalviMex.NetworkData.RewardInfo tmpInfo = new ZalviMex.NetworkData.RewardInfo(new List<int>() { jsonData.GetIntValue("lotterykind"), jsonData.GetIntValue("lotteryid"), jsonData.GetIntValue("lotterycount") });
                LotteryCache.Add(tmpInfo);
            }

            // 隨機排序物品
            System.Random rnd = new System.Random();
            // Ordering by a random key shuffles the rewards. The new order replaces the list.
            var SortList = LotteryCache.OrderBy(item => rnd.Next());
            LotteryCache = SortList.ToList();
        }

        DropGift.Clear();
        if (_json.HasField("give_info"))
        {
            int iMax = _json["give_info"].Count;
            for (int i = 0; i < iMax; ++i)
            {
                baseGift tmpInfo = new baseGift();
                // Each give_info entry is an array of [kind, id]. GiftCount is not set on this
                // path.
                tmpInfo.GiftKind = (E_OwnerKind)_json["give_info"][i][0].IntNum;
                tmpInfo.GiftID = _json["give_info"][i][1].IntNum;

                DropGift.Add(tmpInfo);
            }
        }

        SupportList.Clear();
        if (_json.HasField("friend_give"))
        {
            int iMax = _json["friend_give"].Count;
            for (int i = 0; i < iMax; ++i)
            {
                SupportItem item = _json["friend_give"][i].JSONObjectToObject<SupportItem>();
                SupportList.Add(item);
            }
        }
    }

    /// <summary>
    /// Loads the newer payload shape, where lottery and drop entries are positional arrays of
    /// [kind, id, count]. A null payload changes nothing.
    /// </summary>
    public void NewBattleBeginCache(JSONObject inJson)
    {
        if (inJson == null) return;
        LotteryCache.Clear();
        if (inJson.HasField("lottery"))
        {
            int iMax = inJson["lottery"].Count;
            for (int i = 0; i < iMax; ++i)
            {
                JSONObject jsonData = inJson["lottery"][i];
                ZalviMex.NetworkData.RewardInfo tmpInfo = new ZalviMex.NetworkData.RewardInfo(new List<int>() { jsonData[0].IntNum, jsonData[1].IntNum, jsonData[2].IntNum });
                LotteryCache.Add(tmpInfo);
            }

            // 隨機排序物品
            System.Random rnd = new System.Random();
            var SortList = LotteryCache.OrderBy(item => rnd.Next());
            LotteryCache = SortList.ToList();
        }

        DropGift.Clear();
        if (inJson.HasField("drop"))
        {
            int iMax = inJson["drop"].Count;
            for (int i = 0; i < iMax; ++i)
            {
                JSONObject jsonData = inJson["drop"][i];
                baseGift tmpInfo = new baseGift();
                tmpInfo.GiftKind = (E_OwnerKind)jsonData[0].IntNum;
                tmpInfo.GiftID = jsonData[1].IntNum;
                tmpInfo.GiftCount = jsonData[2].IntNum;

                DropGift.Add(tmpInfo);
            }
        }
        // RewardCount equals the number of drop entries. For example, three entries give 3, and a
        // missing drop key gives 0.
        RewardCount = DropGift.Count;

        SupportList.Clear();
        if (inJson.HasField("friend_give"))
        {
            int iMax = inJson["friend_give"].Count;
            for (int i = 0; i < iMax; ++i)
            {
                SupportItem item = inJson["friend_give"][i].JSONObjectToObject<SupportItem>();
                SupportList.Add(item);
            }
        }
    }

    public void BattleBeginLocalCache()
    {
        // The event must exist, and its ConversationID must hold at least five entries, because
        // entries 1 and 4 are read.
        baseEvent eventData = ManagerData.GameData.GetEvent(EventID);

        LocalData.EndTalk = eventData.ConversationID[1];
        LocalData.EndFailedTalk = eventData.ConversationID[4];
        LocalData.EndRewardEvent = eventData.FinalEvent;
        // BattleOver marks that a battle has begun. ClearTalk resets it.
        LocalData.BattleOver = true;

        // Positions are captured only in the MainEvent scene. Elsewhere, just the talk fields and
        // BattleOver change before saving.
        if (Util.SceneHelper.CheckScene(E_Scene.MainEvent))
        {
            // 做會開場, 離開之後遊戲可以正確回到戰鬥之前
            Vector3 tmpCamPos = Camera.main.transform.position;
            LocalData.CamPosX = tmpCamPos.x;
            LocalData.CamPosY = tmpCamPos.y;
            LocalData.CamPosZ = tmpCamPos.z;

            // If no EventCharacter is found, the character and NPC values keep what LocalData
            // already held.
            GameObject tmpCharacter = GameObject.Find("EventCharacter");
            Transform tmpCharacterTransform = tmpCharacter != null ? tmpCharacter.transform : null;
            if (tmpCharacterTransform != null)
            {
                Vector3 tmpCharPos = tmpCharacterTransform.position;
                Vector3 tmpCharScale = tmpCharacterTransform.localScale;
                LocalData.CharPosX = tmpCharPos.x;
                LocalData.CharPosY = tmpCharPos.y;
                LocalData.CharPosZ = tmpCharPos.z;
                LocalData.CharScaleX = tmpCharScale.x;
                LocalData.CharScaleY = tmpCharScale.y;
                LocalData.CharScaleZ = tmpCharScale.z;

                // 如果需要的話，抓取NPC狀態的資訊 
                GameObject tmpNpc = GameObject.Find(LocalData.BattleEventObjName);
                if (tmpNpc != null)
                {
                    Transform tmpNpcTransform = tmpNpc.transform;
                    Vector3 tmpNpcScale = tmpNpcTransform.localScale;
                    LocalData.EventObjScaleX = tmpNpcScale.x;
                    LocalData.EventObjScaleY = tmpNpcScale.y;
                    LocalData.EventObjScaleZ = tmpNpcScale.z;
                }
            }
            // The teleport singleton saves its own cache before LocalData is written below.
            Singleton<TeleportSingleton>.Instance.SaveLocalCache();
        }
        SaveLocalCache();
    }

    public void UseSupportItem(int inIdx)
    {
        // An out-of-range index is ignored. SupportItem is a class here, so setting IsUsed changes
        // the object stored in the list.
        if (inIdx < 0 || SupportList.Count <= inIdx) return;
        SupportList[inIdx].IsUsed = true;
    }

    public SupportItem GetNowSupportItem(out int outIdx)
    {
        // Returns the first item not yet used. When none is left, it returns null with outIdx 0,
        // so callers must test the item, not the index.
        SupportItem outItem = null;
        outIdx = 0;
        for (int i = 0; i < SupportList.Count; ++i)
        {
            if (SupportList[i].IsUsed) continue;

            outIdx = i;
            outItem = SupportList[i];
            break;
        }
        return outItem;
    }

    public bool IsSupportItemUsed(int inIdx)
    {
        // Returns false for an out-of-range index.
        if (inIdx < 0 || SupportList.Count <= inIdx) return false;
        return SupportList[inIdx].IsUsed;
    }

    public void SaveLocalCache()
    {
        // Only LocalData is stored, converted to a string by buhoCryptography.ObjectToBinary,
        // under strBattlePref.
        string savedString = buhoCryptography.ObjectToBinary(LocalData);
        PlayerPrefs.SetString(strBattlePref, savedString);
    }
    
    public bool LoadLocalCache()
    {
        // Returns whether the key exists. When it does not, LocalData is left unchanged.
        bool bExsit = LocalCacheExist();
        if (bExsit)
        {
            String savedString = string.Empty;
            savedString = PlayerPrefs.GetString(strBattlePref);

            LocalSaveData loadedObject = (LocalSaveData)buhoCryptography.BinaryToObject(savedString);
            LocalData = loadedObject;
        }
        return bExsit;
    }

    public bool LocalCacheExist()
    {
        return PlayerPrefs.HasKey(strBattlePref);
    }

    public void ClearLocalCache()
    {
        // Deletes the stored copy only when it exists. LocalData in memory is not touched.
        if (!LocalCacheExist()) return;
        PlayerPrefs.DeleteKey(strBattlePref);
    }

    public void ClearTalk()
    {
        // Changes only the in-memory LocalData. The stored copy stays the same until
        // SaveLocalCache or ClearLocalCache runs.
        LocalData.EndTalk = 0;
        LocalData.EndRewardEvent = 0;
        LocalData.BattleOver = false;
    }

    public void ClearFailedTalk()
    {
        LocalData.EndFailedTalk = 0;
    }

    public Vector3 CamPos()
    {
        // Rebuilds a Vector3 from the three floats that BattleBeginLocalCache stored separately.
        // The three methods below do the same for their fields.
        return new Vector3(LocalData.CamPosX, LocalData.CamPosY, LocalData.CamPosZ);
    }
    public Vector3 CharPos()
    {
        return new Vector3(LocalData.CharPosX, LocalData.CharPosY, LocalData.CharPosZ);
    }
    public Vector3 CharScale()
    {
        return new Vector3(LocalData.CharScaleX, LocalData.CharScaleY, LocalData.CharScaleZ);
    }
    public Vector3 NPCScale()
    {
        return new Vector3(LocalData.EventObjScaleX, LocalData.EventObjScaleY, LocalData.EventObjScaleZ);
    }

    public int EnemyLeaderIndex
    {
        // Returns 0 when there is no PvP data.
        get { return PvpData == null ? 0 : PvpData.EnemyLeaderIdx; }
    }

    public LeaderSkillData GetEnemyLeaderData()
    {
        // Falls back to character ID 0 when PvpData or its AvatarSetting is null, or when the
        // index is past the end of AvatarSetting.
        int tmpIdx = EnemyLeaderIndex;
        int tmpId = (PvpData == null || PvpData.AvatarSetting == null || tmpIdx >= PvpData.AvatarSetting.Count) ? 0 : PvpData.AvatarSetting[tmpIdx].ID;
        baseCharacter tmpChData = ManagerData.GameData.GetCharacter(tmpId);

        return LeaderSkillData.NewLeaderData(ref tmpChData);
    }

    #region ClassDefine
    /// <summary>
    /// Three parallel arrays of five slots each, where the same index refers to the same item slot
    /// in all three.
    /// </summary>
    [Serializable]
    public struct ItemCacheData
    {
        public int[] UseItemCount;
        public int[] TotalItemCount;
        public float[] ItemCD;
        public void Init()
        {
            UseItemCount = new int[5];
            TotalItemCount = new int[5];
            ItemCD = new float[5];
        }
    }

    /// <summary>
    /// Snapshot of one fighter's battle state, kept in PlayerCache or EnemyCache.
    /// </summary>
    [Serializable]
    public struct FighterCacheData
    {
        // 回復HP/MP
        public int Hp, Mp;
        public bool UseSkillAtk;
        public E_Property eProperty;
        public Dictionary<E_SkillKind_Target, SkillBuff> BuffMap;
        public Dictionary<E_SkillKind_Target, SkillBuff> DebuffMap;
        public int LeaderSkillCounter;

        /// <summary>
        /// Existing dictionaries are cleared rather than replaced. Dictionaries are references, so
        /// copies of this struct made earlier see the clear too.
        /// </summary>
        public void Init()
        {
            Hp = Mp = 0;
            UseSkillAtk = false;
            eProperty = E_Property.None;
            if (BuffMap != null) BuffMap.Clear();
            else BuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
            if (DebuffMap != null) DebuffMap.Clear();
            else DebuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
            LeaderSkillCounter = 0;
        }
    }

    /// <summary>
    /// Snapshot of the friend helper, from which a character and an equip can be rebuilt.
    /// </summary>
    [Serializable]
    public struct HelperCacheData
    {
        public string PlayerID;           // 好友ID
        public string PlayerName;         // 好友名

        public int ItsID;           // 角色ID
        public int ItsLevel;        // 角色等級

        public int EquipID;         // 裝備ID
        public int EquipLevel;      // 裝備等級

        public int FriendShip;      // 角色關係
        public eFriendType FriendType;  // 好友類型

        public int[] FriendSkillLv;     // 好友技能等級
        public int CosplayId;           // CosplayId

        public void Init()
        {
            PlayerID = PlayerName = string.Empty;
            ItsID = ItsLevel = EquipID = EquipLevel = FriendShip = 0;
            FriendType = eFriendType.GODDOG;         // 好友類型            
            FriendSkillLv = new int[3];
            CosplayId = 0;
        }

        /// <summary>
        /// Builds a new unitCharacter from the stored IDs on every read. FriendSkillLv is assigned
        /// to it as the same array reference.
        /// </summary>
        public unitCharacter HelperCharacter
        {
            get
            {
                unitCharacter inchar = new unitCharacter();
                inchar.Character_SetInfo(ItsID);
                inchar.Level = ItsLevel;
                inchar.Training.SkillTraining = FriendSkillLv;
                inchar.CosplayId = CosplayId;
                return inchar;
            }
        }

        public unitEquip HelperEquip
        {
            get
            {
                unitEquip inequip = new unitEquip();
                inequip.Equip_SetInfo(EquipID);
                inequip.Level = EquipLevel;
                return inequip;
            }
        }
        /// <summary>
        /// A null input resets all fields. A missing Character or EquipData gives 0 for the fields
        /// read from it.
        /// </summary>
        public void SetData(FriendIcon inData)
        {
            if (inData == null)
            {
                Init();
                return;
            }
            PlayerID = inData.FriendID;
            PlayerName = inData.FriendName;
            ItsID = inData.Character?.DataID ?? 0;
            ItsLevel = inData.Character?.Level ?? 0;
            EquipID = inData.EquipData?.DataID ?? 0;
            EquipLevel = inData.EquipData?.Level ?? 0;
            FriendShip = inData.Character?.MoodValue ?? 0;
            FriendType = inData.FriendType;
            FriendSkillLv = inData.FriendSkillLv;
            CosplayId = inData.CosplayId;
        }
    }

    /// <summary>
    /// Lottery entry of kind, ID and count, which Init sets to zero.
    /// </summary>
    [Serializable]
    public struct LotteryCacheData
    {
        public int Kind { get; set; }
        public int ID { get; set; }
        public int Count { get; set; }
        public void Init()
        {
            Kind = 0;
            ID = 0;
            Count = 0;
        }
    }

	/// <summary>
	/// Records which items and skills were used during the battle, and how many.
	/// </summary>
	[Serializable]
	public struct BattleConditionData
	{
		public List<int> UseItemList;
		public List<int> UseItemToBossList;
		public List<int> UseSkillList;
		public List<int> UseSkillToBossList;
		public int UseItemCount;
		public int UseSkillCount;

		/// <summary>
		/// Clears or allocates the four lists. UseItemCount and UseSkillCount are not touched.
		/// </summary>
		public void Init()
		{
			if (UseItemList != null) UseItemList.Clear();
			else UseItemList = new List<int>();
			if (UseItemToBossList != null) UseItemToBossList.Clear();
			else UseItemToBossList = new List<int>();
			if (UseSkillList != null) UseSkillList.Clear();
			else UseSkillList = new List<int>();
			if (UseSkillToBossList != null) UseSkillToBossList.Clear();
			else UseSkillToBossList = new List<int>();
		}
	}

    /// <summary>
    /// The part saved on its own to PlayerPrefs. Vectors are held as separate floats and rebuilt by
    /// CamPos, CharPos, CharScale and NPCScale.
    /// </summary>
    [Serializable]
    public struct LocalSaveData
    {
        public int EndTalk;
        public int EndRewardEvent;
        public int EndFailedTalk;
        public float CamPosX, CamPosY, CamPosZ;
        public float CharPosX, CharPosY, CharPosZ;
        public float CharScaleX, CharScaleY, CharScaleZ;
        public float EventObjScaleX, EventObjScaleY, EventObjScaleZ;
        public bool BattleOver;
        public string BattleEventObjName;

        /// <summary>
        /// Zeroes every number, empties the object name and sets BattleOver false.
        /// </summary>
        public void Init()
        {
            EndTalk = EndRewardEvent = EndFailedTalk = 0;
            CamPosX = CamPosY = CamPosZ = 0;
            CharPosX = CharPosY = CharPosZ = 0;
            CharScaleX = CharScaleY = CharScaleZ = 0;
            EventObjScaleX = EventObjScaleY = EventObjScaleZ = 0;
            BattleEventObjName = string.Empty;
            BattleOver = false;
        }
    }
    #endregion
}
