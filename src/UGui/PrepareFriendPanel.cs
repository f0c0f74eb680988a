/*
 * Lets the player pick a reinforcement friend before a battle. Refresh either asks the server for
 * candidates or redraws from the list already cached in ManagerSave.Player. On the server path,
 * each returned player becomes one Hashtable; the batch is stored through SetReinforcementFriends
 * or AddReinforcementFriends, and then RefreshFriendList draws it, the same step the local path
 * uses. OnConfirmClick writes the focused FriendIcon into the battle cache and fires the callback
 * given to Refresh. OnBackClick drops that callback before closing, so AfterClose does not run it.
 * TempTeam holds a Clone of the saved teams, taken in AfterOpen.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using ZalviMex.PlayerModule;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PrepareFriendPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PrepareFriendPanel";

        public BattleTeamPage TeamPage;
        public FriendIconListUI FriendListUI;
        public Text TextFriend;
        /// <summary>
        /// Set by Refresh and run at most once, by OnConfirmClick or AfterClose, each of which
        /// clears it after calling; OnBackClick clears it without running it.
        /// </summary>
        private Action CloseCallback;

        /// <summary>
        /// RequestReinforcementCount is the list size wanted and the number of entries
        /// RefreshFriendList draws. RequestFriendCount caps how many FriendType 1 entries are asked
        /// for. RequestExtraCount is added on top of total_count.
        /// </summary>
        public int RequestReinforcementCount = 10;
        public int RequestFriendCount = 6;
        public int RequestExtraCount = 5;

        public TeamsData TempTeam { get; protected set; }

        public override void OnBackButtonClicked()
        {
            OnBackClick();
        }

        /// <summary>
        /// With inReinforcementRefres true the list is fetched from the server; false only redraws
        /// from the cached list. The callback is stored first, so it is kept even when the fetch
        /// stops early because friend help is locked.
        /// </summary>
        public void Refresh(bool inReinforcementRefres = true, Action inCloseCallback = null)
        {
            CloseCallback = inCloseCallback;
            if (inReinforcementRefres)
            {
                SendFriendListRequestToServer();
            }
            else
            {
                RefreshFriendList();
            }
        }

        public override void AfterOpen()
        {
            // A fresh Clone of the saved teams is taken each time the panel opens; ResetTeapTeam
            // takes the same Clone again and redraws TeamPage from it.
            TempTeam = ManagerSave.Player.PlayerTeams.Clone();
        }

        public void ResetTeapTeam()
        {
            //重設編隊並重新刷新介面
            TempTeam = ManagerSave.Player.PlayerTeams.Clone();
            TeamPage.Refresh(TempTeam, eEditorTeamMode.Normal);
        }

        public override void AfterClose()
        {
            // Runs the stored callback once and then forgets it, so a later close without a new
            // Refresh fires nothing.
            if (CloseCallback != null)
            {
                CloseCallback();
            }
            CloseCallback = null;
        }

        public void OnConfirmClick()
        {
            // The focused icon in FriendListUI is the chosen friend, and it goes into
            // NewBattleCache for the battle setup.
            FriendIcon icon = FriendListUI.FocusIcon;
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.SetData(icon);

            // The callback is nulled after the call, so a later AfterClose on this panel does not
            // run it a second time.
            if (CloseCallback != null)
            {
                //不關閉直接回呼
                CloseCallback();
                CloseCallback = null;
            }
        }

        public void OnBackClick()
        {
            UGui.UIAudioHelper.Play(eAudioType.Cancel);
            // Cleared before ClosePanel, so backing out never triggers the confirm callback
            // through AfterClose.
            CloseCallback = null;
            ClosePanel();
        }

        private void SendFriendListRequestToServer()
        {
            // The list is hidden first. TextFriend gets the no-friend text when friend help is
            // unlocked and the lock text when it is not. When locked the method stops here, with
            // no request and no redraw.
            FriendListUI.HideList();
            bool isUnlock = BattlePrepareHelper.IsFriendHelpUnlock();
            UIHelper.SetText(TextFriend, isUnlock ? LocalizeManager.Instance.GetMessage("PrepareFriendPanel_NoFriend") : LocalizeManager.Instance.GetMessage("PrepareFriendPanel_Lock"));
            if (!isUnlock)
            {
                return;
            }

            var json = new JSONObject();
            //有大魔神就只撈朋友
            if (ManagerSave.Player.ReinforcementFriendAmount == 0)
            {
                // Empty cache: the full set is asked for; with the defaults total_count is 10 + 5
                // = 15.
                json.AddField("god", true);
                json.AddField("friend", RequestFriendCount);
                json.AddField("total_count", RequestReinforcementCount + RequestExtraCount); //需要額外要求，防止本地達成條件後，Server 給假的假資料
            }
            else
            {
                json.AddField("god", false);
                // friendsCount starts at RequestFriendCount and drops by one for each cached
                // FriendType 1 entry, stopping at zero. With 6 and two such entries, 4 more
                // friends are asked for.
                var friendsCount = RequestFriendCount;
                var havedList = ManagerSave.Player.PickReinforcementFriends(ManagerSave.Player.ReinforcementFriendAmount);
                foreach (System.Collections.Hashtable item in havedList)
                {
                    if (item.ContainsKey("FriendType") && (int)item["FriendType"] == 1)
                    {
                        friendsCount -= 1;
                        if (friendsCount <= 0)
                        {
                            break;
                        }
                    }
                }
                json.AddField("friend", friendsCount);
                // Only the shortfall plus the extra margin is asked for. With 4 cached entries
                // this is 10 - 4 + 5 = 11; with 10 or more cached it is 0.
                json.AddField("total_count", ManagerSave.Player.ReinforcementFriendAmount >= RequestReinforcementCount ? 0 : RequestReinforcementCount - ManagerSave.Player.ReinforcementFriendAmount + RequestExtraCount);

                // The request is skipped when the cache already holds at least RequestFriendCount
                // entries and the friend quota is used up; the cached list is then drawn as it is.
                if (ManagerSave.Player.ReinforcementFriendAmount >= RequestFriendCount && friendsCount == 0)
                {
                    //符合條件則不 Request
                    RefreshFriendList();
                    return;
                }
            }

            // The reply is handled when the server answers. A failed ServerCallbackCheck ends the
            // handler with no change to the cache or the list.
            ManagerConnect.Friendly.DoGetBattles(json, _callback =>
            {
                var error = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(error, _callback))
                    return;

                unitCharacter tempCharacter;
                unitEquip tempEquip;
                JSONObject tempJsonObj;
                var tempTable = new List<System.Collections.Hashtable>();
                for (var i = 0; i < _callback["battleinfo"].Count; i++)
                {
                    tempJsonObj = _callback["battleinfo"][i];
                    // Entries without player_id, and the player's own entry, are skipped, so
                    // neither reaches the cache.
                    if (!tempJsonObj.HasField("player_id"))
                    {
                        continue;
                    }
                    if (tempJsonObj["player_id"].str.Equals(ManagerMain.GameMain.PlayerID))
                        continue;
                    var tempCosplayId = tempJsonObj.GetIntValue("character", "cosplay");

                    tempCharacter = new unitCharacter();
                    tempCharacter.Character_SetInfo(tempJsonObj.GetIntValue("character", "character_id"));
                    tempCharacter.Level = tempJsonObj.GetIntValue("character", "character_level");
                    tempCharacter.MoodValue = tempJsonObj.GetIntValue("character", "character_mood");
                    tempCharacter.CosplayId = tempCosplayId;

                    tempEquip = new unitEquip();
                    tempEquip.Equip_SetInfo(tempJsonObj.GetIntValue("equip", "equip_id"));
                    tempEquip.Level = tempJsonObj.GetIntValue("equip", "equip_level");

                    // FriendType, added below, is the key the request step counts when deciding
                    // how many friends to ask for; cosplay is always present from this
                    // initializer.
                    var tempCharacterInfo = new System.Collections.Hashtable
                    {
                        {"PlayerID", tempJsonObj.GetStrValue("player_id")},
                        {"LoginTime", tempJsonObj.GetStrValue("playerinfo", "player_logintime")},
                        {"Character", tempCharacter},
                        {"Equip", tempEquip},
                        {"EquipLv", tempEquip.Level},
                        {"cosplay", tempCosplayId}
                    };
                    // character_rank_skill is copied into an int array only when the server sends
                    // it, so readers of the table must handle the key being absent.
                    if (tempJsonObj["character"].HasField("character_rank_skill"))
                    {
                        var m_Json = tempJsonObj["character"]["character_rank_skill"];
                        var m_Count = m_Json.Count;
                        var m_RCharacter = new int[m_Count];
                        for (var ii = 0; ii < m_Count; ii++)
                            m_RCharacter[ii] = m_Json[ii].IntNum;

                        tempCharacterInfo.Add("character_rank_skill", m_RCharacter);
                    }
                    // FriendType 0 entries take the character's own name as PlayerName; any other
                    // type takes player_name from playerinfo.
                    var friendType = tempJsonObj.GetIntValue("type");
                    tempCharacterInfo.Add("FriendType", friendType);
                    if (friendType == 0)
                        tempCharacterInfo.Add("PlayerName", tempCharacter.Name); //E狗把名字帶入
                    else
                        tempCharacterInfo.Add("PlayerName", tempJsonObj.GetStrValue("playerinfo", "player_name"));

                    //MixSkin
                    if (tempCosplayId == 0)
                    {
                        //沒變裝則隨機(Server原本舊資料無法對應到正常客戶端)
                        var cosplays = ManagerData.GameData.GetCosplayListByCharacterId(tempCharacter.DataID); //此table撈出來一定不為 NULL	
                        // Random.Range with int bounds excludes the upper bound, so any index from
                        // 0 to Count - 1 can be picked; a null or empty list leaves 0.
                        int cosplayID = cosplays != null && cosplays.Count > 0 ? cosplays[UnityEngine.Random.Range(0, cosplays.Count)].ID : 0; //無法對應一定是預設服裝
                        if (tempCharacterInfo.ContainsKey("cosplay"))
                            tempCharacterInfo["cosplay"] = cosplayID;
                        else
                            tempCharacterInfo.Add("cosplay", cosplayID);
                    }
                    tempTable.Add(tempCharacterInfo);
                }

                // The cached count is read again when the reply arrives. If the cache is still
                // empty the result replaces it; otherwise the new entries are added to it.
                if (ManagerSave.Player.ReinforcementFriendAmount == 0)
                {
                    ManagerSave.Player.SetReinforcementFriends(tempTable);
                }
                else
                {
                    ManagerSave.Player.AddReinforcementFriends(tempTable);
                }

                RefreshFriendList();
                return;
            });
        }

        //刷新戰友，中途有道具使用
        private void RefreshFriendList()
        {
            // The level passed to ResetGoogDogLv is recomputed from chapter progress on every
            // redraw, before entries are picked.
            ManagerSave.Player.ResetGoogDogLv(CheckGogdogLevel());

            // Asks the cache for RequestReinforcementCount entries and hands them to FriendListUI
            // as an array.
            System.Collections.Hashtable[] friends = ManagerSave.Player.PickReinforcementFriends(RequestReinforcementCount).ToArray();
            FriendListUI.Refresh(friends);
        }

        /// <summary>
        /// Starts at 10 and adds 5 for each open chapter from 2 upward, stopping at the first
        /// closed chapter or once 65 is reached. Example: chapters 2 and 3 open and 4 closed give
        /// 20; eleven open chapters, 2 through 12, give the cap of 65; a closed chapter 2 leaves
        /// 10.
        /// </summary>
        private int CheckGogdogLevel()
        {
            int result = 10;
            int chapter = 1;
            do
            {
                if (Util.EventHelper.IsChapterOpen(++chapter))//解鎖下一關
                {
                    result += 5;
                }
                else
                {
                    break;
                }
            }
            while (result < 65);

            return result;
        }
    }
}
