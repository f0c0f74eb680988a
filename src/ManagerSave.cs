/*
 * Keeps the player's save state in static objects and copies server JSON responses into it. Set*
 * methods load or replace whole collections, Add* methods merge new or changed entries, and Dec*
 * and Update* methods trim or overwrite them, mostly through the shared playerSave object.
 * ReSetPlayer asks the server for player info and sends the reply through SetPlayerInfo, which
 * also calls the activity-ranking, supply and shop-record setters. DoSummon sends a summon
 * request, applies the reward, then shows the arrival panel before applying what the summon
 * consumed. The static state outlives any one component, so GameSave must be set in Awake before
 * callers use the instance methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviMex.NetworkData;
using UGui;
using Util;
using GameD;

/// <summary>
/// Player and flag data are static, so every ManagerSave instance reads and writes the same
/// objects, and they stay loaded when a component is destroyed.
/// </summary>
public class ManagerSave : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake. It stays null until a ManagerSave has awakened, and the most recently
    /// awakened instance replaces any earlier one.
    /// </summary>
    public static ManagerSave GameSave;
    private static System.Action<JSONObject> aoi;
    private JSONObject playerJson = new JSONObject();
	public ManagerSave()
	{
		
	}
    /// <summary>
    /// Created when the type first loads and handed out by reference through Player. Callers change
    /// this object in place and never get a copy.
    /// </summary>
    private static unitPlayer playerSave = new unitPlayer();
    private static unitFlags flags = new unitFlags();
    public static bool IsReady = false;

    public static unitPlayer Player { get { return playerSave; } }
    public static unitFlags Flags { get { return flags; } }

    /// <summary>
    /// Awake runs before any Start, so other components can reach GameSave from their own Start
    /// methods.
    /// </summary>
    void Awake() {
        GameSave = this;
    }
    void Start() {
        // Runs once for each ManagerSave that starts, always on the same static player object.
        playerSave.Init();
    }

    /// <summary>
    /// Reads and replaces the per-instance JSON with no checks. The static player data is not
    /// touched.
    /// </summary>
    public JSONObject PlayerJosn { get { return playerJson; } set { playerJson = value; } }

    /// <summary>
    /// Sends an empty request. All player fields change only inside the callback, after the server
    /// replies.
    /// </summary>
    public void ReSetPlayer() {
        JSONObject json = new JSONObject();

        ManagerConnect.Info.DoGetPlayerInfo(json, (_value) => {
            string s = "GetPlayerInfo";

            // If the response check fails, the callback stops here, so neither the player data nor
            // the inspect panel changes.
            if (!ManagerInfo.ServerCallbackCheck(s, _value))
                return;
            // SetPlayerInfo only writes static state, so calling it through GameSave has the same
            // effect as calling it on this instance.
            GameSave.SetPlayerInfo(_value);

            // Refresh Inspect
            {
                // FindPanel gives null when the inspect panel is not open. In that case only the
                // data is updated.
                var inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
                if (inspect != null)
                {
                    inspect.Refresh(true);
                }
            }
        });
    }

    /// <summary>
    /// Takes the whole response object. Most fields come from its "playerinfo" child, but
    /// decorations, star_reward, activity_battle_score and shop records are read from the top
    /// level. With no "playerinfo" field, nothing at all changes.
    /// </summary>
    public void SetPlayerInfo(JSONObject _json) {
        if (_json.HasField("playerinfo") == false)
            return;

        JSONObject _json_playerinfo = _json["playerinfo"];
        playerSave.PlayerName = _json_playerinfo.GetStrValue("player_name");
        playerSave.PlayerCoin = _json_playerinfo.GetIntValue(0, "player_coin");
        playerSave.PlayerCrystal = _json_playerinfo.GetIntValue(0, "player_crystal");
        playerSave.PlayerBiscuit = _json_playerinfo.GetIntValue(0, "player_biscuit");
        playerSave.PlayerCreative = _json_playerinfo.GetIntValue(0, "player_creative_points");

        // The biscuit and reward times come from date strings through GetDateTime. The lottery
        // time below is a millisecond string and goes through MsToDateTime instead.
        playerSave.PlayerBiscuitTime = Util.DateTimeHelper.GetDateTime(_json_playerinfo.GetStrValue("player_biscuit_time"));
        playerSave.LastTimerReward = Util.DateTimeHelper.GetDateTime(_json_playerinfo.GetStrValue("last_time_reward"));

        // Marked for a forced refresh at the same moment the new lottery time is stored.
        playerSave.EventLotteryForceUpdate = true;
        playerSave.EventLotteryTime = Util.DateTimeHelper.MsToDateTime(_json_playerinfo.GetStrValue("player_eventlotteryscleartime"));

        playerSave.CountCharacter = _json_playerinfo.GetIntValue(0, "player_charactercount");
        playerSave.EquipSlot = _json_playerinfo.GetIntValue(0, "player_equipcount");
        playerSave.FriendSlot = _json_playerinfo.GetIntValue(0, "player_friendcount");

        playerSave.DailyTableID = _json_playerinfo.GetIntValue(0, "player_getdayilyid");
        playerSave.DailyIndex = _json_playerinfo.GetIntValue(0, "player_getdayilynum");
        playerSave.DailyDate = DateTimeHelper.GetDateTime(_json_playerinfo.GetStrValue("player_getdayilytime"));

        // 互動
        playerSave.InteractiveData.SetData(_json);

        // 新手任務
        playerSave.TutorialData.TutorialFlags = _json.GetIntValue("playerinfo", "player_teaching_main");

        playerSave.Buffs.SetData(_json);

        //好友
        playerSave.PlayerFriendsDelRefTime = _json_playerinfo.GetStrValue("player_friend_time");
        playerSave.PlayerFriendsGiftRefTime = _json_playerinfo.GetStrValue("player_friend_give_time");
        playerSave.PlayerFriendsDeleteCount = _json_playerinfo.GetIntValue(0, "player_friend_del_count");
        playerSave.FriendCoin = _json_playerinfo.GetIntValue(0, "player_friend_coin");

        //好友 踢除隔日刷新次數
        TimeSpan span = DateTimeHelper.DateTimeNow.Subtract(DateTimeHelper.GetDateTime(Player.PlayerFriendsDelRefTime));
        if (span.TotalSeconds > 0)
        {
            // The step is one more than the whole days passed, so the new refresh time always ends
            // up after now. For example, a refresh time 30 hours ago gives TotalDays 1.25, so day
            // = 2, and the time moves forward 48 hours to 18 hours from now.
            int day = (int)span.TotalDays + 1;
            long value;
            // The refresh string is treated here as a millisecond count. If it does not parse as a
            // long, neither the time nor the delete count changes.
            if (long.TryParse(Player.PlayerFriendsDelRefTime, out value))
            {
                // The cast to long comes before the multiplication, so the day offset in
                // milliseconds is computed in 64 bits and cannot overflow int.
                Player.PlayerFriendsDelRefTime = (value + ((long)MathD.kMilliSecondsInADay * day)).ToString();
                playerSave.PlayerFriendsDeleteCount = 0;
            }
        }        

        //玩家裝飾
        //套用中的
        playerSave.ApplyDecorations = new List<int>();
        if (_json_playerinfo.HasField("applydecorations"))
        {
            JSONObject aplist = _json_playerinfo["applydecorations"];
            int count, i;
            count = aplist.Count;
            for (i = 0; i < count; ++i)
            {
                int deco_id = aplist[i].IntNum;
                // Ids of zero or below are skipped, and an id seen twice is added once, so the
                // list holds unique positive ids.
                if (deco_id> 0)
                {
                    if (!playerSave.ApplyDecorations.Contains(deco_id))
                    {
                        playerSave.ApplyDecorations.Add(deco_id);
                    }
                }
            }
        }
        //含未套用
        if (_json.HasField("decorations"))
        {
            JSONObject list = _json["decorations"];
            // This list is only replaced when "decorations" is present. Otherwise the list from an
            // earlier call stays as it was.
            playerSave.Decorations = new List<int>();
            for (int i = 0; i < list.Count; ++i)
            {
                int deco_id = list[i].GetIntValue("id");
                if (deco_id > 0)
                {
                    if (!playerSave.Decorations.Contains(deco_id))
                    {
                        playerSave.Decorations.Add(deco_id);
                    }
                }
            }
        }

        // The sweep count and time change only when their fields are present. Otherwise they keep
        // their old values.
        if (_json_playerinfo.HasField("battle_sweep_count"))
            playerSave.BattleSweepCount = _json_playerinfo["battle_sweep_count"].IntNum;
        if (_json_playerinfo.HasField("battle_sweep_time"))
            playerSave.BattleSweepTime = _json_playerinfo["battle_sweep_time"].str;

        playerSave.TotalLoginDay = _json_playerinfo.GetIntValue(0, "player_getdayilydays");
        playerSave.MissionClearTime = DateTimeHelper.GetDateTime(_json_playerinfo.GetStrValue("player_missioncleartime"));
               
        playerSave.UpdateNewStarReward(_json["star_reward"]);
        // If "activity_battle_score" is missing, this logs an error and returns without changing
        // the ranking data. The calls after it still run.
        SetMyActivityRankingInfo(_json);
        // Gets the playerinfo child, not the whole response, because the supply fields sit inside
        // it.
        SetItemSupplyInfo(_json["playerinfo"]);
        playerSave.UpdateShopRecords(_json);
    }
    public void SetPlayerName(JSONObject _json) {
        // Reads the nested name with no field checks.
        playerSave.PlayerName = _json["playerinfo"]["player_name"].str;
    }
    /// <summary>
    /// The "teams" JSON is converted to a SimpleJson object before deserializing. Any exception
    /// during conversion or deserializing is logged, and the previous PlayerTeams stays in place.
    /// </summary>
    public void SetTeams(JSONObject _json) {
        try
        {
            SimpleJson.JsonObject jobj = Util.JsonHelper.JSONObjectToJsonObject(_json["teams"]);
            TeamsData value = Util.JsonSerializer.s_JsonSerializer.Deserialize<TeamsData>(jobj);
            playerSave.PlayerTeams = value;

            // Runs only after the new teams are assigned. A failed deserialize never reaches it.
            playerSave.ReSetTeamIndex();
        }
        catch (Exception e)
        {
            Debug.LogWarning("SetTeams Json Deserialize failed.\n" + e);
        }
    }
    public void SetPvpTeams(JSONObject _json) {
        try
        {
            SimpleJson.JsonObject jobj = Util.JsonHelper.JSONObjectToJsonObject(_json["pvp_teams"]);
            TeamsData value = Util.JsonSerializer.s_JsonSerializer.Deserialize<TeamsData>(jobj);
            playerSave.PvpTeams = value;

            // A PvP team set with a null or empty battle_teams list becomes a fresh TeamsData, so
            // later code gets a new object instead of an empty deserialized one.
            if (playerSave.PvpTeams.battle_teams == null ||
                playerSave.PvpTeams.battle_teams.Count == 0)
            {
                playerSave.PvpTeams = new TeamsData();
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("SetPvpTeams Json Deserialize failed.\n" + e);
        }
    }

    public void SetCharacterFragments(JSONObject _json) {
        playerSave.SetCharacterFragments(_json["character_fragment"]);
    }

    public void SetTickets(JSONObject inJson)
    {
        playerSave.SetTickets(inJson["ticket"]);
    }

    /// <summary>
    /// Appends every character in the array to the current list. Unlike AddCharacters, it does not
    /// clear the list or check for duplicate ids first.
    /// </summary>
    public void SetCharacters(JSONObject _json) {
        {
            unitCharacter stChar;
            JSONObject chat;
            for (int i = 0; i < _json["characters"].Count; i++) {
                chat = _json["characters"][i];
                stChar = new unitCharacter();
                stChar.SetData(chat);
                playerSave.Characters.Add(stChar);
            }
        }
    }

    /// <summary>
    /// The list is cleared before the field check, so a response without "equips" leaves the player
    /// with no equipment.
    /// </summary>
    public void SetEquips(JSONObject inJsonPlayer)
    {
        // equip
        playerSave.Equips.Clear();

        if (!inJsonPlayer.HasField("equips"))
        {
            return;
        }

        JSONObject jsonEquips = inJsonPlayer["equips"];
        unitEquip equip = new unitEquip();
        for (int i = 0, numEquips = jsonEquips.Count; i < numEquips; i++)
        {
            JSONObject json = jsonEquips[i];
            equip = new unitEquip();
            equip.Equip_SetInfo(json.GetIntValue("equip_id"));
            equip.UUID = json.GetStrValue("equip_uuid");
            equip.CharacterID = json.GetIntValue("equip_characterid");
            equip.Level = json.GetIntValue("equip_level");
            equip.Exp = json.GetIntValue("equip_exp");
            equip.AllExp = json.GetIntValue("equip_allexp");
            // The random quality and the random type ("prop", cast to EEquipRandomType) are copied
            // as raw ints from the server.
            equip.RandomQuality = json.GetIntValue("quality");
            equip.RandomType = (EEquipRandomType)(json.GetIntValue("prop"));
            playerSave.Equips.Add(equip);
        }

        // Slot bookkeeping is refreshed once, after the whole list is rebuilt. An early return
        // skips it.
        playerSave.RenewEquipSlot();
    }

    /// <summary>
    /// Appends items without clearing the list or looking for existing ones. It sets the data id
    /// and count but not a UUID, unlike AddItem.
    /// </summary>
    public void SetItems(JSONObject _json) {
        unitItem item = new unitItem();
        for (int i = 0; i < _json["items"].Count; i++) {
            item = new unitItem();
            item.Item_SetInfo(_json["items"][i]["item_id"].IntNum);
            item.OwnerCount = _json["items"][i]["item_count"].IntNum;
            playerSave.Items.Add(item);
        }
    }
    public void SetMaterials(JSONObject _json) {
        unitMaterial material = new unitMaterial();
        for (int i = 0; i < _json["materials"].Count; i++) {
            material = new unitMaterial();
            material.Material_SetInfo(_json["materials"][i]["material_id"].IntNum);
            material.UUID = _json["materials"][i]["material_uuid"].str;
            material.Count = _json["materials"][i]["material_count"].IntNum;
            playerSave.Materials.Add(material);
        }
    }
    /// <summary>
    /// Clears the shop items first, so a response without "shopitems" leaves the list empty.
    /// </summary>
    public void SetShopItems(JSONObject _json) {
        playerSave.ShopItems.Clear();

        if (!_json.HasField("shopitems"))
        {
            return;
        }

        unitShopItem shopItem;
        for (int i = 0; i < _json["shopitems"].Count; i++) {
            shopItem = new unitShopItem();
            shopItem.SetInfo(_json["shopitems"][i]["shopitem_id"].IntNum);
            shopItem.UUID = _json["shopitems"][i]["shopitem_uuid"].str;
            shopItem.Count = _json["shopitems"][i]["shopitem_count"].IntNum;
            playerSave.ShopItems.Add(shopItem);
        }
    }

    /// <summary>
    /// Writes slot i of UsingItems for each array entry. UsingItems must already have at least as
    /// many slots as the array. A 0 entry becomes an empty string, and any other entry becomes the
    /// item data id as text.
    /// </summary>
    public void SetUseItem(JSONObject _json) {
		for (int i = 0; i < _json["useitems"].Count; i++) {
			int id = _json["useitems"][i].IntNum;
			if (id == 0)
				playerSave.UsingItems [i] = string.Empty;
			else
				playerSave.UsingItems [i] = id.ToString ();
		}
        // The slots now match the server, so the dirty flag is cleared.
        playerSave.IsUsingItemDirty = false;
    }
    
    public void SetSkillTree(JSONObject _json) {
        {
            unitSkilltree skilltree;
            for (int i = 0; i < _json["skilltree"].Count; i++) {
                skilltree = new unitSkilltree();
                skilltree.SetInfo(_json["skilltree"][i]);
                playerSave.Skilltrees.Add(skilltree);
            }
        }
    }
    /// <summary>
    /// Rebuilds the mail list from scratch. The Exists check drops entries that repeat an id within
    /// the same response.
    /// </summary>
    public void SetMail(JSONObject _json) {
        playerSave.Mails.Clear();
        for (int i = 0; i < _json["mails"].Count; i++) {
			// The lambda reads i while Exists runs, inside this same loop step, so each check
			// compares against the current entry's id.
			if (!playerSave.Mails.Exists (x => x.MailID == _json ["mails"] [i] ["id"].LongNum)) {
				baseMail mail = new baseMail ();
				mail.Init (_json ["mails"] [i]);
				playerSave.Mails.Add (mail);
			}
		}
		UpdateMailIndex ();
	}
	/// <summary>
	/// Adds only mails whose ids are not already held. Existing mails are kept and never updated
	/// from the response.
	/// </summary>
	public void AddMail(JSONObject _json) {
		for (int i = 0; i < _json["mails"].Count; i++) {
			if (!playerSave.Mails.Exists (x => x.MailID == _json ["mails"] [i] ["id"].LongNum)) {
				baseMail mail = new baseMail ();
				mail.Init (_json ["mails"] [i]);
				playerSave.Mails.Add (mail);
			}
		}
		UpdateMailIndex ();
    }
    /// <summary>
    /// Nothing is cleared first. Each cosplay entry is passed to AddCosplay, which decides how it
    /// merges.
    /// </summary>
    public void SetCosplay(JSONObject inJson)
    {
        if (!inJson.HasField("cosplay"))
        {
            return;
        }
        JSONObject jObject = inJson["cosplay"];
        int nCosplay = jObject.Count;
        for (int i = 0; i < nCosplay; ++i)
        {
            playerSave.AddCosplay(jObject[i]);
        }
    }
	/// <summary>
	/// An empty mail list resets LastMailID to 0. Otherwise the value can only rise to the highest
	/// id held. For example, LastMailID 50 with mails 10 and 20 stays 50.
	/// </summary>
	public void UpdateMailIndex() {
		if (playerSave.Mails.Count <= 0) {
			playerSave.LastMailID = 0;
			return;
		}

		foreach (baseMail mail in playerSave.Mails) {
			if (mail.MailID > playerSave.LastMailID)
				playerSave.LastMailID = mail.MailID;
		}
	}
    /// <summary>
    /// A character whose id is already held is logged as an error and not added. The new-character
    /// save, album refresh and inspect refresh still run for every entry, duplicates included.
    /// </summary>
    public void AddCharacters(JSONObject _json) {
        {
            unitCharacter stChar;
            JSONObject chat;
            for (int i = 0; i < _json["characters"].Count; i++) {
                chat = _json["characters"][i];
                stChar = new unitCharacter();
                stChar.SetData(chat);
                if (!playerSave.CheckCharacter(stChar.DataID))
                {
                    playerSave.Characters.Add(stChar);
                    playerSave.SetNewCharacter(stChar.DataID);
                }
                else
                {
                    ManagerInfo.BuhoLog("AddCharacters", "Character " + stChar.DataID + " 重覆", ManagerInfo.LogType.Error);
                }

                playerSave.SaveNewCharacter();
                ZalviMex.AlbumHelper.RefreshAlbumNew();

                // refresh UGui.InspectPanel
                {
                    var inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
                    if (inspect != null)
                    {
                        inspect.RefreshNewCharacter();
                    }
                }
            }
        }
    }

    
    /// <summary>
    /// The out values describe only the last entry processed. With an empty array they stay at
    /// level 1 and exp 0.
    /// </summary>
    public void AddCharactersExp(JSONObject _json, out int oldlevel, out int newlevel, out int oldexp, out int newexp) {
        oldlevel = 1;
        newlevel = 1;
        oldexp = 0;
        newexp = 0;
        {
            unitCharacter stChar;
            for (int i = 0; i < _json["characters_exp"].Count; i++) {
                stChar = playerSave.FindCharacter(_json["characters_exp"][i]["character_id"].IntNum);
                oldlevel = stChar.Level;
                // Level and exp take the server's absolute values, and the old values are captured
                // just before each overwrite.
                stChar.Level = _json["characters_exp"][i]["character_level"].IntNum;
                newlevel = stChar.Level;
                oldexp = stChar.Exp;
                stChar.Exp = _json["characters_exp"][i]["character_exp"].IntNum;
                newexp = stChar.Exp;
                stChar.TotalExp = _json["characters_exp"][i]["character_allexp"].IntNum;
                stChar.EquipUUID = _json["characters_exp"][i]["character_equip"].str;
            }
        }
    }

    /// <summary>
    /// Builds the equip from the payload. Unlike SetEquips, AllExp is not set here.
    /// </summary>
    public unitEquip AddEquip(JSONObject inJsonEquip) {
        unitEquip equip = new unitEquip();
        equip.Equip_SetInfo(inJsonEquip.GetIntValue("equip_id"));
        equip.UUID = inJsonEquip.GetStrValue("equip_uuid");
        equip.CharacterID = inJsonEquip.GetIntValue("equip_characterid");
        equip.Level = inJsonEquip.GetIntValue("equip_level");
        equip.Exp = inJsonEquip.GetIntValue("equip_exp");
        equip.RandomQuality = inJsonEquip.GetIntValue("quality");
        equip.RandomType = (EEquipRandomType)(inJsonEquip.GetIntValue("prop"));

        // The character link is written before the duplicate check, so the character's EquipUUID
        // is updated even when the equip is then rejected.
        if (equip.CharacterID != 0)
        {
            unitCharacter characters = playerSave.FindCharacter(equip.CharacterID);
            // A character with DataID 0 is treated as not found, and its EquipUUID is left alone.
            if (characters.DataID != 0)
            {
                characters.EquipUUID = equip.UUID;
            }
        }
        
        // Only an unknown UUID is added. A UUID already held is logged and returns null, so
        // callers must handle a null result.
        if (!playerSave.CheckEquip(equip.UUID))
        {
            playerSave.Equips.Add(equip);
            playerSave.RenewEquipSlot();
            return equip;
        }
        else
        {
            ManagerInfo.BuhoLog("AddEquip", string.Empty, ManagerInfo.LogType.Error);
            return null;
        }
    }
    /// <summary>
    /// Appends a single item without looking for an existing entry with the same id.
    /// </summary>
    public void AddItem(JSONObject _json) {
        unitItem item = new unitItem();
        item.Item_SetInfo(_json["item_id"].IntNum);
        item.UUID = _json["item_uuid"].str;
        item.OwnerCount = _json["item_count"].IntNum;
        playerSave.Items.Add(item);
    }
    /// <summary>
    /// Updates or inserts by item data id. The count is set to the server's total, not added to the
    /// held count: for example, 3 held plus an entry with item_count 5 leaves 5.
    /// </summary>
    public void AddItems(JSONObject _json) {
        {
            unitItem item;
            for (int i = 0; i < _json["items"].Count; i++) {
                item = playerSave.FindItem(_json["items"][i]["item_id"].IntNum);
                if (item == null){
                    item = new unitItem();
                    item.Item_SetInfo(_json["items"][i]["item_id"].IntNum);
                    item.OwnerCount = _json["items"][i]["item_count"].IntNum;
                    playerSave.Items.Add(item);
                }
                else{
                    item.OwnerCount = _json["items"][i]["item_count"].IntNum;
                }
                Player.SetNewItem(item.DataID);
            }
        }

        // New-item marks are saved once, after the loop.
        Player.SaveNewItems();
    }

    public void SupplyReloadItem(JSONObject inJson)
    {
    }	
    /// <summary>
    /// Works like AddItems but for materials. Lookup is by data id, and the count is replaced with
    /// the server's total.
    /// </summary>
    public void AddMaterials(JSONObject _json) {
        {
            unitMaterial material;
            int materialID;
            int materialNumber;
            for (int i = 0; i < _json["materials"].Count; i++) {
                materialID = _json["materials"][i].GetIntValue("material_id");
                materialNumber = _json["materials"][i].GetIntValue("material_count"); 
                material = playerSave.FindMaterial(materialID);
                if (material == null)
                {
                    material = new unitMaterial();
                    material.Material_SetInfo(materialID);
                    material.Count = materialNumber;
                    playerSave.Materials.Add(material);
                }
                else
                {
                    material.Count = materialNumber;
                }
                Player.SetNewMaterial(material.DataID);
            }
        }

        Player.SaveNewMaterials();
    }
    /// <summary>
    /// Shop items are matched by UUID, not data id, so two entries with the same shopitem_id and
    /// different UUIDs are kept apart.
    /// </summary>
    public void AddShopItems(JSONObject _json) { 
        if (!_json.HasField("shopitems"))
        {
            return;
        }

        {
            unitShopItem shopItem;
            for (int i = 0; i < _json["shopitems"].Count; i++)
            {
                // An unknown UUID creates a new entry. A known one only gets its count replaced.
                shopItem = playerSave.FindShopItem(_json["shopitems"][i]["shopitem_uuid"].str);
                if (shopItem == null)
                {
                    shopItem = new unitShopItem();
                    shopItem.SetInfo(_json["shopitems"][i]["shopitem_id"].IntNum);
                    shopItem.UUID = _json["shopitems"][i]["shopitem_uuid"].str;
                    shopItem.Count = _json["shopitems"][i]["shopitem_count"].IntNum;
                    playerSave.ShopItems.Add(shopItem);
                }
                else
                {
                    shopItem.Count = _json["shopitems"][i]["shopitem_count"].IntNum;
                }
                Player.SetNewShopItem(shopItem.UUID);
            }
        }

        Player.SaveNewShopItems();
    }
    /// <summary>
    /// Logs and returns when the UUID is unknown. Otherwise it removes the equip and refreshes slot
    /// bookkeeping.
    /// </summary>
    public void DecEquip(string _uuid) {
        unitEquip equip = playerSave.FindEquip(_uuid);
        if (equip == null)
        {
            Debug.LogError("Remove equip failed by given id: " + _uuid);
            return;
        }
        playerSave.Equips.Remove(equip);
        playerSave.RenewEquipSlot();
    }
    /// <summary>
    /// Text that is not an integer, including the empty string SetUseItem writes for a 0 slot, is
    /// logged instead of parsed.
    /// </summary>
    public void DecItemByDataID(string _dataid) {
        int id;
        if (int.TryParse(_dataid, out id))
        {
            DecItemByDataID(id);
        }
        else
        {
            Debug.LogError("Remove item failed by given id: " + _dataid);
        }
    }

    /// <summary>
    /// Before removing the item, any favorite recorded under the item's UUID is removed too.
    /// </summary>
    public void DecItemByDataID(int inID)
    {
        unitItem item = playerSave.FindItem(inID);
        if (item == null)
        {
            Debug.LogError("Remove item failed by given id: " + inID);
            return;
        }
        if (playerSave.FavoriteItems.Contains(item.UUID))
        {
            playerSave.RemoveFavoriteItem(item.UUID);
        }
        playerSave.Items.Remove(item);
    }

    /// <summary>
    /// Each "take" entry gives the remaining count as surplusNum. 0 removes the item and any
    /// favorite recorded under its data id as text. Any other value becomes the new OwnerCount, so
    /// surplusNum 3 leaves 3. Unknown ids are ignored.
    /// </summary>
    public void FinishDecItems(JSONObject _json) {
        {
            unitItem item;
            for (int i = 0; i < _json["take"].Count; i++) {
                int surplusNum = _json["take"][i]["surplusNum"].IntNum;
                item = playerSave.FindItem(_json["take"][i]["id"].IntNum);
                if (item != null) {
                    if (surplusNum == 0) {
                        if (playerSave.FavoriteItems.Contains(item.DataID.ToString()))
                        {
                            playerSave.RemoveFavoriteItem(item.DataID.ToString());
                        }

                        playerSave.Items.Remove(item);
                    } else {
                        item.OwnerCount = _json["take"][i]["surplusNum"].IntNum;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same rule as FinishDecItems, applied to materials matched by data id ("id").
    /// </summary>
    public void DecMaterials(JSONObject _json) {
        {
            unitMaterial material;
            for (int i = 0; i < _json["materials"].Count; i++) {
                int surplusNum = _json["materials"][i]["surplusNum"].IntNum;
                material = playerSave.FindMaterial(_json["materials"][i]["id"].IntNum);
                if (material != null) {
                    if (surplusNum == 0)
                    {
                        playerSave.Materials.Remove(material);
                    }
                    else
                    {
                        material.Count = _json["materials"][i]["surplusNum"].IntNum;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shop items are matched by "uuid" here. A surplusNum of 0 removes the entry, and any other
    /// value becomes its count.
    /// </summary>
    public void DecShopItems(JSONObject _json)
    {
        if (!_json.HasField("shopitems"))
        {
            return;
        }

        for (int i = 0; i < _json["shopitems"].Count; i++)
        {
            int surplusNum = _json["shopitems"][i]["surplusNum"].IntNum;
            unitShopItem shopItem = playerSave.FindShopItem(_json["shopitems"][i]["uuid"].str);
            if (shopItem != null)
            {
                if (surplusNum == 0)
                {
                    playerSave.ShopItems.Remove(shopItem);
                }
                else
                {
                    shopItem.Count = _json["shopitems"][i]["surplusNum"].IntNum;
                }
            }
        }
    }

    /// <summary>
    /// Unlike DecMaterials, this matches materials by UUID through the string overload of
    /// FindMaterial.
    /// </summary>
    public void FinishDecMaterials(JSONObject _json) {
        {
            unitMaterial material;
            for (int i = 0; i < _json["take"].Count; i++)
            {
                int surplusNum = _json["take"][i]["surplusNum"].IntNum;
                material = playerSave.FindMaterial(_json["take"][i]["uuid"].str);
                if (material != null)
                {
                    if (surplusNum == 0)
                    {
                        playerSave.Materials.Remove(material);
                    }
                    else
                    {
                        material.Count = _json["take"][i]["surplusNum"].IntNum;
                    }
                }
            }
        }
    }

    public void DecMaterial(string _uuid) {
        unitMaterial material = playerSave.FindMaterial(_uuid);
        playerSave.Materials.Remove(material);
    }

    public void DecMaterialByDataID(string _dataid) {
        unitMaterial material;
        // int.Parse throws on text that is not an integer, unlike the TryParse path in
        // DecItemByDataID.
        int id = int.Parse(_dataid);
        material = playerSave.FindMaterial(id);
        playerSave.Materials.Remove(material);
    }

    public void DecShopItem(string _uuid)
    {
        unitShopItem shopItem = playerSave.FindShopItem(_uuid);
        playerSave.ShopItems.Remove(shopItem);
    }
    
    /// <summary>
    /// Removes the mail only when the found mail has a non-empty UUID.
    /// </summary>
    public void DecMail(string _uuid) {
        baseMail mail = playerSave.FindMail(_uuid);
        if (!string.IsNullOrEmpty(mail.UUID))
            playerSave.Mails.Remove(mail);
    }

	/// <summary>
	/// Skips removal when the lookup gives null or a mail whose id is -1.
	/// </summary>
	public void DecMail(long _id) {
		baseMail mail = playerSave.FindMail(_id);
		if (mail != null && mail.MailID != -1)
			playerSave.Mails.Remove(mail);
	}

    /// <summary>
    /// Refreshes only the currency, stamina and slot counts. Friend coin changes only when it is
    /// present, and every other listed field is overwritten directly from "playerinfo".
    /// </summary>
    public void UpdatePlayerInfo(JSONObject _json) {
        playerSave.PlayerCoin = _json["playerinfo"]["player_coin"].IntNum;
        playerSave.PlayerCrystal = _json["playerinfo"]["player_crystal"].IntNum;
        playerSave.PlayerCreative = _json.GetIntValue("playerinfo", "player_creative_points");
        if (_json["playerinfo"].HasField("player_friend_coin"))
        {
            playerSave.FriendCoin = _json["playerinfo"]["player_friend_coin"].IntNum;
        }
        playerSave.PlayerBiscuit = _json["playerinfo"]["player_biscuit"].IntNum;
        playerSave.PlayerBiscuitTime = Util.DateTimeHelper.GetDateTime(_json.GetStrValue("playerinfo", "player_biscuit_time"));
        playerSave.CountCharacter = _json["playerinfo"]["player_charactercount"].IntNum;
        playerSave.EquipSlot = _json["playerinfo"]["player_equipcount"].IntNum;
        playerSave.FriendSlot = _json["playerinfo"]["player_friendcount"].IntNum;
    }

    /// <summary>
    /// A null response or one without "characters" is logged as a warning and changes nothing.
    /// </summary>
    public void UpdateCharacter(JSONObject _json) {
        if (_json == null || !_json.HasField("characters"))
        {
            Debug.LogWarning("UpdateCharacter failed by given null data.");
            return;
        }

        {
            unitCharacter stChar;
            JSONObject chat;
            for (int i = 0; i < _json["characters"].Count; i++) {
                chat = _json["characters"][i];
                stChar = new unitCharacter();
                // Each character found by id gets its level, exp, total exp and equipped UUID
                // replaced with the server's values.
                stChar = playerSave.FindCharacter(chat["character_id"].IntNum);
                stChar.Level = chat["character_level"].IntNum;
                stChar.Exp = chat["character_exp"].IntNum;
                stChar.TotalExp = chat["character_allexp"].IntNum;
                stChar.EquipUUID = chat["character_equip"].str;
            }
        }
    }
    
    /// <summary>
    /// An unknown equip UUID is ignored silently. A known equip gets its level, exp, force stats
    /// and owner copied from the payload.
    /// </summary>
    public void UpdateEquip(JSONObject inJson) {
        unitEquip equip = playerSave.FindEquip(inJson.GetStrValue("equip_uuid"));
        if (equip == null)
        {
            return;
        }
        equip.Level = inJson.GetIntValue("equip_level");
        equip.Exp = inJson.GetIntValue("equip_exp");
        equip.AllExp = inJson.GetIntValue("equip_allexp");
        equip.HPForce = inJson.GetIntValue("equip_hp_force");
        equip.AtkForce = inJson.GetIntValue("equip_atk_force");
        equip.DefForce = inJson.GetIntValue("equip_def_force");
        equip.CharacterID = inJson.GetIntValue("equip_characterid");
    }

    /// <summary>
    /// A nonzero count replaces OwnerCount. 0 removes the item along with any favorite recorded
    /// under its UUID. An unknown id is logged.
    /// </summary>
    public void UpdateItem(int _dataID, int _count) {
        unitItem item = playerSave.FindItem(_dataID);
        if (item != null) {
            if (_count != 0)
                item.OwnerCount = _count;
            else {
                if (playerSave.FavoriteItems.Contains(item.UUID))
                {
                    playerSave.RemoveFavoriteItem(item.UUID);
                }
                playerSave.Items.Remove(item);
            }
        }
        else
        {
            Debug.LogError("UpdateItem failed by given id: " + _dataID);
        }
    }
    /// <summary>
    /// The "usingitem" array lines up by index with Player.UsingItems. A negative entry leaves its
    /// slot alone, 0 removes the item in that slot, and a positive value sets its count. For
    /// example, [5, 0, -1] with slots "101", "102", "" sets item 101 to 5, removes 102 and skips
    /// the third slot.
    /// </summary>
    public void UpdateItemJson(JSONObject inJson) {
        if (inJson == null || !inJson.HasField("usingitem"))
        {
            return;
        }

        int count = inJson["usingitem"].Count;
        for (int i = 0; i < count; i++) {
            JSONObject data = inJson["usingitem"][i];

			if (data.IntNum < 0)
				continue;
			
            if (data.IntNum == 0) {
                DecItemByDataID(Player.UsingItems[i]);
            } else {
                int id;
                if (int.TryParse(Player.UsingItems[i], out id))
                {
                    UpdateItem(id, data.IntNum);
                }
                else
                {
                    Debug.LogError("UpdateItem failed by given id: " + Player.UsingItems[i]);
                }
            }
        }
        // The dirty flag is cleared only after every slot has been applied.
        Player.IsUsingItemDirty = false;
    }

    /// <summary>
    /// Sets the count of the material with this UUID to the given value.
    /// </summary>
    public void UpdateMaterial(string _uuid, int _count) {
        unitMaterial material = playerSave.FindMaterial(_uuid);
        material.Count = _count;
    }

    /// <summary>
    /// Lookup is by data id. A count of 0 removes the material, and any other count replaces it.
    /// </summary>
    public void UpdateMaterial(int _dataID, int _count) {
        unitMaterial material = playerSave.FindMaterial(_dataID);
        if (_count != 0)
            material.Count = _count;
        else
            playerSave.Materials.Remove(material);
    }

    /// <summary>
    /// Lookup is by data id. An unknown id returns, a positive count replaces the held one, and 0
    /// removes the entry.
    /// </summary>
    public void UpdateShopItem(int inDataId, int inCount)
    {
        //shopitem 伺服器不會負 只會吃到 0 所以在此不用考慮<0的情況
        unitShopItem shopItem = playerSave.FindShopItem(inDataId);
        if (shopItem == null)
            return;

        if (inCount > 0)
            shopItem.Count = inCount;
        else
            playerSave.ShopItems.Remove(shopItem);
    }

    /// <summary>
    /// Only skill trees whose skilltree_id is not already in the list are created. Trees already
    /// held are not updated from the payload.
    /// </summary>
    public void UpdateSkillTree(JSONObject _json) {
        int idx = -1;
        for (int i = 0; i < _json["skilltrees"].Count; i++) {
            idx = playerSave.Skilltrees.FindIndex(x => x.DataID == _json["skilltrees"][i]["skilltree_id"].IntNum);
            if (idx < 0) {
                unitSkilltree skillT = new unitSkilltree();
                skillT.SetInfo(_json["skilltrees"][i]);
                playerSave.Skilltrees.Add(skillT);
                return;
            }
        }
    }
    /// <summary>
    /// The "character" and "equip" arrays are both optional and handled independently, restoring
    /// each side of the equip link. Ids or UUIDs that are not found are skipped.
    /// </summary>
    public void EquipBack(JSONObject _json) {
        if (_json.HasField("character"))
        {
            JSONObject character = _json["character"];
            for (int i = 0; i < character.Count; ++i)
            {
                int id = character[i].GetIntValue("character_id");
                unitCharacter characters = playerSave.FindCharacter(id);
                if (characters != null)
                {
                    characters.EquipUUID = character[i].GetStrValue("character_equip");
                }
            }
        }
        
        if (_json.HasField("equip"))
        {
            JSONObject equips = _json["equip"];
            for (int i = 0; i < equips.Count; ++i)
            {
                string equipUuid = equips[i].GetStrValue("equip_uuid");
                unitEquip equip = playerSave.FindEquip(equipUuid);
                if (equip != null)
                {
                    equip.CharacterID = equips[i].GetIntValue("equip_characterid");
                }
            }
        }
    }

    /// <summary>
    /// The equip is looked up through the character's EquipUUID before that field is cleared.
    /// Clearing it first would lose the link. Both sides are then reset: an empty UUID on the
    /// character and 0 on the equip.
    /// </summary>
    public void UnEquip(JSONObject _json) {
        unitCharacter character = playerSave.FindCharacter(_json ["character"] ["character_id"].IntNum);
        unitEquip equip = playerSave.FindEquip(character.EquipUUID);
		character.EquipUUID = string.Empty;
		equip.CharacterID = 0;
    }
    
    public void ReinforceBack(JSONObject _json) {
    }

    public void UpdateSupporter()
    { 

    }

    public void SetMyActivityRankingInfo(JSONObject _json)
    {
        if (!_json.HasField("activity_battle_score"))
        {
            Debug.LogError("playerinfo json miss activity_battle_score tag!");
            return;
        }

        for (int i = 0; i < _json["activity_battle_score"].Count; ++i)
        {
            // Activity ids arrive as strings and go through int.Parse, which throws on text that
            // is not an integer. Each score is stored with -1 as the third argument.
            int activityID = int.Parse(_json["activity_battle_score"][i]["id"].str);
            playerSave.SetRankingInfo(activityID, _json["activity_battle_score"][i]["score"].IntNum, -1);
        }
    }

    /// <summary>
    /// Gets the "playerinfo" object. Each supply field changes only when it is present, and the
    /// supply time is a millisecond string.
    /// </summary>
    public void SetItemSupplyInfo(JSONObject _json)
    {
        if (_json.HasField("player_supply_time"))
        {
            playerSave.SupplyItemTime = Util.DateTimeHelper.MsToDateTime(_json["player_supply_time"].str);
        }

        if (_json.HasField("player_supply_count"))
        {
            playerSave.SupplyReloadCount = _json["player_supply_count"].IntNum;
        }
    }

    /// <summary>
    /// Besides the player's crystal and biscuit counts, this sets the main manager's BiscuitTime
    /// and the shared server time.
    /// </summary>
    public void SetBatteryInfo(JSONObject _json)
    {
        Player.PlayerCrystal = _json["crystal"].IntNum;
        Player.PlayerBiscuit = _json["biscuit"].IntNum;
        ManagerMain.GameMain.BiscuitTime = Util.DateTimeHelper.GetDateTime(_json.GetStrValue("biscuit_time"));
        Util.DateTimeHelper.ServerTime = Util.DateTimeHelper.GetDateTime(_json.GetStrValue("server_time"));
    }

    public void SetServerDefaultMap(JSONObject _json)
    {
        if (_json.HasField("map"))
        {
            playerSave.ServerDefaultMap = _json["map"].str;
        }
    }

    /// <summary>
    /// On failure the callback returns before anything is applied, and inOnFinished is not called.
    /// </summary>
    public static void DoSummon(int inCharacterId, System.Action inOnFinished = null)
    {
        ManagerConnect.Character.RequestSummonCharacter(
            inCharacterId,
            (bool inSuccess, ResponseSummonCharacter inResponse) =>
            {
                if (!inSuccess)
                {
                    return;
                }

                // The same log parameters go to both the reward update and the later destroy
                // update.
                LogParam logParam = new LogParam() { Event = string.Empty, Action = "Fragment Summon Character", Label = string.Empty, Value = 0 };
                Player.UpdateReward(inResponse.reward, logParam);
                // The character is looked up after the reward is applied, so a character granted
                // by this summon can already be found here.
                unitCharacter character = Player.FindCharacter(inCharacterId);

                // 寵物來了 - 抽到已有角色display
                if (character != null)
                {
                    // 將合成碎片的結果通知前端使用者，請前端使用者使用view顯示碎片合成結果的動畫。
                    ZalviMex.PetIsComing comingPanel = UGui.CanvasControl.Instance.ShowPanel<ZalviMex.PetIsComing>("UGuiPrefabs/PetIsComing");
                    if (comingPanel != null)
                    {
                        comingPanel.Refresh(
                            character,
                            () =>
                            {
                                Player.UpdateDestroys(inResponse.destroy, logParam);

                                if (inOnFinished != null) { inOnFinished.Invoke(); }
                            });
                    }
                }
                else
                {
                    // With no matching character, the destroys are applied and the finish callback
                    // runs right away, without the panel.
                    Player.UpdateDestroys(inResponse.destroy, logParam);

                    if (inOnFinished != null) { inOnFinished.Invoke(); }
                }
            }
        );
    }
}
