/*
 * Holds one player's client-side state: currencies, owned characters, equipment, items, materials,
 * tickets, shop items, fragments, friends, reinforcements, rankings and assorted timers. Currency
 * and slot properties store their value and then push a RenewData message to RenewManager, so any
 * assignment refreshes the listening UI. Server responses enter through UpdateReward,
 * UpdateDestroy(s), UpdatePlayerValue(s) and the Set/Update JSON methods, which upsert into the
 * lists and mark newly seen entries. The "new" and "favorite" marker lists live in memory and are
 * written to PlayerPrefs by the Save methods and read back by the Load methods. Init clears most
 * of this state, and the Sort methods reorder the lists in place and record the chosen sort kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using Util;
using Random = UnityEngine.Random;

public class unitPlayer {
    /// <summary>
    /// PlayerPrefs key for the new-character markers. SaveNewCharacter writes a JSON array under
    /// it, LoadNewCharacter reads it back and ClearNewCharacter deletes it.
    /// </summary>
    private const string _newCharacterKey = "NewCharacters";

    public long LastMailID = 0;

    /// <summary>
    /// Backing list for per-battle star and reward records. It is only reached through MyStarList,
    /// which creates it on first use, so no reader here sees it as null.
    /// </summary>
    private List<PlayerStar> mStarList;

    public string PlayerName;
    /// <summary>
    /// Currency backing fields. Apart from Init, which writes _biscuit directly, they change only
    /// through their property setters, so each change is followed by the matching Renew call to
    /// RenewManager.
    /// </summary>
    private int _coin;
    private int _crystal;
    private int _creative;
    private int _friendCoin;
    private int _biscuit;
    public int CountCharacter;
    private int _equipSlot;
    private int _friendSlot;

    /// <summary>
    /// Start of the current biscuit recovery period. IsBiscuitCountdown and BiscuitCountdownString
    /// add the "BiscuitRecoveryTimer" parameter, in seconds, to this value to find the next reload
    /// moment.
    /// </summary>
    public DateTime PlayerBiscuitTime;
    public int EventLottery;
    /// <summary>
    /// When true, LotteryNeedUpdate reports true whatever the remaining lottery seconds are. Only
    /// this flag and the seconds check feed that property.
    /// </summary>
    public bool EventLotteryForceUpdate = false;
    public int DailyTableID = 0;
    public int DailyIndex = 0;
    public DateTime DailyDate;
    public int TotalLoginDay = 0;
    public DateTime CreateTime;
    public DateTime MissionClearTime;

    /// <summary>
    /// Public list with no reader in this class. It is never cleared by Init.
    /// </summary>
    public List<string> EventLotteryScenes = new List<string>();

    public PlayerBuffs Buffs = new PlayerBuffs();

    /// <summary>
    /// Nothing is stored here. Each read goes to ManagerMain.GameMain.
    /// </summary>
    public string PlayerID {
        get { return ManagerMain.GameMain.PlayerID; }
    }

    public int PlayerCoin {
        get { return _coin; }
        // The setter stores the value and always calls RenewCoin, even when the new value equals
        // the old one, so assigning is also a way to force a UI refresh.
        set {
            _coin = value;
            RenewCoin();
        }
    }

    public void RenewCoin() {
        // TextString is formatted with "N0", so the digits are grouped by the current culture and
        // have no decimals, for example 1234567 becomes "1,234,567" under a comma-grouping
        // culture. UpdateNumber carries the raw int.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.Coin,
            new RenewData() {
                TextString = string.Format("{0:N0}",_coin),
                UpdateNumber = _coin
            });
    }

    public int PlayerCrystal {
        get { return _crystal; }
        set {
            // Same store-then-renew pattern as PlayerCoin.
            _crystal = value;
            RenewCrystal();
        }
    }

    public void RenewCrystal() {
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.Crystal,
            new RenewData() {
                TextString = string.Format("{0:N0}", _crystal),
                UpdateNumber = _crystal
            });
    }

    public int PlayerCreative {
        get { return _creative; }
        set {
            _creative = value;
            RenewCreative();
        }
    }

    public void RenewCreative() {
        // Creative points are sent as plain ToString without digit grouping, unlike coin, crystal
        // and friend coin.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.CreativePoint,
            new RenewData() {
                TextString = _creative.ToString(),
                UpdateNumber = _creative
            });
    }

    public int FriendCoin {
        get { return _friendCoin; }
        set {
            // Same store-then-renew pattern. PlayerHave and IsOwnerKindEnough read this property
            // for the FriendCoin kind.
            _friendCoin = value;
            RenewFriendCoin();
        }
    }

    public void RenewFriendCoin() {
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.FriendCoin,
            new RenewData() {
                TextString = string.Format("{0:N0}", _friendCoin),
                UpdateNumber = _friendCoin
            });
    }

    /// <summary>
    /// Returns the stored server count in _biscuit. The PlayerBiscuit getter returns a value
    /// computed by BiscuitUI instead.
    /// </summary>
    public int Biscuit {
        get {
            return _biscuit;
        }
    }

    public int PlayerBiscuit {
        get {
            // The getter reads BiscuitUI.ClientBiscuitCount() and not _biscuit, so a read straight
            // after a set need not return the value just written. Use Biscuit for the stored
            // count.
            return BiscuitUI.ClientBiscuitCount();
        }
        set {
            // The setter writes _biscuit, and RenewBiscuit then sends that stored value.
            _biscuit = value;
            RenewBiscuit();
        }
    }

    public void RenewBiscuit() {
        // The text is "stored/max", for example 7 biscuits with MaxBiscuit 10 gives "7/10".
        // MaxBiscuit is evaluated on every call, so the cap follows the latest cleared battle.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.Biscuit,
            new RenewData() { TextString = _biscuit + "/" + MaxBiscuit, 
                UpdateNumber = _biscuit });
    }

    /// <summary>
    /// Cap used only when the ParaBiscuit table is empty.
    /// </summary>
    public int DefaultMaxBiscuit = 10;
    public int MaxBiscuit {
        get {
            // Walks ParaBiscuit from the last entry down to index 1 and returns the Biscuit value
            // of the first entry whose BattleID the save flags report as cleared. Entry 0 is never
            // tested and acts as the default. Example: entries [10, 12 for battle 5, 15 for battle
            // 9] with only battle 5 cleared. Index 2 fails, index 1 passes, so the result is 12.
            // Because the highest index wins, later entries are meant to hold the higher tiers.
            if (ManagerData.GameData.ParaBiscuit.Count > 0) {
                var defaultB = ManagerData.GameData.ParaBiscuit[0].Biscuit;
                for (int i = ManagerData.GameData.ParaBiscuit.Count - 1; i > 0; i--) {
                    if (ManagerSave.Flags.CheckBattle(ManagerData.GameData.ParaBiscuit[i].BattleID)) {
                        return ManagerData.GameData.ParaBiscuit[i].Biscuit;
                    }
                }
                return defaultB;
            } else {
                return DefaultMaxBiscuit;
            }
        }
    }

    public int EquipSlot {
        get { return _equipSlot; }
        set {
            // Stores the slot capacity and re-sends the "used/capacity" text.
            _equipSlot = value;
            RenewEquipSlot();
        }
    }

    public void RenewEquipSlot() {
        // The text pairs the current Equips.Count with the capacity, for example 48 equipment
        // pieces and 60 slots gives "48/60". UpdateEquip and the equip branch of UpdateDestroy
        // also call this, so the used count stays current when the list changes.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.EquipSlot,
            new RenewData() {
                TextString = Equips.Count + "/" + _equipSlot,
                UpdateNumber = _equipSlot
            });
    }

    public int FriendSlot {
        get { return _friendSlot; }
        set {
            _friendSlot = value;
            RenewFriendSlot();
        }
    }

    public void RenewFriendSlot() {
        // Same "used/capacity" format for friends, using playerFriends.Count. It is not re-sent
        // when friends are added or removed, only when FriendSlot is assigned.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.FriendSlot,
            new RenewData() {
                TextString = playerFriends.Count + "/" + _friendSlot,
                UpdateNumber = _friendSlot
            });
    }
    
    /// <summary>
    /// Owned decoration ids. Init replaces both decoration lists with new lists holding 10000 and
    /// 20000 rather than leaving them empty.
    /// </summary>
    public List<int> Decorations = new List<int>();
    public List<int> ApplyDecorations = new List<int>();

    public void AddDecorations(List<DecorationData> inDatas) {

        // Each id goes through AddDecoration, so repeated ids are skipped. A single Decoration
        // refresh is sent after the whole batch instead of one per id.
        foreach (DecorationData itemData in inDatas) {
            AddDecoration(itemData.id);
        }
        RenewDecoration();
    }

    public void AddDecoration(int inId) {
        // Duplicate guard: an id already present is ignored. The Contains call is a linear scan of
        // the list.
        if (Decorations.Contains(inId)) {
            return;
        }
        Decorations.Add(inId);
    }

    public void RenewDecoration() {
        // The refresh carries no text and the number 0. It only tells listeners that the list
        // changed, and they must read Decorations themselves.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.Decoration,
            new RenewData() {
                TextString = string.Empty,
                UpdateNumber = 0
            });
    }

    // 簡短價格字串
    public string ShortCoin {
        // Formats the coin count with UIHelper.NumberToShortString, passing false as its flag
        // argument.
        get { return UIHelper.NumberToShortString(PlayerCoin, false); }
    }

    public bool IsBiscuitCountdown {
        get {
            // True only while the client biscuit count is below MaxBiscuit and the current time is
            // still before PlayerBiscuitTime plus the recovery timer. Example: last reload
            // 12:00:00, timer 300 seconds, 4 of 10 biscuits gives true until 12:05:00. At 10 of 10
            // it is false at any time.
            DateTime BiscuitReloadTime = PlayerBiscuitTime.AddSeconds(ManagerData.GameData.Parameter["BiscuitRecoveryTimer"]);
            return PlayerBiscuit < MaxBiscuit && DateTimeHelper.DateTimeNow < BiscuitReloadTime;
        }
    }

    public string BiscuitCountdownString {
        get {
            DateTime BiscuitReloadTime = PlayerBiscuitTime.AddSeconds(ManagerData.GameData.Parameter["BiscuitRecoveryTimer"]);
            // Seconds left until the next reload, truncated to int and formatted by
            // SecondsToMinuteString. After the reload moment the value goes negative, so it is
            // meaningful only while IsBiscuitCountdown is true.
            return DateTimeHelper.SecondsToMinuteString((int)(BiscuitReloadTime - DateTimeHelper.DateTimeNow).TotalSeconds);
        }
    }

    // 獲取隊長
    public int PlayerSupporter {
        // Leader of the current team in PlayerTeams. PvpTeams is not consulted.
        get { return PlayerTeams.CurrentTeam.LeaderId; }
    }

    // ========================================================
    // 抽卡時間

    public DateTime EventLotteryTime { get; set; }
    public int LotteryUpdateSeconds {
        get {
            // Rounds the remaining time up to whole seconds. It reads EventLotteryTime through
            // ManagerSave.Player, not through this instance. Example: 12.2 seconds left gives 13.
            // 0.4 seconds past gives ceil(-0.4) = 0, which LotteryNeedUpdate treats as due.
            return Mathf.CeilToInt((float) (ManagerSave.Player.EventLotteryTime - DateTimeHelper.DateTimeNow).TotalSeconds);
        }
    }

    public bool LotteryNeedUpdate {
        // Due when forced or when no whole seconds remain.
        get { return (EventLotteryForceUpdate || LotteryUpdateSeconds <= 0); }
    }

    public void UpdateMapInfo(JSONObject jsonMapInfo)
    {
        // Null input is ignored. For each entry, the "id" string is parsed with int.Parse, so a
        // non-numeric id throws FormatException. "chance" becomes the maximum and "used" the
        // current count.
        if (jsonMapInfo == null) {
            return;
        }

        for (int i = 0; i < jsonMapInfo.Count; i++) {
            int tempMapId = int.Parse(jsonMapInfo[i]["id"].str);
            int tempLotteryMax = jsonMapInfo[i]["chance"].IntNum;
            int tempLotteryCount = jsonMapInfo[i]["used"].IntNum;
            // Goes through ManagerSave.Player rather than this, so the update lands on the saved
            // player instance. SetMapEventLottery updates an existing map entry or appends a new
            // one.
            ManagerSave.Player.SetMapEventLottery(tempMapId, tempLotteryCount, tempLotteryMax);
        }
        
    }

    private List<PlayerStar> MyStarList {
        // Lazily creates the star list, so callers never see null.
        get { return mStarList ?? (mStarList = new List<PlayerStar>()); }
    }
    
    public void UpdateNewStarReward(JSONObject inJson) {
        if (inJson == null) {
             return;
        }
        // A full replace: the star list is cleared first, then each entry's "id" and "type" are
        // upserted. Two JSON entries with the same id end up in one record, updated twice through
        // SetStar.
        MyStarList.Clear();
        for (int i = 0; i < inJson.Count; i++) {
            var id = inJson[i].GetIntValue("id");
            var type = inJson[i].GetIntValue("type");
            UpdateNewStarReward(id, type);
        }
    }
    public void UpdateNewStarReward(int inId, int inType) {
        // Upsert by battle id. An existing record is passed the new type through SetStar,
        // otherwise a new PlayerStar is appended. How the type is merged is decided inside
        // PlayerStar.
        PlayerStar pStar = MyStarList.Find(x => x.Id == inId);
        if (pStar != null) {
            pStar.SetStar(inType);
        } else {
            pStar = new PlayerStar(inId, inType);
            MyStarList.Add(pStar);
        }
    }
    public bool IsBattleRewarded(int inId, eBattleDifficulty inType) {
        // Forwards the difficulty enum as its int value to the int overload.
        return IsBattleRewarded(inId, (int) inType);
    }

    public bool IsBattleRewarded(int inId, int inType) {
        // A battle id with no record counts as not rewarded. Otherwise PlayerStar.IsRewarded
        // decides for the given type.
        PlayerStar star = MyStarList.Find(x => x.Id == inId);
        if (star == null) {
            return false;
        }
        return star.IsRewarded(inType);

    }

    /// <summary>
    /// Reinforcement friends currently offered. Each entry is a Hashtable read here by "PlayerID"
    /// (string), "FriendType" (int) and, for type 0, "Character" (unitCharacter). The methods below
    /// re-sort it by ascending FriendType after each change.
    /// </summary>
    private List<Hashtable> reinforcementFriends = new List<Hashtable>();
    /// <summary>
    /// Friends removed while of FriendType 2, each stamped with a "time" entry.
    /// RemoveReinforcementFriend caps it at 30 by dropping index 0, and
    /// PickUsedReinforcementFriends consumes it from the front.
    /// </summary>
    private List<Hashtable> usedReinforcementFriends = new List<Hashtable>();

    // 場上援軍數量
    public int ReinforcementFriendAmount {
        get { return reinforcementFriends.Count; }
    }

    // 初始化場上援軍
    public void SetReinforcementFriends(List<Hashtable> _rFriends) {
        // The list held so far is cleared, then the caller's list object itself is adopted. Later
        // sorting and removals here therefore act directly on the caller's list.
        reinforcementFriends.Clear();
        reinforcementFriends = _rFriends;
        // Sorts by FriendType ascending. The (int) casts require every entry to hold a boxed int
        // under "FriendType". List.Sort is not stable, so entries with equal types may change
        // their relative order.
        reinforcementFriends.Sort((Hashtable x, Hashtable y) => ((int)x["FriendType"]).CompareTo((int)y["FriendType"]));
    }

    // 新增場上援軍
    public void AddReinforcementFriends(List<Hashtable> _rFriends) {
        foreach(Hashtable has in _rFriends) {
            // Merge by PlayerID: an existing entry is replaced in place, and an unknown one is
            // appended. Example: the list holds A and B and the input holds B' and C. B is
            // overwritten by B', C is appended, and the list is then re-sorted.
            int idx = reinforcementFriends.FindIndex(x => (string)x["PlayerID"] == (string)has["PlayerID"]);
            if(idx < 0) {
                reinforcementFriends.Add(has);
            } else {
                reinforcementFriends[idx] = has;
            }
        }
        reinforcementFriends.Sort((Hashtable x, Hashtable y) => ((int)x["FriendType"]).CompareTo((int)y["FriendType"]));
    }

    // 移除場上援軍
    public void RemoveReinforcementFriend(string _playerID) {
        // A type-2 entry is stamped with the current time and copied to the used list before it
        // leaves the active list. Other types are simply dropped. When the used list grows past
        // 30, its oldest entry at index 0 is discarded, keeping at most 30.
        int idx = reinforcementFriends.FindIndex(x => (string)x["PlayerID"] == _playerID);
        if (idx >= 0) {
            if((int)reinforcementFriends[idx]["FriendType"] == 2) {
                reinforcementFriends[idx].Add("time", DateTimeHelper.DateTimeNow);
                usedReinforcementFriends.Add(reinforcementFriends[idx]);
                if (usedReinforcementFriends.Count > 30) {
                    usedReinforcementFriends.RemoveAt(0);
                }
            }
            reinforcementFriends.RemoveAt(idx);
        }
    }

    // 挑選場上援軍
    public List<Hashtable> PickReinforcementFriends(int _amount) {
        // Clamps the amount to what is available and returns the first entries in sorted order, so
        // lower FriendType values are picked first. Example: 5 entries and amount 3 returns
        // entries 0 to 2. Nothing is removed from the active list.
        if(_amount > reinforcementFriends.Count) {
            _amount = reinforcementFriends.Count;
        }
        List<Hashtable> lsFriends = new List<Hashtable>();
        for(int i = 0; i < _amount; i++) {
            lsFriends.Add(reinforcementFriends[i]);
        }
        return lsFriends;
    }

    // 挑選崗哨
    public List<Hashtable> PickUsedReinforcementFriends(int _amount) {
        if(_amount > reinforcementFriends.Count) {
            _amount = reinforcementFriends.Count;
        }
        List<Hashtable> lsFriends = new List<Hashtable>();
        List<Hashtable> cantUseFriends = new List<Hashtable>();
        int takeAmount = 0;
        // Walks the used list from the oldest entry. Entries used 30 or more minutes ago go to the
        // result, newer ones are set aside, and "time" may be either a DateTime or a string parsed
        // by GetDateTime. takeAmount counts every visited entry, and the walk stops once the
        // result holds _amount entries.
        foreach(Hashtable ht in usedReinforcementFriends) {
            DateTime usedTime = ht["time"] is DateTime ? (DateTime)ht["time"] : DateTimeHelper.GetDateTime((string)ht["time"]);
            if (DateTimeHelper.DateTimeNow.Subtract(usedTime).TotalMinutes >= 30) {
                lsFriends.Add(ht);
            } else {
                cantUseFriends.Add(ht);
            }
            takeAmount++;
            if (lsFriends.Count >= _amount) {
                break;
            }
        }
        // If not enough entries have cooled down, the result is topped up from the first _amount
        // entries of the used list regardless of their time, skipping those already chosen.
        for(int i = 0; i < _amount && i < usedReinforcementFriends.Count && lsFriends.Count < _amount; i++) {
            if (!lsFriends.Contains(usedReinforcementFriends[i])) {
                lsFriends.Add(usedReinforcementFriends[i]);
            }
        }
        // Visited entries are removed from the front and the set-aside recent ones are appended at
        // the end. Example with _amount 2: [A 40 min, B 5 min, C 50 min] yields A, skips B, yields
        // C and stops with takeAmount 3. The result is [A, C] and the used list becomes [B].
        usedReinforcementFriends.RemoveRange(0, takeAmount);
        usedReinforcementFriends.AddRange(cantUseFriends);
        return lsFriends;
    }

    // 設定狗等級
    public void ResetGoogDogLv(int inLv) {
        // For each FriendType 0 entry, sets its character's level to inLv. The method returns at
        // the first such entry that already has that level, so later type-0 entries are left
        // unchanged in that case.
        for (int i = 0; i < reinforcementFriends.Count; i++) {
            if ((int)reinforcementFriends[i]["FriendType"] == 0) {
                unitCharacter unit = (unitCharacter)reinforcementFriends[i]["Character"];
                if (unit.Level == inLv) {
                    return;
                }
                unit.Level = inLv;
                reinforcementFriends[i]["Character"] = unit;
            }
        }
    }

    // ========================================================
    // 好友

    private List<GeneralFriendInfo.FriendInfoData> playerFriends = new List<GeneralFriendInfo.FriendInfoData>();
    /// <summary>
    /// Results of a friend search. MoveLstSearchFriend can push an entry to the end, and
    /// RemoveSearchFriend drops it.
    /// </summary>
    private List<GeneralFriendInfo.FriendInfoData> searchFriends = new List<GeneralFriendInfo.FriendInfoData>();
    /// <summary>
    /// Pending invitations. RemoveInviteFriend hands back the removed entry so the caller can act
    /// on it.
    /// </summary>
    private List<GeneralFriendInfo.FriendInfoData> inviteFriends = new List<GeneralFriendInfo.FriendInfoData>();

    public int PlayerFriendsDeleteCount;
    public string PlayerFriendsDelRefTime;
    public string PlayerFriendsGiftRefTime;

    public int PlayerFriendsAmount {
        get { return playerFriends.Count; }
    }

    public void SetPlayerFriends(List<GeneralFriendInfo.FriendInfoData> _rFriends) {
        // Same clear-then-adopt pattern as SetReinforcementFriends: the caller's list becomes the
        // stored list with no copy.
        playerFriends.Clear();
        playerFriends = _rFriends;
    }

    public GeneralFriendInfo.FriendInfoData GetFriend(string _playerID) {
        // Returns the first friend with the given PlayerID, or null if there is none.
        return playerFriends.Find(x => x.PlayerID == _playerID);
    }

    public void RemovePlayerFriend(string _playerID) {
        // Removes only the first match. Unknown ids are ignored.
        int idx = playerFriends.FindIndex(x => x.PlayerID == _playerID);
        if (idx >= 0) {
            playerFriends.RemoveAt(idx);
        }
    }

    public void RefreshFriendData(string _playerID, JSONObject _json) {
        // Refreshes an existing friend from JSON. An unknown id is ignored, so this never adds a
        // friend.
        int idx = playerFriends.FindIndex(x => x.PlayerID == _playerID);
        if (idx >= 0) {
            playerFriends[idx].SetData(_json);
        }
    }

    public void GetAddFriend(GeneralFriendInfo.FriendInfoData _playerData) {
        // 同時加入時，判斷有沒有重複
        if (GetFriend(_playerData.PlayerID) == null) {
            playerFriends.Add(_playerData);
        }
    }

    /// <summary>
    /// 獲取的數量，0為獲全部
    /// </summary>
    public List<GeneralFriendInfo.FriendInfoData> GetPlayerFriends(int _amount = 0) {
        // An amount of 0 or more than the count returns everyone. The result is a new list holding
        // the same entry objects in stored order. A negative amount skips the loop and yields an
        // empty list.
        if (_amount > playerFriends.Count || _amount == 0) {
            _amount = playerFriends.Count;
        }
        List<GeneralFriendInfo.FriendInfoData> spFriends = new List<GeneralFriendInfo.FriendInfoData>();
        for (int i = 0; i < _amount; i++) {
            spFriends.Add(playerFriends[i]);
        }
        return spFriends;
    }

    public bool IsFriend(string _playerID) {
        return playerFriends.Exists(x => x.PlayerID == _playerID);
    }

    public int SearchFriendsAmount {
        get { return searchFriends.Count; }
    }

    public void SetSearchFriends(List<GeneralFriendInfo.FriendInfoData> _rFriends) {
        searchFriends.Clear();
        searchFriends = _rFriends;
    }

    public void RemoveSearchFriend(string _playerID) {
        // Removes only the first match by PlayerID.
        int idx = searchFriends.FindIndex(x => x.PlayerID == _playerID);
        if (idx >= 0) {
            searchFriends.RemoveAt(idx);
        }
    }

    public void MoveLstSearchFriend(string _playerID) {
        // Moves the matched entry to the end and keeps the others in order, for example [A, B, C]
        // with A moved gives [B, C, A].
        int idx = searchFriends.FindIndex(x => x.PlayerID == _playerID);
        if (idx >= 0) {
            var found = searchFriends[idx];
            searchFriends.RemoveAt(idx);
            searchFriends.Add(found);
        }
    }

    public GeneralFriendInfo.FriendInfoData GetSearchFriend(string _playerID) {
        return searchFriends.Find(x => x.PlayerID == _playerID);
    }

    public void GetAddSearchFriend(GeneralFriendInfo.FriendInfoData _playerData) {
        // 同時加入時，判斷有沒有重複
        if (GetSearchFriend(_playerData.PlayerID) == null) {
            searchFriends.Add(_playerData);
        }
    }

    /// <summary>
    /// 獲取的數量，0為獲全部
    /// </summary>
    public List<GeneralFriendInfo.FriendInfoData> GetSearchFriends(int _amount = 0) {
        // Same 0-means-all and clamping rule as GetPlayerFriends.
        if (_amount > searchFriends.Count || _amount == 0) {
            _amount = searchFriends.Count;
        }
        List<GeneralFriendInfo.FriendInfoData> spFriends = new List<GeneralFriendInfo.FriendInfoData>();
        for (int i = 0; i < _amount; i++) {
            spFriends.Add(searchFriends[i]);
        }
        return spFriends;
    }

    public int InviteFriendsAmount {
        get { return inviteFriends.Count; }
    }

    public void SetInviteFriends(List<GeneralFriendInfo.FriendInfoData> _rFriends) {
        inviteFriends.Clear();
        inviteFriends = _rFriends;
    }

    public GeneralFriendInfo.FriendInfoData RemoveInviteFriend(string _playerID) {
        // Returns the removed entry, or null when the id is not invited.
        int idx = inviteFriends.FindIndex(x => x.PlayerID == _playerID);
        GeneralFriendInfo.FriendInfoData removedInfo = null;
        if (idx >= 0) {
            removedInfo = inviteFriends[idx];
            inviteFriends.RemoveAt(idx);
        }
        return removedInfo;
    }

    /// <summary>
    /// 獲取的數量，0為獲全部
    /// </summary>
    public List<GeneralFriendInfo.FriendInfoData> PickInviteFriends(int _amount = 0) {
        // Same 0-means-all and clamping rule. The invite list itself is left unchanged.
        if (_amount > inviteFriends.Count || _amount == 0) {
            _amount = inviteFriends.Count;
        }
        List<GeneralFriendInfo.FriendInfoData> inFriends = new List<GeneralFriendInfo.FriendInfoData>();        
        for (int i = 0; i < _amount; i++) {
            inFriends.Add(inviteFriends[i]);
        }
        return inFriends;
    }

    // ========================================================
    // 小幫手

    public DateTime SupplyItemTime;
    /// <summary>
    /// Supply reloads used in the current window, compared against the "SupplyTimesPerDay"
    /// parameter.
    /// </summary>
    public int SupplyReloadCount;

    public bool IsSupplyCountEnough {
        get {
            DateTime sTime = SupplyItemTime;
            // The window ends at SupplyItemTime plus "SupplyRefreshHour" hours, defaulting to 0.
            // Once that moment has passed, the used count no longer limits supply. Every read of
            // this property also writes a Debug.Log line.
            sTime = sTime.AddHours(ManagerData.GameData.GetParameterValue("SupplyRefreshHour", 0f));
            Debug.Log($"SupplyTime: {SupplyItemTime} count: {SupplyReloadCount}");
            if (sTime < DateTimeHelper.DateTimeNow) {
                return true;
            }
            int limitCount = ManagerData.GameData.GetParameterInt("SupplyTimesPerDay", 3);
            // Inside the window, allowed only while the used count is below the limit, default 3.
            // Example: SupplyItemTime 08:00, refresh 24 hours, now 07:00 the next day, 2 used of 3
            // gives true. 3 used gives false.
            return SupplyReloadCount < limitCount;
        }
    }
    public int GetSupplyCount {
        get {
            int limitCount = ManagerData.GameData.GetParameterInt("SupplyTimesPerDay", 3);
            DateTime sTime = SupplyItemTime;
            // Uses the same window rule as IsSupplyCountEnough.
            sTime = sTime.AddHours(ManagerData.GameData.GetParameterValue("SupplyRefreshHour", 0f));
            if(sTime < DateTimeHelper.DateTimeNow) {
                return limitCount;
            }
            // Remaining uses, clamped to 0 through the limit. Example: limit 3 with 1 used gives
            // 2. 5 used gives 0 rather than -2.
            return Mathf.Clamp(limitCount - SupplyReloadCount, 0, limitCount);
        }
    }

    // ========================================================
    // PVP

    public ResponsePvpInfo PvpInfo;

    /// <summary>
    /// Null PvpInfo means the PVP info has not been received.
    /// </summary>
    public bool HavePvpInfo {
        get { return PvpInfo != null; }
    }
    public int LastRank;

    public PlayerGuildData mGuildInfo;
    public List<GuildProductInfo> mProductList;

    public PlayerGuildData GuildInfo {
        // mGuildInfo is public, but this accessor creates it on first read, so readers of
        // GuildInfo never see null.
        get { return mGuildInfo ?? (mGuildInfo = new PlayerGuildData()); }
    }

    public List<GuildProductInfo> GuildItemInfo {
        get { return mProductList ?? (mProductList = new List<GuildProductInfo>()); }
    }
    public int GetProductLevel(int inProductId) {
        // A product with no record reports level 0. The first record with the matching product_id
        // is used.
        GuildProductInfo product = GuildItemInfo.Find( x => x.product_id == inProductId);
        if (product == null) {
            return 0;
        }
        return product.product_lv;
    }

    public int GetProductExp(int inProductId) {
        // Same lookup as GetProductLevel, reporting experience 0 when the product has no record.
        GuildProductInfo product = GuildItemInfo.Find(x => x.product_id == inProductId);
        if (product == null) {
            return 0;
        }
        return product.product_exp;
    }

    /// <summary>
    /// Despatch list backing field. playerDespatchCountTime and playerDespatchCount hold the last
    /// computed finished count and when it was computed.
    /// </summary>
    private List<unitDespatch> playerDespatch;
    private DateTime playerDespatchCountTime;
    private int playerDespatchCount;
    public List<unitDespatch> DespatchInfo {
        get { return playerDespatch ?? (playerDespatch = new List<unitDespatch>()); }
    }

    /// <summary>
    /// 設置派遣訊息
    /// </summary>
    /// <param name="inJson"></param>
    public void SetDespatchInfo(JSONObject inJson) {
        // An empty JSON array returns early and keeps the previous despatch list. Otherwise the
        // list is rebuilt.
        if (inJson.Count <= 0) {
            return;
        }
        // DespatchInfo is read before the loop and creates playerDespatch if needed, so the direct
        // playerDespatch.Add below has a list to add to.
        DespatchInfo.Clear();
        for (int i = 0; i < inJson.Count; i++) {
            unitDespatch unitDespatch = new unitDespatch();
            unitDespatch.SetData(inJson[i]);
            playerDespatch.Add(unitDespatch);
        }
        // Stamps the recount time, so the next GetDespatchFinishCount after now rebuilds the
        // count.
        playerDespatchCountTime = DateTimeHelper.DateTimeNow;
    }

    /// <summary>
    /// 設置派遣訊息
    /// </summary>
    /// <param name="inData"></param>
    public void SetDespatchInfo(List<unitDespatch> inData) {
        // Replaces the list reference only. The recount time and cached count are left as they
        // were.
        playerDespatch = inData;
    }

    /// <summary>
    /// 計算派遣完成數量
    /// </summary>
    /// <returns></returns>
    public int GetDespatchFinishCount() {
        // With no despatches the result is 0 and the cached fields are not touched.
        if (DespatchInfo.Count == 0) {
            return 0;
        }
        DateTime now = DateTimeHelper.DateTimeNow;
        TimeSpan span = now.Subtract(playerDespatchCountTime);
        // Recounts when the current time is past playerDespatchCountTime. A despatch with Status
        // above 0 counts as finished once now is past its FinshTime. Example: three active
        // despatches finishing at 10:00, 10:30 and 11:00, checked at 10:45, give a count of 2.
        if (span.TotalSeconds > 0) {
            playerDespatchCount = 0;
            now = playerDespatchCountTime = DateTimeHelper.DateTimeNow;
            playerDespatchCountTime.AddMinutes(10);
            foreach (unitDespatch despatch in DespatchInfo) {
                if (despatch.Status > 0) {
                    if (now > despatch.FinshTime)
                        playerDespatchCount++;
                    else {
                        // For a despatch still running, the stored time becomes the earlier of
                        // itself and that despatch's finish time.
                        playerDespatchCountTime = playerDespatchCountTime < despatch.FinshTime
                            ? playerDespatchCountTime
                            : despatch.FinshTime;
                    }
                }
            }
            playerDespatchCountTime.AddSeconds(-1);
        }
        // Returns the cached count when no recount was needed.
        return playerDespatchCount;
    }
    #region AnnounceCount

    private int _announceCount;

    public int AnnounceCount {
        get {
            return _announceCount;
        }
        set {
            _announceCount = value;
            // Negative values are stored as 0, for example assigning -3 leaves 0. The renew is
            // sent either way.
            if (_announceCount < 0) {
                _announceCount = 0;
            }
            RenewAnnounceCount();
        }
    }

    public void RenewAnnounceCount() {
        // Uses the string channel "AnnounceCount" instead of an E_OwnerKind. OnOff is true only
        // for a positive count, for example to show a badge.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData("AnnounceCount",
            new RenewData() {
                TextString = _announceCount.ToString(),
                OnOff = _announceCount > 0
            });
    }
    #endregion
    #region 自動戰斗

    /// <summary>
    /// 自動戰斗可用時間
    /// </summary>
    public string BattleSweepTime {
        // A string holding a millisecond count. GetBattleSweepCount converts it to a DateTime
        // through DateTimeHelper.GetDateTime and parses it as a long to advance it.
        get;
        set;
    }

    public int BattleSweepCount {
        get;
        set;
    }

    public int GetBattleSweepCount() {
        int inLimit = 10;
        // The daily limit comes from the "FastClearance" parameter, defaulting to 10.
        inLimit = ManagerData.GameData.GetParameterInt("FastClearance", inLimit);
        long result;
        // Once the stored reset time has passed and the string parses as a long, it is moved
        // forward by 24*60*60*1000 = 86,400,000 ms, one day, and the used count is zeroed.
        if (((DateTimeHelper.DateTimeNow - DateTimeHelper.GetDateTime(BattleSweepTime)).TotalSeconds > 0) && long.TryParse(BattleSweepTime, out result)) {
            BattleSweepTime = (result + 24 * 60 * 60 * 1000).ToString();
            BattleSweepCount = 0;
        }
        // Remaining sweeps as limit minus used, for example 10 - 3 = 7. Nothing clamps the result
        // to zero.
        return inLimit - BattleSweepCount;
    }
    #endregion
    #region 自動趴趴成熟時間
    /// <summary>
    /// Starts at tick 0, the DateTime minimum, until a real reward time is assigned.
    /// </summary>
    private DateTime _lastTimerReward = new DateTime(0);
    public DateTime LastTimerReward {
        get {
            return _lastTimerReward;
        }
        set {
            _lastTimerReward = value;
        }
    }
    #endregion

    #region  裝扮

    private PlayerCosplay mCosplay = new PlayerCosplay();
    public PlayerCosplay MyCosplay {
        // mCosplay is initialised at declaration, and this accessor still recreates it if it has
        // become null.
        get { return mCosplay ?? (mCosplay = new PlayerCosplay());}
    }

    public void AddCosplay(List<CosplayData> inList) {
        // A null list is ignored. Each id goes through AddCosplay(int), so duplicates are skipped.
        if (inList == null) {
            return;
        }
        foreach (CosplayData cosplayData in inList) {
            AddCosplay(cosplayData.id);
        }
    }

    public void AddCosplay(JSONObject inJson) {
        // Requires an "id" field, and entries without one are ignored.
        if (inJson == null || !inJson.HasField("id")) {
            return;
        }
        AddCosplay(inJson.GetIntValue("id"));
        
    }
    public void AddCosplay(int inId) {
        // Duplicate guard: an owned cosplay id is not added twice.
        if (HaveCosplay(inId)) {
            return;
        }
        MyCosplay.CosplayList.Add(inId);
    }

    public bool HaveCosplay(int inId) {
        return MyCosplay.CosplayList.Contains(inId);
    }

    /// <summary>
    /// 更換角色服裝
    /// </summary>
    /// <param name="inData">for request</param>
    public void CharacterChangeSkin(RequestMakeUpData inData) {
        // Nothing happens for a null request, a character the player does not own, or a non-zero
        // cosplay id unknown to game data. A cosplay_id of 0 is accepted without a lookup.
        if (inData == null) {
            return;
        }
        var character = FindCharacter(inData.character_id);
        if (character == null) {
            return;
        }
        var enable = inData.cosplay_id == 0 || ManagerData.GameData.GetCosplayById(inData.cosplay_id)!=null;
        if (!enable) {
            return;
        }
        character.CosplayId = inData.cosplay_id;
        // After setting CosplayId, listeners added through RegiesterChangeSkinEvent are notified
        // with the character's DataID.
        MyCosplay.NotifyChangeEvent(character.DataID);
    }

    public void RegiesterChangeSkinEvent(PlayerCosplay.DelegateChangeCosplay inEvent) {
        // Subscribe here and pair with UnRegisterChangeSkinEvent so listeners are not kept on
        // MyCosplay after they are done.
        MyCosplay.ChangeEvent += inEvent;
    }

    public void UnRegisterChangeSkinEvent(PlayerCosplay.DelegateChangeCosplay inEvent) {
        MyCosplay.ChangeEvent -= inEvent;
    }

    #endregion

    // ========================================================
    // 數據
    public void Init() {
        // Coin, crystal and creative are reset through their setters, so their renews fire.
        // Biscuit is reset through the field, so no biscuit renew is sent. FriendCoin, shop items,
        // character fragments, friends and the new and favorite marker lists are not touched here.
        PlayerName = string.Empty;
        PlayerCoin = 0;
        PlayerCrystal = 0;
        _biscuit = 0;
        PlayerCreative = 0;
        EventLottery = -1;
        listCharacter.Clear();
        listEquip.Clear();
        listItem.Clear();
        listMaterial.Clear();
        listTicket.Clear();
        listAchinevement.Clear();
        listSkilltree.Clear();
        listMail.Clear();

        MyActivityBattleRankingInfos.Clear();
        ActivityRankdataList.Clear();
        MapEventLottrtyList.Clear();
        NotifyTips.Clear();

        MyCosplay.CosplayList.Clear();
        // The decoration lists are replaced by new lists seeded with 10000 and 20000, rather than
        // cleared.
        Decorations = new List<int> {10000,20000};
        ApplyDecorations = new List<int> {10000,20000};
        MyStarList.Clear();

        
    }

    // 玩家持有特定物品資料
    public int PlayerHave(E_CostKind inCostKind) {
        // Only Coin, Crystal and FriendCoin are answered here, and every other kind returns 0.
        // IsOwnerKindEnough covers many more kinds.
        switch (inCostKind) {
            case E_CostKind.Coin:
                return PlayerCoin;
            case E_CostKind.Crystal:
                return PlayerCrystal;
            case E_CostKind.FriendCoin:
                return FriendCoin;
            default:
                return 0;

        }
    }

    /// <summary>
    /// The Characters setter replaces this field, and FindCharacter and CheckCharacter read the
    /// current object through the property or the field.
    /// </summary>
    private List<unitCharacter> listCharacter = new List<unitCharacter>();
    public List<unitCharacter> Characters {
        get {
            return listCharacter;
        }
        set {
            listCharacter = value;
        }
    }
    /// <summary>
    /// The public field and the CharacterFragments property expose the same list.
    /// </summary>
    public List<CharacterFragmentData> ListCharacterFragment = new List<CharacterFragmentData>();
    public List<CharacterFragmentData> CharacterFragments {
        get {
            return ListCharacterFragment;
        }
        set {
            ListCharacterFragment = value;
        }
    }

    private List<unitEquip> listEquip = new List<unitEquip>();
    public List<unitEquip> Equips {
        get {
            return listEquip;
        }
        set {
            listEquip = value;
        }
    }

    public string EquipCarryMax {
        // Same "used/capacity" text that RenewEquipSlot sends.
        get { return Equips.Count + "/" + EquipSlot; }
    }

    private List<unitItem> listItem = new List<unitItem>();
    public List<unitItem> Items {
        get {
            return listItem;
        }
        set {
            listItem = value;
        }
    }

    private List<unitMaterial> listMaterial = new List<unitMaterial>();
    public List<unitMaterial> Materials {
        get {
            return listMaterial;
        }
        set {
            listMaterial = value;
        }
    }

    private List<unitTicket> listTicket = new List<unitTicket>();
    public List<unitTicket> Tickets {
        get {
            return listTicket;
        }
        set {
            listTicket = value;
        }
    }

    private List<unitShopItem> listShopItem = new List<unitShopItem>();
    public List<unitShopItem> ShopItems {
        get {
            return listShopItem;
        }
        set {
            listShopItem = value;
        }
    }

    private List<baseAchievement> listAchinevement = new List<baseAchievement>();
    public List<baseAchievement> Achievements {
        get {
            return listAchinevement;
        }
        set {
            listAchinevement = value;
        }
    }

    private List<unitSkilltree> listSkilltree = new List<unitSkilltree>();
    public List<unitSkilltree> Skilltrees {
        get {
            return listSkilltree;
        }
        set {
            listSkilltree = value;
        }
    }

    private List<baseMail> listMail = new List<baseMail>();
    public List<baseMail> Mails {
        get {
            return listMail;
        }
        set {
            listMail = value;
        }
    }

    /// <summary>
    /// New-item markers. Equipment and shop items are keyed by UUID string, while items, materials,
    /// characters and tickets are keyed by int id. Each list has its own PlayerPrefs key and Save,
    /// Load and Clear methods.
    /// </summary>
    private List<string> newEquips = new List<string>();
    private List<int> newItems = new List<int>();
    private List<int> newMaterials = new List<int>();
    private List<int> newCharcters = new List<int>();
    private List<string> newShopItems = new List<string>();
    private List<int> newTickets = new List<int>();
    #region 最愛的角色
    /// <summary>
    /// Favorites. Characters and mixes are keyed by int id, equipment and items by UUID. Each Set
    /// or Remove that changes a list saves it to PlayerPrefs at once.
    /// </summary>
    private List<int> favoriteCharacters = new List<int>();
    private List<string> favoriteEquips = new List<string>();
    private List<string> favoriteItems = new List<string>();
    private List<int> favoriteMixs = new List<int>();
    #endregion

    public List<string> NewEquips {
        get { return newEquips; }
    }

    public List<int> NewItems {
        get { return newItems; }
    }

    public List<int> NewMaterials {
        get { return newMaterials; }
    }

    public List<string> NewShopItems {
        get { return newShopItems; }
    }

    public List<int> NewCharacters {
        get { return newCharcters; }
    }

    public List<int> NewTickets {
        get { return newTickets; }
    }

    public List<int> FavoriteCharacters {
        get { return favoriteCharacters; }
    }

    public List<string> FavoriteItems {
        get { return favoriteItems; }
    }

    public List<string> FavoriteEquips {
        get { return favoriteEquips; }
    }

    public List<int> FavoriteMixs {
        get { return favoriteMixs; }
    }

    #region 隊伍設定
    /// <summary>
    /// Team layouts. TeamIndex reads and writes PlayerTeams.team_index, and ReSetTeamIndex persists
    /// it.
    /// </summary>
    public TeamsData PlayerTeams = new TeamsData();
    public TeamsData PvpTeams = new TeamsData();
    public int TeamIndex {
        get {
            return PlayerTeams.team_index;
        }
        set {
            PlayerTeams.team_index = value;
        }
    }

    public static List<int> ConvertTeam(int[] inTeam) {
        // Copies the array and removes ids of 0 or below, for example {12, 0, 7, -1, 3} becomes
        // [12, 7, 3]. The input array is left unchanged.
        List<int> tTeam = new List<int>(inTeam);
        tTeam.RemoveAll(x => x <= 0);
        return tTeam;
    }

    public void ReSetTeamIndex() {
        // Writes TeamIndex into the saved player JSON, setting an existing field or adding a
        // missing one, then stores the whole JSON under "LInfo". It is converted by
        // valvatecCryptography.ObjectToBinary before storing.
        if (ManagerSave.GameSave.PlayerJosn.HasField("TeamIndex"))
            ManagerSave.GameSave.PlayerJosn.SetField("TeamIndex", PlayerTeams.team_index);
        else
            ManagerSave.GameSave.PlayerJosn.AddField("TeamIndex", PlayerTeams.team_index);

        string loadFiles = valvatecCryptography.ObjectToBinary(ManagerSave.GameSave.PlayerJosn.ToString());
        PlayerPrefs.SetString("LInfo", loadFiles);
    }
    #endregion

    #region 正在使用幫手

    /// <summary>
    /// Five slots of item ids kept as strings. string.Empty marks an unused slot.
    /// </summary>
    private string[] usingItems = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    public string[] UsingItems {
        get { return usingItems; }
        set { usingItems = value; }
    }

    /// <summary>
    /// 正在使用物品
    /// </summary>
    /// <param name="inID">物品ID</param>
    /// <returns></returns>
    public bool UsingItemContains(int inID) {
        bool _contains = false;
        // Ids of 0 or below never match. The comparison is on strings, so 15 matches "15" but not
        // "015".
        if (inID <= 0)
            return _contains;
        string _inID = inID.ToString();
        for (int i = 0; i < usingItems.Length; i++) {
            if (usingItems[i].Equals(_inID)) {
                _contains = true;
                break;
            }
        }
        return _contains;
    }

    /// <summary>
    /// Dirty flag with no logic in this class. It is only read and written through
    /// IsUsingItemDirty.
    /// </summary>
    private bool bUsingItemDirty;

    public bool IsUsingItemDirty {
        get { return bUsingItemDirty; }
        set { bUsingItemDirty = value; }
    }
    #endregion

    #region 角色
    /// <summary>
    /// 取得角色
    /// </summary>
    /// <param name="_dataID">角色ID</param>
    public unitCharacter FindCharacter(int _dataID) {
        // Returns the first character with the DataID, or null when it is not owned.
        return Characters.Find(_unit => _unit.DataID.Equals(_dataID));
    }

    /// <summary>
    /// 檢查是否已經擁有角色
    /// </summary>
    /// <param name="_dataID">角色ID</param>
    public bool CheckCharacter(int _dataID) {
        // Returns true when any owned character has the DataID.
        bool _check = false;
        int _index = listCharacter.FindIndex(x => x.DataID == _dataID);
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 檢查角色是否達到等級
    /// </summary>
    /// <param name=""></param>
    public bool CheckCharacter(int _dataID, int _level) {
        bool _check = false;
        // Ownership plus level at least _level, for example a level 30 character passes a check
        // for 25 and fails one for 31.
        int _index = listCharacter.FindIndex(x => x.DataID == _dataID && x.Level >= _level);
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 更新角色
    /// </summary>
    /// <param name="_owner"></param>
    /// <param name="_id"></param>
    /// <param name="_value"></param>
    public void UpdateCharacter(CharacterData inCharacterData) {
        // Upsert by character_id. Only a newly created character is marked new through
        // SetNewCharacter. The marker is not saved here; UpdateReward calls SaveNewCharacter after
        // the batch.
        unitCharacter unit = FindCharacter(inCharacterData.character_id);
        if (unit != null) {
            unit.SetData(inCharacterData);
        } else {
            unit = new unitCharacter();
            unit.SetData(inCharacterData);
            Characters.Add(unit);
            SetNewCharacter(unit.DataID);
        }
    }
    #endregion

    #region 裝備
    /// <summary>
    /// 依唯一碼取得裝備
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public unitEquip FindEquip(string _uuid) {
        // Never returns null. An unknown UUID yields a fresh unitEquip that is not in the list, so
        // use CheckEquip to test ownership.
        unitEquip unit = Equips.Find(_unit => _unit.UUID.Equals(_uuid));
        if(unit == null) {
            unit = new unitEquip();
        }
        return unit;
    }

    /// <summary>
    /// 依裝備ID 取得裝備數量
    /// </summary>
    /// <param name="_dataID">裝備ID</param>
    public int FindEquipCount(int _dataID) {
        int _ownerCount = 0;
        // Counts every copy with this DataID, including equipped ones.
        _ownerCount = listEquip.FindAll(x => x.DataID == _dataID).Count;
        return _ownerCount;
    }

    /// <summary>
    /// 依裝備ID 取得任務狀態裝備
    /// </summary>
    /// <param name="_dataID">裝備ID</param>
    /// <returns></returns>
    public int FindEquipCountByMission(int _dataID) {
        int _ownerCount = 0;
        // Counts copies not attached to a character (CharacterID 0) and not marked favorite. The
        // favorite list is read through ManagerSave.Player. Example: 4 copies with 1 equipped and
        // 1 favorite gives 2.
        List<unitEquip> units = listEquip.FindAll(x => x.DataID == _dataID && x.CharacterID == 0);
        int i = 0;
        while (i < units.Count) {
            // Removes favorites from the filtered copy in place. The index advances only when an
            // entry is kept, so no entry is skipped.
            if (ManagerSave.Player.favoriteEquips.Contains(units[i].UUID))
                units.RemoveAt(i);
            else
                i++;
        }
        _ownerCount = units.Count;
        return _ownerCount;
    }

    /// <summary>
    /// 檢查是否已經擁有裝備
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public bool CheckEquip(string _uuid) {
        bool _check = false;
        // Returns true when any equipment has the UUID.
        int _index = listEquip.FindIndex(x => x.UUID.Equals(_uuid));
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 更新裝備
    /// </summary>
    /// <param name="_owner"></param>
    /// <param name="_id"></param>
    /// <param name="_value"></param>
    public unitEquip UpdateEquip(EquipData inData) {
        // Upsert by UUID. A new piece is appended and its UUID added to NewEquips, then the data
        // is applied and the slot text refreshed. Saving the markers is left to the caller, as
        // UpdateReward does with SaveNewEquips.
        unitEquip unit = Equips.Find(x => x.UUID == inData.equip_uuid);
        if (unit == null) {
            unit = new unitEquip();
            Equips.Add(unit);
            NewEquips.Add(inData.equip_uuid);
        }
        unit.SetData(inData);
        RenewEquipSlot();
        return unit;
    }
    #endregion

    #region 幫手
    /// <summary>
    /// 依物品ID 取得物品
    /// </summary>
    /// <param name="_dataID">物品ID</param>
    public unitItem FindItem(int _dataID) {
        // Returns null when the item is not owned, unlike FindEquip.
        unitItem unit = Items.Find(_unit => _unit.DataID.Equals(_dataID));
        return unit;
    }

    /// <summary>
    /// 依物品ID 取得物品數量
    /// </summary>
    /// <param name="_dataID">物品ID</param>
    public int FindItemCount(int _dataID) {
        // Returns the owned stack size, or 0 for an unknown item.
        unitItem unit = Items.Find(_unit => _unit.DataID.Equals(_dataID));
        if (unit == null)
            return 0;
        return unit.OwnerCount;
    }

    /// <summary>
    /// 檢查是否已經擁有物品
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public bool CheckItem(string _uuid) {
        bool _check = false;
        // Looks up by UUID. The int overload below looks up by DataID.
        int _index = listItem.FindIndex(x => x.UUID.Equals(_uuid));
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 檢查是否已經擁有物品
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public bool CheckItem(int dataid) {
        bool _check = false;
        int _index = listItem.FindIndex(x => x.DataID.Equals(dataid));
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 更新物品
    /// </summary>
    /// <param name="_owner"></param>
    /// <param name="_id"></param>
    /// <param name="_value"></param>
    public unitItem UpdateItem(ItemData inData) {
        // Items are keyed by item_id, so there is one stack per item id. A new stack's id is added
        // to NewItems, and saving is left to the caller.
        unitItem unit = Items.Find(x => x.DataID == inData.item_id);
        if (unit == null) {
            unit = new unitItem();
            Items.Add(unit);
            NewItems.Add(inData.item_id);
        }
        unit.SetData(inData);
        return unit;
    }
    #endregion

    #region 素材
    /// <summary>
    /// 依唯一碼取得材料
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public unitMaterial FindMaterial(string _uuid) {
        // Looks up by UUID. The int overload looks up by DataID.
        unitMaterial unit = Materials.Find(_unit => _unit.UUID.Equals(_uuid));
        return unit;
    }

    /// <summary>
    /// 依材料ID 取得材料
    /// </summary>
    /// <param name="_dataID">材料ID</param>
    public unitMaterial FindMaterial(int _dataID) {
        // Returns null when no material has the DataID.
        unitMaterial unit = Materials.Find(_unit => _unit.DataID.Equals(_dataID));
        return unit;
    }

    /// <summary>
    /// 依材料ID 取得材料數量
    /// </summary>
    /// <param name="_dataID">材料ID</param>
    public int FindMaterialCount(int _dataID) {
        // Returns the stack count, or 0 for an unknown material.
        unitMaterial unit = Materials.Find(_unit => _unit.DataID.Equals(_dataID));
        if (unit == null)
            return 0;
        return unit.Count;
    }

    /// <summary>
    /// 檢查是否已經擁有材料
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    /// <returns></returns>
    public bool CheckMaterial(string _uuid) {
        bool _check = false;
        // Returns true when any material has the UUID.
        int _index = listMaterial.FindIndex(x => x.UUID.Equals(_uuid));
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 更新材料
    /// </summary>
    /// <param name="_owner"></param>
    /// <param name="_id"></param>
    /// <param name="_value"></param>
    public unitMaterial UpdateMaterial(MaterialData inData) {
        // Materials are keyed by material_id, with one entry per id. A new id is added to
        // NewMaterials, and saving is left to the caller.
        unitMaterial unit = Materials.Find(x => x .DataID==inData.material_id);
        if (unit == null) {
            unit = new unitMaterial();
            Materials.Add(unit);
            NewMaterials.Add(inData.material_id);
        }
        unit.SetData(inData);
        return unit;
    }
    #endregion

    #region 商城道具
    /// <summary>
    /// 依唯一碼取得商城道具
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public unitShopItem FindShopItem(string _uuid) {
        // Shop items can be found by UUID or, in the overload below, by DataID.
        unitShopItem unit = ShopItems.Find(_unit => _unit.UUID.Equals(_uuid));
        return unit;
    }

    /// <summary>
    /// 依道具ID 取得商城道具
    /// </summary>
    /// <param name="_dataID">道具ID</param>
    public unitShopItem FindShopItem(int _dataID) {
        unitShopItem unit = ShopItems.Find(_unit => _unit.DataID.Equals(_dataID));
        return unit;
    }

    /// <summary>
    /// 依道具ID 取得商城道具數量
    /// </summary>
    /// <param name="_dataID">道具ID</param>
    public int FindShopItemCount(int _dataID) {
        // Returns the count of the first shop item with the DataID, or 0.
        unitShopItem unit = ShopItems.Find(_unit => _unit.DataID.Equals(_dataID));
        if (unit == null)
            return 0;
        return unit.Count;
    }

    /// <summary>
    /// 檢查是否已經有商城道具
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public bool CheckShopItem(string _uuid) {
        bool _check = false;
        // Returns true when any shop item has the UUID.
        int _index = listShopItem.FindIndex(x => x.UUID.Equals(_uuid));
        if (_index >= 0) {
            _check = true;
        }
        return _check;
    }

    /// <summary>
    /// 更新商城道具
    /// </summary>
    /// <param name="_owner"></param>
    /// <param name="_id"></param>
    /// <param name="_value"></param>
    public unitShopItem UpdateShopItem(ShopItemData inData) {
        // Unlike items and materials, shop items are keyed by UUID, so several entries can share a
        // DataID.
        unitShopItem unit = ShopItems.Find(x => x.UUID == inData.shopitem_uuid);
        if (unit == null) {
            unit = new unitShopItem();
            ShopItems.Add(unit);
            NewShopItems.Add(inData.shopitem_uuid);
        }
        unit.SetData(inData);
        return unit;
    }
    #endregion

    #region 卷
    public unitTicket FindTicket(int inDataId) {
        // Matches on DataId.
        return Tickets.Find(x => x.DataId == inDataId);
    }
    public int GetTicketCount(int inDataId) {
        // Reads the count from TicketUI.ClientTicketCount rather than from the Tickets list.
        return TicketUI.ClientTicketCount(inDataId);
    }

    public unitTicket UpdateTicket(TicketData inData) {
        // A null request returns null. The lookup matches ticket_id against DataId.
        if (inData == null) {
            return null;
        }
        unitTicket unit = FindTicket(inData.ticket_id);
        if (unit == null) {
            // A new ticket gets its ID from ticket_id before SetData, is appended, and its DataId
            // is added to NewTickets.
            unit = new unitTicket();
            //缺資料表使用ID
            unit.ID = inData.ticket_id;
            Tickets.Add(unit);
            NewTickets.Add(unit.DataId);
        }
        unit.SetData(inData);
        // Every call runs the ticket notification check and sends a Ticket renew. Batch callers
        // send one more renew at the end.
        NotificationHelper.CheckTicket(unit);
        RenewTicket();
        return unit;
    }

    public void SetTickets(JSONObject inTicketJson) {
        // A full replace: the list is cleared first, so null JSON leaves it empty and sends no
        // renew.
        Tickets.Clear();
        if (inTicketJson == null) {
            return;
        }
        for (int i = 0; i < inTicketJson.Count; i++) {
            JSONObject json = inTicketJson[i];
            // Each entry is deserialized straight into unitTicket by JsonUtility, so the JSON
            // field names must match unitTicket's serialized fields. When DataIds repeat, the
            // first entry is kept.
            unitTicket ticket =  JsonUtility.FromJson<unitTicket>(json.ToString());
            if (!Tickets.Exists(x => x.DataId == ticket.DataId)) {
                Tickets.Add(ticket);
                NotificationHelper.CheckTicket(ticket);
            }
        }
        RenewTicket();
    }
    public void UpdateTickets(JSONObject inTicketJson) {
        // Upserts each ticket through UpdateTicket, which already renews per ticket, then sends
        // one more renew.
        for (int i = 0; i < inTicketJson.Count; i++) {

            JSONObject json = inTicketJson[i];
            var ticketData = JsonUtility.FromJson<TicketData>(json.ToString());
            UpdateTicket(ticketData);
        }
        RenewTicket();
    }

    public void RenewTicket() {
        // An empty notice: listeners must re-read Tickets.
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.Ticket,
                        new RenewData() { TextString = "",
                            UpdateNumber = 0 });
    }
    #endregion
    #region 技術樹
    /// <summary>
    /// 依ID 取得技術樹
    /// </summary>
    /// <param name="_dataID">技術樹ID</param>
    public unitSkilltree FindSkillTree(int _dataID) {
        // Returns the first skill tree with the DataID, or null.
        return Skilltrees.Find(_unit => _unit.DataID.Equals(_dataID));
    }
    #endregion
    #region 郵件
    /// <summary>
    /// 依ID 取得郵件
    /// </summary>
    /// <param name="_dataID">ID</param>
    public baseMail FindMail(string _uuid) {
        // Looks up by UUID. The long overload below looks up by MailID.
        return Mails.Find(_unit => _unit.UUID.Equals(_uuid));
    }

    /// <summary>
    /// 依ID 取得郵件
    /// </summary>
    /// <param name="_dataID">ID</param>
    public baseMail FindMail(long _id) {
        return Mails.Find(_unit => _unit.MailID.Equals(_id));
    }
    #endregion

    /// <summary>
    /// 設定新角色
    /// </summary>
    public void SetNewCharacter(int inId) {
        // Adds the id only if it is absent. The marker is not persisted until SaveNewCharacter
        // runs.
        if (!NewCharacters.Contains(inId)) {
            NewCharacters.Add(inId);
        }
    }

    /// <summary>
    /// 清除新角色
    /// </summary>
    public void ClearNewCharacter() {
        // Clears the markers in memory and in PlayerPrefs together.
        NewCharacters.Clear();
        PlayerPrefs.DeleteKey(_newCharacterKey);
    }


    /// <summary>
    /// 存檔新角色
    /// </summary>
    public void SaveNewCharacter() {
        // Stores the ids as a JSON array, for example [3,17,42], under the new-character key.
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (int i in newCharcters) {
            json.Add(i);
        }
        PlayerPrefs.SetString(_newCharacterKey, json.ToString());
    }

    /// <summary>
    /// 讀取最後的新角色
    /// </summary>
    public void LoadNewCharacter() {
        if (!PlayerPrefs.HasKey(_newCharacterKey))
            return;
        string source = PlayerPrefs.GetString(_newCharacterKey);
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            NewCharacters.Add(json[i].IntNum);
        }
    }

    /// <summary>
    /// 移除指定角色的 NEW 表記
    /// </summary>
    /// <param name="inCharId"></param>
    public void RemoveNewCharacter(int inCharId) {
        // Ids of 0 or below are ignored. The save runs only when a marker was actually removed.
        if(inCharId <= 0) {
            return;
        }
        if (NewCharacters.Contains(inCharId)) {
            NewCharacters.Remove(inCharId);
            SaveNewCharacter();
        }
    }

    /// <summary>
    /// 檢查是否為新角色
    /// </summary>
    /// <param name="inCharId"></param>
    /// <returns></returns>
    public bool IsNewCharacter(int inCharId) {
        // True while the character still carries its new marker.
        return NewCharacters.Contains(inCharId);
    }

    public void SetCharacterFragments(JSONObject inFragmentJson) {
        // A full replace. Null JSON leaves the list empty and sends no renew.
        CharacterFragments.Clear();
        if (inFragmentJson == null) {
            return;
        }
        for (int i = 0; i < inFragmentJson.Count; i++) {
            JSONObject json = inFragmentJson[i];
            CharacterFragmentData fragment = new CharacterFragmentData() {
                character_id = json.GetIntValue("character_id"),
                character_count = json.GetIntValue("character_count")
            };
            // When character_id repeats, the first entry is kept.
            if (!CharacterFragments.Exists(x => x.character_id == fragment.character_id)) {
                CharacterFragments.Add(fragment);
            }
        }
        RenewCharacterFragment();
    }

    public void UpdateCharacterFragments(JSONObject inFragmentJson) {
        // Upserts each fragment, then sends one renew for the batch.
        for (int i = 0; i < inFragmentJson.Count; i++) {
            JSONObject json = inFragmentJson[i];
            CharacterFragmentData fragment = new CharacterFragmentData() {
                character_id = json.GetIntValue("character_id"),
                character_count = json.GetIntValue("character_count")
            };
            UpdateCharacterFragment(fragment);
        }
        RenewCharacterFragment();
    }

    public void UpdateCharacterFragment(CharacterFragmentData inData) {
        if (inData == null) {
            return;
        }
        // Upsert by character_id. The count is overwritten, not added, so stored 5 and incoming 8
        // gives 8.
        CharacterFragmentData fragment = CharacterFragments.Find(x => x.character_id == inData.character_id);
        if (fragment == null) {
            fragment = new CharacterFragmentData() {character_id = inData.character_id, character_count = 0};
            CharacterFragments.Add(fragment);
        }
        fragment.character_count = inData.character_count;
    }

    public bool CharacterFragmentUseable { get; protected set; }
    public void RenewCharacterFragment() {
        // OR of Useable over every fragment, so an empty list gives false. The renew that follows
        // carries no value, and listeners read CharacterFragmentUseable.
        CharacterFragmentUseable = false;
        foreach (CharacterFragmentData fragment in CharacterFragments) {
            CharacterFragmentUseable |= fragment.Useable;
        }
        FrameworkManager.GetFramework<RenewManager>().SendRenewData(E_OwnerKind.CharacterFragment,
                        new RenewData() {
                            TextString = "",
                            UpdateNumber = 0
                        });
    }


    #region 新裝備
    /// <summary>
    /// 設定新裝備
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public void SetNewEquip(string _uuid) {
        // Adds the UUID only if it is absent. It is not saved until SaveNewEquips runs.
        if (!newEquips.Contains(_uuid)) {
            newEquips.Add(_uuid);
        }
    }

    /// <summary>
    /// 存檔新裝備
    /// </summary>
    public void SaveNewEquips() {
        // Stores the UUIDs as a JSON string array under "NewEquips".
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (string str in newEquips) {
            json.Add(str);
        }
        PlayerPrefs.SetString("NewEquips", json.ToString());
    }

    /// <summary>
    /// 清除新裝備
    /// </summary>
    public void ClearNewEquips() {
        newEquips.Clear();
        // Clears the markers in memory and in PlayerPrefs.
        PlayerPrefs.DeleteKey("NewEquips");
    }

    /// <summary>
    /// 讀取最後的新裝備
    /// </summary>
    public void LoadNewEquips() {
        if (!PlayerPrefs.HasKey("NewEquips"))
            return;
        string source = PlayerPrefs.GetString("NewEquips");
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            newEquips.Add(json[i].str);
        }
    }

    /// <summary>
    /// 移除指定裝備的 NEW 表記
    /// </summary>
    /// <param name="inUUID"></param>
    public void RemoveNewEquip(string inUUID) {
        // A null or empty UUID is ignored. The save runs only when a marker was removed.
        if (string.IsNullOrEmpty(inUUID)) {
            return;
        }
        if (newEquips.Contains(inUUID)) {
            newEquips.Remove(inUUID);
            SaveNewEquips();
        }
    }
    #endregion
    #region 新物品
    /// <summary>
    /// 設定新物品
    /// </summary>
    /// <param name="inId"></param>
    public void SetNewItem(int inId) {
        // Adds the id only if it is absent. It is not saved until SaveNewItems runs.
        if (!newItems.Contains(inId)) {
            newItems.Add(inId);
        }
    }

    /// <summary>
    /// 存檔新物品
    /// </summary>
    public void SaveNewItems() {
        // Items, materials and tickets are stored through a ListData<int> wrapper, because
        // JsonUtility serializes an object rather than a bare list at the top level.
        ListData<int> listData = new ListData<int>(newItems);
        string inJson = JsonUtility.ToJson(listData);
        PlayerPrefs.SetString("NewItems", inJson);
    }

    /// <summary>
    /// 清除新物品
    /// </summary>
    public void ClearNewItems() {
        newItems.Clear();
        PlayerPrefs.DeleteKey("NewItems");
    }

    /// <summary>
    /// 讀取最後的新物品
    /// </summary>
    public void LoadNewItems() {
        if (!PlayerPrefs.HasKey("NewItems"))
            return;
        string inJson = PlayerPrefs.GetString("NewItems");
        // On success the list object is replaced by the deserialized one. Any exception during
        // loading clears the list instead.
        try {
            ListData<int> listData = JsonUtility.FromJson<ListData<int>>(inJson);
            newItems = listData.Datas;
        } catch (Exception) {
            newItems.Clear();
        }
    }

    /// <summary>
    /// 移除指定物品的 NEW 表記
    /// </summary>
    /// <param name="inId"></param>
    public void RemoveNewItem(int inId) {
        // Only id 0 is ignored here. Negative ids still go through the lookup.
        if(inId == 0) {
            return;
        }
        if (newItems.Contains(inId)) {
            newItems.Remove(inId);
            SaveNewItems();
        }
    }
    #endregion
    #region 新素材
    /// <summary>
    /// 設定新素材
    /// </summary>
    /// <param name="_dataID">素材ID</param>
    public void SetNewMaterial(int inId) {
        // Adds the id only if it is absent. It is not saved until SaveNewMaterials runs.
        if (!newMaterials.Contains(inId)) {
            newMaterials.Add(inId);
        }
    }

    /// <summary>
    /// 存檔新素材
    /// </summary>
    public void SaveNewMaterials() {
        ListData<int> dataClass = new ListData<int>(newMaterials);
        string jsonStr = JsonUtility.ToJson(dataClass);
        PlayerPrefs.SetString("NewMaterials", jsonStr);
    }

    /// <summary>
    /// 清除新素材
    /// </summary>
    public void ClearNewMaterials() {
        newMaterials.Clear();
        PlayerPrefs.DeleteKey("NewMaterials");
    }

    /// <summary>
    /// 讀取最後的新素材
    /// </summary>
    public void LoadNewMaterials() {
        // Reads with a default rather than checking HasKey. Content that fails to load ends in the
        // catch, which clears the list.
        string jsonStr = PlayerPrefs.GetString("NewMaterials", string.Empty);
        try {
            ListData<int> dataClass = JsonUtility.FromJson<ListData<int>>(jsonStr);
            newMaterials = dataClass.Datas;
        } catch (Exception) {
            newMaterials.Clear();
        }
    }

    /// <summary>
    /// 移除指定素材的 NEW 表記
    /// </summary>
    /// <param name="inId"></param>
    public void RemoveNewMaterial(int inId) {
        // Id 0 and unknown ids return early. The save runs only after an actual removal.
        if (inId == 0) {
            return;
        }
        if (!newMaterials.Contains(inId)) {
            return;
        }
        newMaterials.Remove(inId);
        SaveNewMaterials();
    }
    #endregion
    #region 新卷
    /// <summary>
    /// 设定新卷
    /// </summary>
    /// <param name="inId">DataId</param>
    public void SetNewTickets(int inId) {
        // Adds the id only if it is absent. It is not saved until SaveNewTickets runs.
        if (!newTickets.Contains(inId)) {
            newTickets.Add(inId);
        }
    }

    /// <summary>
    /// 存檔新卷
    /// </summary>
    public void SaveNewTickets() {
        ListData<int> dataClass = new ListData<int>(newTickets);
        string jsonStr = JsonUtility.ToJson(dataClass);
        PlayerPrefs.SetString("NewTickets", jsonStr);
    }

    /// <summary>
    /// 清除新卷
    /// </summary>
    public void ClearNewTickets() {
        newTickets.Clear();
        PlayerPrefs.DeleteKey("NewTickets");
    }

    /// <summary>
    /// 讀取最後的新卷
    /// </summary>
    public void LoadNewTickets() {
        // Same default-read and catch-and-clear approach as LoadNewMaterials.
        string jsonStr = PlayerPrefs.GetString("NewTickets", string.Empty);
        try {
            ListData<int> dataClass = JsonUtility.FromJson<ListData<int>>(jsonStr);
            newTickets = dataClass.Datas;
        } catch (Exception) {
            newTickets.Clear();
        }
    }

    /// <summary>
    /// 移除指定卷的 NEW 表記
    /// </summary>
    /// <param name="inId"></param>
    public void RemoveNewTicket(int inId) {
        // Id 0 and unknown ids return early. Otherwise the marker is removed and saved.
        if (inId == 0) {
            return;
        }
        if (!newTickets.Contains(inId)) {
            return;
        }
        newTickets.Remove(inId);
        SaveNewTickets();
    }
    #endregion
    #region 新商城道具
    /// <summary>
    /// 設定新商城道具
    /// </summary>
    /// <param name="_uuid">唯一碼</param>
    public void SetNewShopItem(string _uuid) {
        // Adds the UUID only if it is absent. It is not saved until SaveNewShopItems runs.
        if (!newShopItems.Contains(_uuid)) {
            newShopItems.Add(_uuid);
        }
    }

    /// <summary>
    /// 存檔新商城道具
    /// </summary>
    public void SaveNewShopItems() {
        // Stores the UUIDs as a JSON string array under "NewShopItems".
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (string str in newShopItems) {
            json.Add(str);
        }
        PlayerPrefs.SetString("NewShopItems", json.ToString());
    }

    /// <summary>
    /// 清除新商城道具
    /// </summary>
    public void ClearNewShopItems() {
        newShopItems.Clear();
        PlayerPrefs.DeleteKey("NewShopItems");
    }

    /// <summary>
    /// 讀取最後的新商城道具
    /// </summary>
    public void LoadNewShopItems() {
        if (!PlayerPrefs.HasKey("NewShopItems"))
            return;
        string source = PlayerPrefs.GetString("NewShopItems");
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            newShopItems.Add(json[i].str);
        }
    }

    /// <summary>
    /// 移除指定商城道具的 NEW 表記
    /// </summary>
    /// <param name="inUUID"></param>
    public void RemoveNewShopItem(string inUUID) {
        // A null or empty UUID is ignored. The save runs only on an actual removal.
        if (string.IsNullOrEmpty(inUUID)) {
            return;
        }
        if (newShopItems.Contains(inUUID)) {
            newShopItems.Remove(inUUID);
            SaveNewShopItems();
        }
    }
    #endregion

    #region 最愛的角色
    /// <summary>
    /// 設定最愛的角色
    /// </summary>
    /// <param name="_dataID">角色ID</param>
    public void SetFavoriteCharacter(int _dataID) {
        // Adds the id only if it is absent and saves at once under "FCharacter".
        if (!favoriteCharacters.Contains(_dataID)) {
            favoriteCharacters.Add(_dataID);
            SaveFavoriteCharacter();
        }
    }

    public void RemoveFavoriteCharacter(int _dataID) {
        // Removes the id and saves only when it was present.
        if (favoriteCharacters.Contains(_dataID)) {
            favoriteCharacters.Remove(_dataID);
            SaveFavoriteCharacter();
        }
    }

    private void SaveFavoriteCharacter() {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (int i in favoriteCharacters) {
            json.Add(i);
        }
        PlayerPrefs.SetString("FCharacter", json.ToString());
    }

    public void LoadFavoriteCharacter() {
        // Appends the stored ids to the current list, so it is meant to run on an empty list.
        if (!PlayerPrefs.HasKey("FCharacter"))
            return;
        string source = PlayerPrefs.GetString("FCharacter");
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            favoriteCharacters.Add(json[i].IntNum);
        }
    }

    /// <summary>
    /// 設定最愛的物品
    /// </summary>
    /// <param name="_uuid">物品uuid</param>
    public void SetFavoriteItem(string _uuid) {
        // Favorite items are keyed by UUID and saved at once under "FItem".
        if (!favoriteItems.Contains(_uuid)) {
            favoriteItems.Add(_uuid);
            SaveFavoriteItem();
        }
    }

    public void RemoveFavoriteItem(string _uuid) {
        if (favoriteItems.Contains(_uuid)) {
            favoriteItems.Remove(_uuid);
            SaveFavoriteItem();
        }
    }

    private void SaveFavoriteItem() {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (string str in favoriteItems) {
            json.Add(str);
        }
        PlayerPrefs.SetString("FItem", json.ToString());
    }

    public void LoadFavoriteItem() {
        // Appends each stored string without clearing the list first.
        if (!PlayerPrefs.HasKey("FItem"))
            return;
        string source = PlayerPrefs.GetString("FItem");
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            favoriteItems.Add(json[i].str);
        }
    }

    /// <summary>
    /// 設定最愛的裝備
    /// </summary>
    /// <param name="_dataID">裝備ID</param>
    public void SetFavoriteEquip(string _uuid) {
        // Favorite equipment is keyed by UUID and saved under "FEquip". SortEquip kind 1 and
        // FindEquipCountByMission read it.
        if (!favoriteEquips.Contains(_uuid)) {
            favoriteEquips.Add(_uuid);
            SaveFavoriteEquip();
        }
    }

    public void RemoveFavoriteEquip(string _uuid) {
        if (favoriteEquips.Contains(_uuid)) {
            favoriteEquips.Remove(_uuid);
            SaveFavoriteEquip();
        }
    }

    private void SaveFavoriteEquip() {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (string str in favoriteEquips) {
            json.Add(str);
        }
        PlayerPrefs.SetString("FEquip", json.ToString());
    }

    public void LoadFavoriteEquip() {
        // Appends each stored UUID without clearing the list first.
        if (!PlayerPrefs.HasKey("FEquip"))
            return;
        string source = PlayerPrefs.GetString("FEquip");
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            favoriteEquips.Add(json[i].str);
        }
    }

    /// <summary>
    /// 設定最愛的合成
    /// </summary>
    /// <param name="_dataID">合成ID</param>
    public void SetFavoriteMix(int _dataID) {
        // Favorite mixes are keyed by int id and saved under "FMix".
        if (!favoriteMixs.Contains(_dataID)) {
            favoriteMixs.Add(_dataID);
            SaveFavoriteMix();
        }
    }

    public void RemoveFavoriteMix(int _dataID) {
        if (favoriteMixs.Contains(_dataID)) {
            favoriteMixs.Remove(_dataID);
            SaveFavoriteMix();
        }
    }

    private void SaveFavoriteMix() {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (int i in favoriteMixs) {
            json.Add(i);
        }
        PlayerPrefs.SetString("FMix", json.ToString());
    }

    public void LoadFavoriteMix() {
        // Appends each stored id without clearing the list first.
        if (!PlayerPrefs.HasKey("FMix"))
            return;
        string source = PlayerPrefs.GetString("FMix");
        JSONObject json = new JSONObject(source, -2, false, false);
        for (int i = 0; i < json.Count; i++) {
            favoriteMixs.Add(json[i].IntNum);
        }
    }
    #endregion

    #region 排序
    // 角色
    public void SortCharacter(int _kind = 0) {
        // Sorts in place. A negative result puts x first, so y.CompareTo(x) gives descending order
        // and x.CompareTo(y) ascending. Kind 0 sorts level descending, then Feature ascending,
        // then DataID ascending. Example: two level-30 characters with the same Feature and ids 5
        // and 2 end up with id 2 first.
        listCharacter.Sort(delegate (unitCharacter x, unitCharacter y) {
            int _compare = 0;
            switch (_kind) {
                case 0:     // 等級 -> 屬性 -> id
                    _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.Feature.CompareTo(y.Feature);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                // Kinds 1 to 4 put one stat first, descending (Atk, Def, Speed or HP), then fall
                // back to the kind-0 chain.
                case 1:     // 攻擊 -> 等級 -> 屬性 -> id
                    _compare = y.Atk.CompareTo(x.Atk);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.Feature.CompareTo(y.Feature);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 2:     // 防禦 -> 等級 -> 屬性 -> id
                    _compare = y.Def.CompareTo(x.Def);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.Feature.CompareTo(y.Feature);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 3:     // 速度 -> 等級 -> 屬性 -> id
                    _compare = y.Speed.CompareTo(x.Speed);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.Feature.CompareTo(y.Feature);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 4:     // 生命 -> 等級 -> 屬性 -> id
                    _compare = y.HP.CompareTo(x.HP);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.Feature.CompareTo(y.Feature);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                // Kinds 5 to 7 sort by Feature, Property or MoodValue ascending, then level
                // descending, then DataID. Any other kind makes every pair compare equal, and
                // List.Sort is unstable, so the resulting order is not defined.
                case 5:     // 屬性 -> 等級 -> id
                    _compare = x.Feature.CompareTo(y.Feature);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 6:     // 種族 -> 等級 -> id
                    _compare = x.Property.CompareTo(y.Property);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 7:     // 心情度 -> 等級 -> id
                    _compare = x.MoodValue.CompareTo(y.MoodValue);
                    if (_compare == 0)
                        _compare = y.Level.CompareTo(x.Level);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
            }
            return _compare;
        });
        // The chosen kind is recorded in SortHelper after sorting.
        SortHelper.SetSortKind(ESortType.SortCharacter, _kind);
    }

    // 裝備
    public void SortEquip(int _kind = 0) {
        // Every equipment kind ends with the same tie-breaks: star descending, Property
        // descending, AllExp descending, then unattached pieces (CharacterID 0) before attached
        // ones, attached ones by CharacterID ascending, and finally DataID.
        listEquip.Sort(delegate (unitEquip x, unitEquip y) {
            int _compare = 0;
            switch (_kind) {
                case 0:     // 星數 -> 屬性 -> 經驗 -> 裝備 -> id
                    _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = y.Property.CompareTo(x.Property);
                    if (_compare == 0)
                        _compare = y.AllExp.CompareTo(x.AllExp);
                    if (_compare == 0) {
                        // Example: x unattached and y on character 7 gives -1, so x comes first.
                        // Two attached pieces on characters 3 and 7 order 3 first.
                        if (x.CharacterID == 0 && y.CharacterID != 0)
                            _compare = -1;
                        else if (x.CharacterID != 0 && y.CharacterID == 0)
                            _compare = 1;
                        else
                            _compare = x.CharacterID.CompareTo(y.CharacterID);
                    }
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 1:         // 最愛 -> 星數 -> 屬性 -> 經驗 -> 裝備 -> id
                    // Kind 1 puts favorite UUIDs ahead of the rest. Pairs that are both favorite
                    // or both not favorite use the kind-0 chain.
                    if (!favoriteEquips.Contains(x.UUID) && favoriteEquips.Contains(y.UUID))
                        _compare = 1;
                    else if (favoriteEquips.Contains(x.UUID) && !favoriteEquips.Contains(y.UUID))
                        _compare = -1;
                    else {
                        _compare = y.Star.CompareTo(x.Star);
                        if (_compare == 0)
                            _compare = y.Property.CompareTo(x.Property);
                        if (_compare == 0)
                            _compare = y.AllExp.CompareTo(x.AllExp);
                        if (_compare == 0) {
                            if (x.CharacterID == 0 && y.CharacterID != 0)
                                _compare = -1;
                            else if (x.CharacterID != 0 && y.CharacterID == 0)
                                _compare = 1;
                            else
                                _compare = x.CharacterID.CompareTo(y.CharacterID);
                        }
                        if (_compare == 0)
                            _compare = x.DataID.CompareTo(y.DataID);
                    }
                    break;
                case 2:     // 基礎攻擊力 -> 星數 -> 屬性 -> 經驗 -> 裝備 -> id
                    // Kinds 2 to 4 lead with FinalAtk, FinalDef or FinalHP descending before the
                    // shared chain.
                    _compare = y.FinalAtk.CompareTo(x.FinalAtk);
                    if (_compare == 0)
                        _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = y.Property.CompareTo(x.Property);
                    if (_compare == 0)
                        _compare = y.AllExp.CompareTo(x.AllExp);
                    if (_compare == 0) {
                        if (x.CharacterID == 0 && y.CharacterID != 0)
                            _compare = -1;
                        else if (x.CharacterID != 0 && y.CharacterID == 0)
                            _compare = 1;
                        else
                            _compare = x.CharacterID.CompareTo(y.CharacterID);
                    }
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 3:     // 基礎防禦力 -> 星數 -> 屬性 -> 經驗 -> 裝備 -> id
                    _compare = y.FinalDef.CompareTo(x.FinalDef);
                    if (_compare == 0)
                        _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = y.Property.CompareTo(x.Property);
                    if (_compare == 0)
                        _compare = y.AllExp.CompareTo(x.AllExp);
                    if (_compare == 0) {
                        if (x.CharacterID == 0 && y.CharacterID != 0)
                            _compare = -1;
                        else if (x.CharacterID != 0 && y.CharacterID == 0)
                            _compare = 1;
                        else
                            _compare = x.CharacterID.CompareTo(y.CharacterID);
                    }
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 4:     // 基礎生命力 -> 星數 -> 屬性 -> 經驗 -> 裝備 -> id
                    _compare = y.FinalHP.CompareTo(x.FinalHP);
                    if (_compare == 0)
                        _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = y.Property.CompareTo(x.Property);
                    if (_compare == 0)
                        _compare = y.AllExp.CompareTo(x.AllExp);
                    if (_compare == 0) {
                        if (x.CharacterID == 0 && y.CharacterID != 0)
                            _compare = -1;
                        else if (x.CharacterID != 0 && y.CharacterID == 0)
                            _compare = 1;
                        else
                            _compare = x.CharacterID.CompareTo(y.CharacterID);
                    }
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 5:     // 屬性 -> 星數 -> 經驗 -> 裝備 -> id
                    // Kind 5 leads with Property descending, then star, then the rest of the
                    // chain.
                    _compare = y.Property.CompareTo(x.Property);
                    if (_compare == 0)
                        _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = y.AllExp.CompareTo(x.AllExp);
                    if (_compare == 0) {
                        if (x.CharacterID == 0 && y.CharacterID != 0)
                            _compare = -1;
                        else if (x.CharacterID != 0 && y.CharacterID == 0)
                            _compare = 1;
                        else
                            _compare = x.CharacterID.CompareTo(y.CharacterID);
                    }
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
            }
            return _compare;
        });
        SortHelper.SetSortKind(ESortType.SortEquip, _kind);
    }

    // 幫手
    public void SortItem(int _kind = 0) {
        // Item kind 0 sorts star descending, then ItemKind descending, then DataID ascending. Kind
        // 1 puts favorites first. Kind 2 sorts ItemKind ascending and kind 3 ItemKind descending,
        // each followed by star descending and DataID.
        listItem.Sort(delegate (unitItem x, unitItem y) {
            int _compare = 0;
            switch (_kind) {
                case 0:     // 星數 -> 種類 -> id
                    _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = y.ItemKind.CompareTo(x.ItemKind);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 1:         // 最愛 -> 星數 -> 種類 -> id
                    if (!favoriteItems.Contains(x.UUID) && favoriteItems.Contains(y.UUID))
                        _compare = 1;
                    else if (favoriteItems.Contains(x.UUID) && !favoriteItems.Contains(y.UUID))
                        _compare = -1;
                    else {
                        _compare = y.Star.CompareTo(x.Star);
                        if (_compare == 0)
                            _compare = y.ItemKind.CompareTo(x.ItemKind);
                        if (_compare == 0)
                            _compare = x.DataID.CompareTo(y.DataID);
                    }
                    break;
                case 2:     // 種類 -> 星數 -> id
                    _compare = x.ItemKind.CompareTo(y.ItemKind);
                    if (_compare == 0)
                        _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
                case 3:     // 效果 -> 星數 -> id
                    _compare = y.ItemKind.CompareTo(x.ItemKind);
                    if (_compare == 0)
                        _compare = y.Star.CompareTo(x.Star);
                    if (_compare == 0)
                        _compare = x.DataID.CompareTo(y.DataID);
                    break;
            }
            return _compare;
        });
        SortHelper.SetSortKind(ESortType.SortItem, _kind);
    }

    // 素材
    public void SortMaterial() {
        // Materials have a single fixed order, star descending then DataID ascending, and no sort
        // kind is recorded.
        listMaterial.Sort(delegate (unitMaterial x, unitMaterial y) {
            int _compare = 0;
            _compare = y.Star.CompareTo(x.Star);
            if (_compare == 0)
                _compare = x.DataID.CompareTo(y.DataID);
            return _compare;
        });
    }
    #endregion

    #region 同步
    public void UpdatePlayerValue(PlayerValue inValue) {
        if (inValue == null) {
            return;
        }
        // Routes one server value to its property or counter, so each assignment triggers its
        // renew. Kinds without a case are ignored.
        switch (inValue.Kind) {
            case E_OwnerKind.Coin:
                PlayerCoin = inValue.Value;
                break;
            case E_OwnerKind.Crystal:
                PlayerCrystal = inValue.Value;
                break;
            case E_OwnerKind.CreativePoint:
                PlayerCreative = inValue.Value;
                break;
            case E_OwnerKind.Biscuit:
                // Writes the stored biscuit count through the setter, whose getter reads the
                // client count instead.
                PlayerBiscuit = inValue.Value;
                break;
            case E_OwnerKind.FriendCoin:
                FriendCoin = inValue.Value;
                break;
            case E_OwnerKind.FriendSlot:
                FriendSlot = inValue.Value;
                break;
            case E_OwnerKind.EquipSlot:
                EquipSlot = inValue.Value;
                break;
            case E_OwnerKind.WalkCount:
                UpdateWalkCount(inValue.Value);
                break;
            case E_OwnerKind.FeedCount:
                UpdateFeedCount(inValue.Value);
                break;
            case E_OwnerKind.AwardCount:
                UpdateAwardCount(inValue.Value);
                break;
        }
    }

    public void UpdateWalkCount(int inValue) {
        // Stores the counter on InteractiveData, then renews the matching channel. Feed and award
        // follow the same pattern.
        InteractiveData.WalkCount = inValue;
        RenewWalkCount();
    }

    public void UpdateFeedCount(int inValue) {
        InteractiveData.FeedCount = inValue;
        RenewFeedCount();
    }

    public void UpdateAwardCount(int inValue) {
        InteractiveData.AwardCount = inValue;
        RenewAwardCount();
    }

    public void RenewFeedCount() {
        // The text is the plain number with no grouping, and the count is also sent as
        // UpdateNumber.
        FrameworkManager.GetFramework<RenewManager>()
            .SendRenewData(E_OwnerKind.FeedCount, new RenewData() { TextString = $"{InteractiveData.FeedCount}", UpdateNumber = InteractiveData.FeedCount });
    }

    public void RenewWalkCount() {
        FrameworkManager.GetFramework<RenewManager>()
            .SendRenewData(E_OwnerKind.WalkCount, new RenewData() { TextString = $"{InteractiveData.WalkCount}", UpdateNumber = InteractiveData.WalkCount });
    }
    public void RenewAwardCount() {
        FrameworkManager.GetFramework<RenewManager>()
            .SendRenewData(E_OwnerKind.AwardCount, new RenewData() { TextString = $"{InteractiveData.AwardCount}", UpdateNumber = InteractiveData.AwardCount });
    }

    public void UpdatePlayerValues(List<PlayerValue> inPlayerValues) {
        // A null list is ignored. Each value is applied in order, so for a repeated kind the last
        // value wins.
        if (inPlayerValues == null) {
            return;
        }
        foreach (PlayerValue value in inPlayerValues) {
            UpdatePlayerValue(value);
        }
    }
    public void UpdatePlayerValues(JSONObject inRewardJson) {
        // Converts a reward JSON into player values through RewardData, then applies them.
        List<PlayerValue> values = RewardData.GetRewardPlayerValues(inRewardJson);
        UpdatePlayerValues(values);
    }
    public void LogDestroy(DestroyData inDestroy,LogParam inParam = null) {
        // Nothing is logged unless both the destroy data and a LogParam are given, so the default
        // null parameter disables analytics. The caller's LogParam gets its Event set to
        // "Destroy".
        if (inDestroy == null || inParam == null) {
            return;
        }
        inParam.Event = eTrackerEvent.Destroy.ToString();
        // Characters, equipment and mixes are logged with value 1. Stackable kinds log bef_cost.
        // Plain value kinds log the kind name followed by ":". The name lookups assume the id
        // exists in game data.
        switch (inDestroy.OwnerKind) {
            case E_OwnerKind.Character:
                var character = ManagerData.GameData.GetCharacter(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Charcter:" + character.Name, 1);
                break;
            case E_OwnerKind.Equip:
                var equip = ManagerData.GameData.GetEquip(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Equip:" + equip.Name, 1);
                break;
            case E_OwnerKind.Item:
                var item = ManagerData.GameData.GetItem(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Item:" + item.Name, inDestroy.bef_cost);
                break;
            case E_OwnerKind.Material:
                var material = ManagerData.GameData.GetMaterial(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Material:" + material.Name, inDestroy.bef_cost);
                break;
            case E_OwnerKind.Ticket:
                var ticket = ManagerData.GameData.GetTicket(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Ticket:" + ticket.Name, inDestroy.bef_cost);
                break;
            case E_OwnerKind.ShopItem:
                var shopItem = ManagerData.GameData.GetShopItem(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "ShopItem:" + shopItem.Name, inDestroy.bef_cost);
                break;
            case E_OwnerKind.MixList:
                var mix = ManagerData.GameData.GetMix(inDestroy.id);
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Mix:" + mix.Name, 1);
                break;
            case E_OwnerKind.Coin:
            case E_OwnerKind.Crystal:
            case E_OwnerKind.CreativePoint:
            case E_OwnerKind.Biscuit:
            case E_OwnerKind.Exp:
            case E_OwnerKind.FriendCoin:
            case E_OwnerKind.FriendSlot:
            case E_OwnerKind.EquipSlot:
            case E_OwnerKind.WalkCount:
            case E_OwnerKind.FeedCount:
            case E_OwnerKind.AwardCount:
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, inDestroy.OwnerKind + ":", inDestroy.bef_cost);
                break;
            default:
                break;
        }
    }
    public void LogRewardInfos(List<RewardInfo> inInfos, LogParam inParam = null) {
        if (null == inInfos || null == inParam) {
            return;
        }
        // Same scheme as LogDestroy, but the Event is set to "Reward" and stackable and value
        // kinds log ChangeValue.
        inParam.Event = eTrackerEvent.Reward.ToString();
        foreach (RewardInfo info in inInfos) {
            switch (info.Kind) {
                case E_OwnerKind.Character:
                    var character = ManagerData.GameData.GetCharacter(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Charcter:" + character.Name, 1);
                    break;
                case E_OwnerKind.Equip:
                    var equip = ManagerData.GameData.GetEquip(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Equip:" + equip.Name, 1);
                    break;
                case E_OwnerKind.Item:
                    var item = ManagerData.GameData.GetItem(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Item:" + item.Name, info.ChangeValue);
                    break;
                case E_OwnerKind.Material:
                    var material = ManagerData.GameData.GetMaterial(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Material:" + material.Name, info.ChangeValue);
                    break;
                case E_OwnerKind.Ticket:
                    var ticket = ManagerData.GameData.GetTicket(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Ticket:" + ticket.Name, info.ChangeValue);
                    break;
                case E_OwnerKind.ShopItem:
                    var shopItem = ManagerData.GameData.GetShopItem(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "ShopItem:" + shopItem.Name, info.ChangeValue);
                    break;
                case E_OwnerKind.MixList:
                    var mix = ManagerData.GameData.GetMix(info.Id);
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, "Mix:" + mix.Name, 1);
                    break;
                case E_OwnerKind.Coin:
                case E_OwnerKind.Crystal:
                case E_OwnerKind.CreativePoint:
                case E_OwnerKind.Biscuit:
                case E_OwnerKind.Exp:
                case E_OwnerKind.FriendCoin:
                case E_OwnerKind.FriendSlot:
                case E_OwnerKind.EquipSlot:
                case E_OwnerKind.WalkCount:
                case E_OwnerKind.FeedCount:
                case E_OwnerKind.AwardCount:
                    Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(inParam.Event, inParam.Action, info.Kind + ":", info.ChangeValue);
                    break;
                default:
                    break;
            }
        }
    }
    public void UpdateDestroys(List<DestroyData> inDestroys,LogParam inParam = null) {
        // The list must not be null. Every entry is logged and applied with the same LogParam.
        foreach (DestroyData destroyData in inDestroys) {
            UpdateDestroy(destroyData, inParam);
        }
    }
    public void UpdateDestroy(DestroyData inData, LogParam inParam = null) {
        if (inData == null) {
            return;
        }
        // Logging runs before the state change, so LogDestroy sees the player state as it was
        // before removal.
        LogDestroy(inData, inParam);
        switch (inData.OwnerKind) {
            case E_OwnerKind.Equip:
                // Equipment is removed only where both DataID and UUID match, then the slot text
                // is refreshed.
                Equips.RemoveAll(x => x.DataID == inData.id && x.UUID == inData.uuid);
                RenewEquipSlot();
                break;
            case E_OwnerKind.Item:
                var unitItem = FindItem(inData.id);
                if (unitItem == null) {
                    break;
                }
                // Stackables take the remaining count surplusNum and are removed at 0 or below.
                // Example: an item with 3 and surplusNum 0 is dropped from Items. An unknown id is
                // skipped.
                unitItem.OwnerCount = inData.surplusNum;
                if (unitItem.OwnerCount <= 0) {
                    Items.Remove(unitItem);
                }
                break;
            case E_OwnerKind.Material:
                var unitMaterial = FindMaterial(inData.id);
                if (unitMaterial == null) {
                    break;
                }
                unitMaterial.Count = inData.surplusNum;
                if (unitMaterial.Count <= 0) {
                    Materials.Remove(unitMaterial);
                }
                break;
            case E_OwnerKind.Ticket:
                var unitTicket = FindTicket(inData.id);
                if (unitTicket == null) {
                    break;
                }
                unitTicket.Count = inData.surplusNum;
                if (unitTicket.Count <= 0) {
                    Tickets.Remove(unitTicket);
                }
                break;
            // Value kinds are set to the remaining amount through their setters, so their renews
            // fire.
            case E_OwnerKind.Coin:
                PlayerCoin = inData.surplusNum;
                break;
            case E_OwnerKind.Crystal:
                PlayerCrystal = inData.surplusNum;
                break;
            case E_OwnerKind.CreativePoint:
                PlayerCreative = inData.surplusNum;
                break;
            case E_OwnerKind.Biscuit:
                PlayerBiscuit = inData.surplusNum;
                break;
            case E_OwnerKind.FriendCoin:
                FriendCoin = inData.surplusNum;
                break;
            case E_OwnerKind.WalkCount:
                UpdateWalkCount(inData.surplusNum);
                break;
            case E_OwnerKind.FeedCount:
                UpdateFeedCount(inData.surplusNum);
                break;
            case E_OwnerKind.AwardCount:
                UpdateAwardCount(inData.surplusNum);
                break;
            case E_OwnerKind.CharacterFragment:
                // A fragment is set to its remainder, removed at 0 or below, and the useable flag
                // recomputed. Kinds without a case, such as Character or ShopItem, are only
                // logged.
                CharacterFragmentData fragment = CharacterFragments.Find(x => x.character_id == inData.id);
                if (fragment == null) {
                    break;
                }
                fragment.character_count = inData.surplusNum;
                if (fragment.character_count<=0) {
                    CharacterFragments.Remove(fragment);
                }
                RenewCharacterFragment();
                break;
            default:
                break;
        }
    }
    public void UpdateCost(CostData inCostData) {
        // A cost is applied as plain player values, so only the kinds handled by UpdatePlayerValue
        // change.
        UpdatePlayerValues(inCostData.GetPlayerValues());
    }
    public RewardData UpdateReward(JSONObject inRewardJson,LogParam inParam = null) {
        // Returns null for null JSON or when it cannot be turned into RewardData. Otherwise it
        // applies the reward and returns the parsed data.
        if (inRewardJson == null) {
            return null;
        }
        RewardData data = JsonHelper.JSONObjectToObject<RewardData>(inRewardJson);
        if (data == null) {
            return null;
        }
        UpdateReward(data, inParam);
        return data;
    }
    public void UpdateReward(RewardData inRewardData, LogParam inParam = null) {
        // Values are applied first, then logged. Each collection is then upserted and its new
        // markers saved once per batch rather than per entry.
        UpdatePlayerValues(inRewardData.GetPlayerValues());
        LogRewardInfos(inRewardData.GetRewardInfos(),inParam);
        if (inRewardData.equips != null) {
            foreach (EquipData equip in inRewardData.equips) {
                UpdateEquip(equip);
            }
            SaveNewEquips();
        }
        if (inRewardData.items != null) {
            foreach (ItemData item in inRewardData.items) {
                UpdateItem(item);
            }
            SaveNewItems();
        }

        if (inRewardData.materials != null) {
            foreach (MaterialData material in inRewardData.materials) {
                UpdateMaterial(material);
            }
            SaveNewMaterials();
        }
        // Tickets renew once more after the batch, on top of the per-ticket renews in
        // UpdateTicket.
        if (inRewardData.ticket != null) {
            foreach (TicketData ticket in inRewardData.ticket) {
                UpdateTicket(ticket);
            }
            SaveNewTickets();
            RenewTicket();
        }
        if (inRewardData.shopitems != null) {
            foreach (ShopItemData shopItem in inRewardData.shopitems) {
                UpdateShopItem(shopItem);
            }
            SaveNewShopItems();
        }
        // New characters also refresh the album's new state after their markers are saved.
        if (inRewardData.characters != null) {
            foreach (CharacterData character in inRewardData.characters) {
                UpdateCharacter(character);
            }
            SaveNewCharacter();
            AlbumHelper.RefreshAlbumNew();
        }
        if(inRewardData.character_fragment != null) {
            foreach(var fragment in inRewardData.character_fragment) {
                UpdateCharacterFragment(fragment);
            }
            RenewCharacterFragment();
        }
        // Mix rewards become table flags in ManagerSave.Flags rather than entries in this class.
        if (inRewardData.mix != null) {
            ManagerSave.Flags.AddMixTableFlags(inRewardData.mix);
        }
        if (inRewardData.characters_exp != null) {
            foreach (CharacterExpData characterExpData in inRewardData.characters_exp) {
                characterExpData.DoUpdateExp();
            }
        }
        // add new decrorations
        if (inRewardData.decorations != null) {
            AddDecorations(inRewardData.decorations);
        }

        // 裝扮
        if (inRewardData.cosplay != null) {
            AddCosplay(inRewardData.cosplay);
        }

        // 這個有不知道為何重新整理的問題
        InspectPanel inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
        if (inspectPanel != null) {
            inspectPanel.Refresh(true);
        }
    }
    /// <summary>
    /// With no JSON or no "shop_record" field, an empty list is passed on, which clears
    /// ShopRecords.
    /// </summary>
    public void UpdateShopRecords(JSONObject inPlayerJson) {
        List<ShopRecord> records = new List<ShopRecord>();
        if (inPlayerJson != null && inPlayerJson.HasField("shop_record")) {
            JSONObject jRecords = inPlayerJson["shop_record"];
            for (int i = 0, cnt = jRecords.Count; i < cnt; i++) {
                var item = jRecords[i].ToString();
                // Each record is deserialized by JsonUtility, so the JSON field names must match
                // ShopRecord's.
                ShopRecord record = JsonUtility.FromJson<ShopRecord>(item);
                records.Add(record);
            }
        }
        UpdateShopRecords(records);
    }

    public void UpdateShopRecords(List<ShopRecord> inRecords) {
        // ShopRecords is always replaced with a new list before the input is checked, so null or
        // empty input leaves it empty.
        ShopRecords = new List<ShopRecord>();
        if (inRecords == null || inRecords.Count == 0) {
            return;
        }
        foreach (ShopRecord record in inRecords) {
            UpdateShopRecord(record);
        }
    }

    public void UpdateShopRecord(ShopRecord inRecord) {
        // One record per id: an earlier record with the same id is removed and the new one
        // appended at the end.
        ShopRecords.RemoveAll(x => x.id == inRecord.id);
        ShopRecords.Add(inRecord);
    }

    
    /// <summary>
    /// Returns the record for the id without checking its refresh time. GetValidShopRecord adds
    /// that check.
    /// </summary>
    [Obsolete("請使用GetValidShopRecord，包含時間檢查。除非你是明確的要查詢ShopRecord。")]
    public ShopRecord GetShopRecord(int inProductId) {
        return ShopRecords.Find(x => x.id == inProductId);
    }
    public ShopRecord GetValidShopRecord(int inProductId) {
        // Only records whose GetRefreshTime is later than now count. An expired or missing record
        // gives null.
        DateTime nowTime = DateTimeHelper.DateTimeNow;
        return ShopRecords.Find(
            x => x.id == inProductId && x.GetRefreshTime()>nowTime);
    }
    public class MyActivityBattleRankingInfo {
        public int ActivityBattleRankID = 0;
        public int ActivityBattleScore = 0;
        /// <summary>
        /// -1 is the rank default, and SetRankingInfo also writes -1 when no rank is passed.
        /// </summary>
        public int ActivityBattleRank = -1;
    }
    public List<MyActivityBattleRankingInfo> MyActivityBattleRankingInfos = new List<MyActivityBattleRankingInfo>();

    public List<ActivityRankData> ActivityRankdataList = new List<ActivityRankData>();

    public class MapEventLotteryInfo {
        public int MapID = 0;
        public int CurrentGotEventLottery = 0;
        /// <summary>
        /// -1 is the default maximum, the same value the lottery getters return when a map has no
        /// entry.
        /// </summary>
        public int MaxEventLottery = -1;
    }

    public List<MapEventLotteryInfo> MapEventLottrtyList = new List<MapEventLotteryInfo>();

    public class NotifyTipInfo {
        public int Count = 0;
        public string FunctionName = string.Empty;
    }

    public List<NotifyTipInfo> NotifyTips = new List<NotifyTipInfo>();
    #endregion

    public void SetMapEventLottery(int mapid, int currentgotlotterys, int maxlotterys) {
        // Recreates the list if it is null, then upserts by map id, overwriting both counts of an
        // existing map.
        if (MapEventLottrtyList == null)
        {
            MapEventLottrtyList = new List<MapEventLotteryInfo>();
        }
        MapEventLotteryInfo tempEventLotteryInfo = MapEventLottrtyList.Find(x => x.MapID == mapid);

        if (tempEventLotteryInfo != null)
        {
            tempEventLotteryInfo.CurrentGotEventLottery = currentgotlotterys;
            tempEventLotteryInfo.MaxEventLottery = maxlotterys;
        }
        else
        {
            MapEventLottrtyList.Add(new MapEventLotteryInfo { MapID = mapid, CurrentGotEventLottery = currentgotlotterys, MaxEventLottery = maxlotterys});
        }        
    }
    
    public int GetCurrentEventLotteryCount(string mapid)
    {
        MapEventLotteryInfo eventLotteryInfo = GetEventLotteryInfo(mapid);
        // Returns -1 when the map has no entry.
        return eventLotteryInfo != null ? eventLotteryInfo.CurrentGotEventLottery : -1;
    }

    public int GetMaxEventLotteryCount(string mapid)
    {
        MapEventLotteryInfo eventLotteryInfo = GetEventLotteryInfo(mapid);
        return eventLotteryInfo != null ? eventLotteryInfo.MaxEventLottery : -1;
    }

    public MapEventLotteryInfo GetEventLotteryInfo(string inMapId) {
        // The string id is compared with MapID.ToString(), so "7" matches map 7 but "07" does not.
        return MapEventLottrtyList == null ? null : MapEventLottrtyList.Find(x => x.MapID.ToString() == inMapId);
    }

    public void SetRankingInfo(int id, int score, int rank = -1)
    {
        // Upsert by ranking id. Omitting rank writes -1 over any stored rank, for example
        // SetRankingInfo(3, 500) after rank 12 leaves rank -1.
        for (int i = 0, size = MyActivityBattleRankingInfos.Count; i < size; i++ ){
            if (MyActivityBattleRankingInfos[i].ActivityBattleRankID == id)
            {
                MyActivityBattleRankingInfos[i].ActivityBattleScore = score;
                MyActivityBattleRankingInfos[i].ActivityBattleRank = rank;
                return;
            }
        }
        var rankinfo = new MyActivityBattleRankingInfo();
        rankinfo.ActivityBattleRankID = id;
        rankinfo.ActivityBattleScore = score;
        rankinfo.ActivityBattleRank = rank;
        MyActivityBattleRankingInfos.Add(rankinfo);
    }
    public void UpdataRankingData(int id, JSONObject inJson) {
        // Upsert by rank_id through Updata. SetRankingData below has the same shape but calls
        // SetData.
        for (int i = 0, size = ActivityRankdataList.Count; i < size; i++) {
            if (ActivityRankdataList[i].rank_id == id) {
                ActivityRankdataList[i].Updata(inJson);
                return;
            }
        }
        var rankdata = new ActivityRankData();
        rankdata.rank_id = id;
        rankdata.Updata(inJson);
        ActivityRankdataList.Add(rankdata);
    }
    public void SetRankingData(int id, JSONObject inJson){
        for (int i = 0, size = ActivityRankdataList.Count; i < size; i++) {
            if (ActivityRankdataList[i].rank_id == id) {
                ActivityRankdataList[i].SetData(inJson);
                return;
            }
        }
        var rankdata = new ActivityRankData();
        rankdata.rank_id = id;
        rankdata.SetData(inJson);
        ActivityRankdataList.Add(rankdata);
    }

    public void SetNotifyTipInfo(string FunctionName, int count)
    {
        // Upsert by FunctionName. string.Equals is ordinal and case-sensitive here.
        for (int i = 0, size = NotifyTips.Count; i < size; i++)
        {
            if (NotifyTips[i].FunctionName.Equals(FunctionName))
            {
                NotifyTips[i].Count = count;
                return;
            }
        }
        var notifytipInfo = new NotifyTipInfo();
        notifytipInfo.FunctionName = FunctionName;
        notifytipInfo.Count = count;
        NotifyTips.Add(notifytipInfo);
    }

    /// <summary>
    /// 指定類別物品持有檢查
    /// </summary>
    /// <param name="inKind">類別</param>
    /// <param name="inId">物品ID</param>
    /// <param name="inValue">物品需求數量</param>
    /// <returns></returns>
    public bool IsOwnerKindEnough(E_OwnerKind inKind, int inId, int inValue) {
        // Characters, equipment, shop items and decorations check presence only and ignore
        // inValue. Exp and MixList always return false. Items, materials, tickets and fragments
        // need a stack of at least inValue.
        switch (inKind) {
            case E_OwnerKind.Character:
                return Characters.Exists(x => x.DataID == inId);
            case E_OwnerKind.Equip:
                return Equips.Exists(x => x.DataID == inId);
            case E_OwnerKind.Item:
                var unitItem = Items.Find(x => x.DataID == inId);
                return unitItem != null && unitItem.OwnerCount >= inValue;
            case E_OwnerKind.Material:
                var unitMaterial = Materials.Find(x => x.DataID == inId);
                return unitMaterial != null && unitMaterial.Count >= inValue;
            case E_OwnerKind.Coin:
                return PlayerCoin >= inValue;
            case E_OwnerKind.Crystal:
                return PlayerCrystal >= inValue;
            case E_OwnerKind.CreativePoint:
                return PlayerCreative >= inValue;
            case E_OwnerKind.ShopItem:
                return ShopItems.Exists(x => x.DataID == inId);
            case E_OwnerKind.Biscuit:
                // Uses PlayerBiscuit, so the check is against BiscuitUI's client count rather than
                // _biscuit.
                return PlayerBiscuit >= inValue;
            case E_OwnerKind.Exp:
                return false;
            case E_OwnerKind.MixList:
                return false;
            case E_OwnerKind.FriendCoin:
                return FriendCoin >= inValue;
            case E_OwnerKind.FriendSlot:
                return FriendSlot >= inValue;
            case E_OwnerKind.EquipSlot:
                return EquipSlot >= inValue;
            case E_OwnerKind.CharacterFragment:
                // Fragments are matched by DataId and compared by FragmentCount.
                var fragment = CharacterFragments.Find(x => x.DataId == inId);
                return fragment != null && fragment.FragmentCount >= inValue;
            case E_OwnerKind.WalkCount:
                return InteractiveData.WalkCount >= inValue;
            case E_OwnerKind.FeedCount:
                return InteractiveData.FeedCount >= inValue;
            case E_OwnerKind.AwardCount:
                return InteractiveData.AwardCount >= inValue;
            case E_OwnerKind.Ticket:
                var unitTicket = Tickets.Find(x => x.DataId == inId);
                return unitTicket != null && unitTicket.Count >= inValue;
            case E_OwnerKind.Decoration:
                return Decorations.Exists(x => x == inId);
            default:
                return false;
        }
    }

    #region today limit
    public TutorialInfo TutorialData = new TutorialInfo();
    public string ServerDefaultMap = string.Empty;
    #endregion

    /// <summary>
    /// Records filled by UpdateShopRecords and UpdateShopRecord. Prefer GetValidShopRecord to read
    /// them.
    /// </summary>
    public List<ShopRecord> ShopRecords = new List<ShopRecord>();

    /// <summary>
    /// Holds the walk, feed and award counters that UpdatePlayerValue, UpdateDestroy and
    /// IsOwnerKindEnough read and write.
    /// </summary>
    public unitInteractiveData InteractiveData = new unitInteractiveData();
}
