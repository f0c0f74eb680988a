/*
 * Battle-preparation helpers. They check stamina or ticket cost and bag space, warn about empty
 * item slots or a missing friend, pick advised items, and start a battle. SetAdviceUsingItem
 * writes ManagerSave.Player.UsingItems and marks it dirty, and SendUsingItemsToServer pushes it
 * only while it is dirty. SendNewBattleBeginToServer builds its request from
 * ManagerTempInfo.Temp.NewBattleCache. On success it applies the server's time, stamina and ticket
 * values, logs analytics and changes scene. The Notice methods either show a confirm box that
 * receives the caller's callback or call the callback at once with true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    public static class BattlePrepareHelper
    {
        /// <summary>
        /// Default passed to the UnlockUseFriendLevel lookup. IsFriendHelpUnlock overwrites it on
        /// each call, so later calls use the last fetched value as their default.
        /// </summary>
        public static int LockLevelID = 101020;

        /// <summary>
        /// When TicketId is 0 or less, the Biscuit cost is compared with the client's biscuit
        /// count; otherwise it is compared with the count of that ticket. Example: Biscuit 6,
        /// TicketId 0 and 5 biscuits gives false. With inShowMessage set, the same TicketId test
        /// picks the not-enough message key.
        /// </summary>
        public static bool CheckCostEnough(int inBattleId, eBattleDifficulty inType = eBattleDifficulty.Easy, bool inShowMessage = false)
        {
            var unitBattle = ManagerData.GameData.GetNewBattleInfo(inBattleId, inType);
            bool result = unitBattle.Biscuit <= (unitBattle.TicketId <= 0 ? BiscuitUI.ClientBiscuitCount() : UGui.TicketUI.ClientTicketCount(unitBattle.TicketId));

            if (!result && inShowMessage)
            {
                UGui.MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
                    LocalizeManager.Instance.GetMessage(unitBattle.TicketId <= 0 ? "Connect_BetteryNotEnough" : "Connect_TicketNotEnough"), null);
            }

            return result;
        }

        public static bool IsReadyForBattle(int battleID, eBattleDifficulty inType = eBattleDifficulty.Easy)
        {
            // Cost is checked first and shows its own notice, so a failing call shows at most one
            // message box.
            if (!CheckCostEnough(battleID, inType, true))
            {
                return false;
            }
            if (ManagerInfo.CheckBackpackFull)
            {
                UGui.MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
                    LocalizeManager.Instance.GetMessage("Connect_BagFull"), null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The confirm box appears only when no non-empty slot names an item the player still owns,
        /// which includes the case where every slot is empty. Otherwise the callback runs at once
        /// with true.
        /// </summary>
        public static void NoticeNoUsingItem(System.Action<bool> inCallback)
        {
            bool isMatch = true;
            var usingItems = ManagerSave.Player.UsingItems;
            for (int i = 0; i < usingItems.Length; i++)
            {
                if (string.IsNullOrEmpty(usingItems[i]) == false)
                {
                    int itemID = 0;
                    // A slot that fails to parse leaves itemID at 0, which is passed to FindItem
                    // as is.
                    int.TryParse(usingItems[i], out itemID);
                    var mathcItem = ManagerSave.Player.FindItem(itemID);
                    if (mathcItem != null)
                    {
                        // One owned item is enough to skip the notice, so the scan stops here.
                        isMatch = false;
                        break;
                    }
                }
            }

            if (isMatch)
            {
                UGui.MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), LocalizeManager.Instance.GetMessage("BattlePreparePanel_NoticeUsingItem"),
                                                       inCallback, null);
            }
            else if (inCallback != null)
            {
                inCallback(true);
            }
        }

        public static void NoticeNoFriend(System.Action<bool> inCallback)
        {
            // ItsID 0 counts as no friend chosen. The notice also needs friend help to be
            // unlocked, so before unlock the callback always gets true.
            bool isMatch = ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID.Equals(0) && IsFriendHelpUnlock();
            if (isMatch)
            {
                UGui.MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), LocalizeManager.Instance.GetMessage("BattlePreparePanel_NoticeFriend"),
                                                       inCallback, null);
            }
            else if (inCallback != null)
            {
                inCallback(true);
            }
        }

        public static bool IsFriendHelpUnlock()
        {
            // A value of 0 means friend help is unlocked without condition. Any other value is a
            // battle id whose Easy flag must be set.
            LockLevelID = ManagerData.GameData.GetParameterInt("UnlockUseFriendLevel", LockLevelID);
            if (LockLevelID == 0)
            {
                return true;
            }
            return ManagerSave.Flags.HasBattleFlag(LockLevelID, eBattleDifficulty.Easy);
        }

        public static void SendUsingItemsToServer(System.Action<bool> inCallback)
        {
            // With no change since the last push, success is reported without a request.
            if (ManagerSave.Player.IsUsingItemDirty == false)
            {
                if (inCallback != null) inCallback(true);
                return;
            }

            string fieldName = "useitems";
            JSONObject arrayJson = new JSONObject();
            // Builds {"useitems": [...]} from every slot in order, empty strings included, so slot
            // positions are kept.
            arrayJson.AddField(fieldName, new JSONObject(JSONObject.Type.ARRAY));
            var datas = ManagerSave.Player.UsingItems;
            for (int i = 0; i < datas.Length; i++)
            {
                arrayJson[fieldName].Add(datas[i]);
            }

            ManagerConnect.Revision.DoUseItem(arrayJson, (_value) =>
            {
                string NetErrorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
                // When the server check fails, the callback gets false.
                if (!ManagerInfo.ServerCallbackCheck(NetErrorMessage, _value))
                {
                    if (inCallback != null) inCallback(false);
                    return;
                }

                ManagerInfo.ValvatecLog("UseItem", _value.ToString(), ManagerInfo.LogType.Normal);
                if (inCallback != null) inCallback(true);
            });
        }

        /// <summary>
        /// Overwrites UsingItems slot by slot with the advised ids, writing "0" where no item was
        /// found, so UsingItems needs at least as many slots as the battle has advice kinds.
        /// Setting the dirty flag makes SendUsingItemsToServer push the change.
        /// </summary>
        public static void SetAdviceUsingItem(int inBattleID, eBattleDifficulty inType, System.Action inCallback)
        {
            GALogBattle(eBattleAction.AdviceItem, string.Format("{0} {1}", inBattleID, inType));
            int[] dataIds = GetAdviceItem(inBattleID, inType);
            for (int i = 0; i < dataIds.Length; i++)
            {
                ManagerSave.Player.UsingItems[i] = dataIds[i].ToString();
            }
            ManagerSave.Player.IsUsingItemDirty = true;
            if (inCallback != null) inCallback();
        }

        public static int[] GetAdviceItem(int inBattleID, eBattleDifficulty inType)
        {
            var battleInfo = ManagerData.GameData.GetNewBattleInfo(inBattleID, inType);
            return GetAdviceItem(battleInfo.AdviceItemsKind);
        }

        /// <summary>
        /// Fills one slot per entry of inType in three passes over a copy of the owned items with
        /// DataID 0 removed. The first pass picks a random match for each non-None kind, the second
        /// drops cold items, and the third fills empty slots at random. Every pick is removed from
        /// the pool, so no item is used twice. Example: inType [Heal, None] with A (heal skill) and
        /// B (AddFunction) gives slot 0 = A, B survives as not cold, and slot 1 = B.
        /// </summary>
        public static int[] GetAdviceItem(E_SkillKind_Target[] inType)
        {
            int[] dataIds = new int[inType.Length];
            List<unitItem> backupItems = new List<unitItem>();
            List<unitItem> ownerItems = new List<unitItem>(ManagerSave.Player.Items);
            ownerItems.RemoveAll(x => x.DataID == 0);

            for (int i = 0; i < inType.Length; i++)
            {
                // None slots are left for the random fill in the last pass.
                if (inType[i] == E_SkillKind_Target.None)
                    continue;
                var find = FindSpecifySkillType(inType[i], ownerItems);
                if (find != null)
                {
                    dataIds[i] = find.DataID;
                    ownerItems.Remove(find);
                }
            }

            for (int i = 0; i < ownerItems.Count; i++)
            {
                baseSkill[] skills = ownerItems[i].SkillInfo;
                // An item stays cold unless at least one of its enabled skills has an advice-type
                // skill or effect target, or is AddFunction.
                bool cold = true;

                for (int j = 0; j < skills.Length; j++)
                {
                    baseSkill one = skills[j];
                    if (!one.Enable)
                        continue;

                    if (BattleHelper.IsSkillAdviceType(one.SkillKindTraget) ||
                        BattleHelper.IsSkillAdviceType(one.EffectKindTraget) ||
                        one.SkillKind == E_SkillKind.AddFunction)
                    {
                        cold = false;
                    }
                    if (!cold)
                        break;
                }

                // Cold items are collected first and removed afterwards, so ownerItems is not
                // changed while it is being indexed.
                if (cold)
                    backupItems.Add(ownerItems[i]);
            }

            for (int i = 0; i < backupItems.Count; i++)
            {
                ownerItems.Remove(backupItems[i]);
            }

            for (int i = 0; i < dataIds.Length; i++)
            {
                // Once the pool is empty, the remaining slots stay 0.
                if (ownerItems.Count == 0)
                {
                    break;
                }
                // Slots filled by a kind match in the first pass are kept.
                if (dataIds[i] > 0)
                    continue;

                var one = ownerItems[UnityEngine.Random.Range(0, ownerItems.Count)];
                if (one != null)
                    dataIds[i] = one.DataID;
                // The pool only shrinks when a usable id was actually taken.
                if (dataIds[i] > 0)
                    ownerItems.Remove(one);
            }
            return dataIds;
        }

        public static bool HaveAvaliableItem(List<int> inList)
        {
            bool retVal = false;

            for (int i = 0; i < inList.Count; i++)
            {
                var item = ManagerData.GameData.GetItem(inList[i]);
                if (!item.Enable)
                    continue;

                for (int j = 0; j < item.SkillID.Length; j++)
                {
                    var skill = ManagerData.GameData.GetSkill(item.SkillID[j]);
                    if (!skill.Enable)
                        continue;

                    if (skill.SkillKind == E_SkillKind.None)
                        continue;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Id-list variant: returns the first id in list order whose item has an enabled, non-None
        /// skill that matches, or 0 if none does. For a heal kind any heal-type skill matches;
        /// otherwise the skill's target or effect target must equal inType.
        /// </summary>
        public static int FindSpecifySkillType(E_SkillKind_Target inType, List<int> inList)
        {
            bool isHeal = BattleHelper.IsSkillHealType(inType);

            for (int i = 0; i < inList.Count; i++)
            {
                var item = ManagerData.GameData.GetItem(inList[i]);
                if (!item.Enable)
                    continue;

                for (int j = 0; j < item.SkillID.Length; j++)
                {
                    var skill = ManagerData.GameData.GetSkill(item.SkillID[j]);
                    if (!skill.Enable)
                        continue;

                    if (skill.SkillKind == E_SkillKind.None)
                        continue;

                    if (isHeal && BattleHelper.IsSkillHealType(ref skill))
                    {
                        return inList[i];
                    }
                    else if (skill.SkillKindTraget == inType ||
                             skill.EffectKindTraget == inType)
                    {
                        return inList[i];
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Same match rule over owned items, but all matches are gathered and one is picked at
        /// random. An item is added once per matching skill, so items with more matching skills are
        /// likelier. Returns null when nothing matches.
        /// </summary>
        public static unitItem FindSpecifySkillType(E_SkillKind_Target inType, List<unitItem> inList)
        {
            bool isHeal = BattleHelper.IsSkillHealType(inType);
            List<unitItem> retAItems = new List<unitItem>();

            for (int i = 0; i < inList.Count; i++)
            {
                var skillInfos = inList[i].SkillInfo;
                for (int j = 0; j < skillInfos.Length; j++)
                {
                    baseSkill skill = skillInfos[j];
                    if (!skill.Enable)
                        continue;

                    if (skill.SkillKind == E_SkillKind.None)
                        continue;

                    if (isHeal && BattleHelper.IsSkillHealType(ref skill))
                    {
                        retAItems.Add(inList[i]);
                    }
                    else if (skill.SkillKindTraget == inType ||
                             skill.EffectKindTraget == inType)
                    {
                        retAItems.Add(inList[i]);
                    }
                }
            }

            if (retAItems.Count > 0)
                return retAItems[UnityEngine.Random.Range(0, retAItems.Count)];

            return null;
        }

        /// <summary>
        /// Sends one analytics event in the Battle category, with the action enum's name as the
        /// event action.
        /// </summary>
        public static void GALogBattle(eBattleAction inType, string inLable, long inValue = 0)
        {
            Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Battle.ToString(), inType.ToString(), inLable, inValue);
        }

        /// <summary>
        /// Logs the whole battle setup: the friend pet and equip when a friend is set, each
        /// non-empty item slot, each team member above 0 with its equip when it is equipped, and
        /// the leader id every time.
        /// </summary>
        public static void GALogBattle()
        {
            //好友相關的GA
            string friendId = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID;
            if (string.IsNullOrEmpty(friendId) == false)
            {
                GALogBattle(eBattleAction.FriendPet, ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID.ToString());
                if (string.IsNullOrEmpty(ManagerTempInfo.Temp.NewBattleCache.FriendCache.EquipID.ToString()) == false)
                {
                    GALogBattle(eBattleAction.FriendEquip, ManagerTempInfo.Temp.NewBattleCache.FriendCache.EquipID.ToString());
                }
            }
            //使用道具相關的GA
            var usedItems = ManagerSave.Player.UsingItems;
            for (int i = 0; i < usedItems.Length; i++)
            {
                if (string.IsNullOrEmpty(usedItems[i]) == false)
                {
                    GALogBattle(eBattleAction.UsingItem, usedItems[i]);
                }
            }
            //家裡出戰裝備
            var teams = ManagerSave.Player.PlayerTeams.CurrentTeam.members;
            for (int i = 0; i < teams.Count; i++)
            {
                if (teams[i] > 0)
                {
                    GALogBattle(eBattleAction.AdventurePet, teams[i].ToString());
                    var chr = ManagerSave.Player.FindCharacter(teams[i]);
                    if (chr != null)
                    {
                        var equip = chr.Equip;
                        if (chr.IsEquiped && equip.DataID > 0)
                        {
                            GALogBattle(eBattleAction.UsingEquip, equip.DataID.ToString());
                        }
                    }
                }
            }
            //記錄隊長
            int leaderId = ManagerSave.Player.PlayerTeams.CurrentTeam.LeaderId;
            GALogBattle(eBattleAction.PveLeader, leaderId.ToString());
        }

        /// <summary>
        /// 開始戰鬥消息
        /// </summary>
        public static void SendNewBattleBeginToServer()
        {
            // Every request field comes from NewBattleCache and the player's team index, so the
            // cache must already hold the chosen battle, difficulty and friend.
            var request = new NetworkData.RequestPveData()
            {
                event_id = ManagerTempInfo.Temp.NewBattleCache.EventID,
                battle_id = ManagerTempInfo.Temp.NewBattleCache.BattleID,
                battle_type = (int)ManagerTempInfo.Temp.NewBattleCache.Difficulty,
                team_id = ManagerSave.Player.TeamIndex,
                friend_id = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID
            };

            ManagerConnect.Battle.RequestNewBattleBegin(request, (JSONObject _callback) =>
            {
                string NetErrorMessage = LocalizeManager.Instance.GetMessage("Connect_FightError");
                // On failure nothing below runs: no state update and no scene change.
                if (!ManagerInfo.ServerCallbackCheck(NetErrorMessage, _callback))
                {
                    return;
                }

                Util.FrameworkManager.Instance.SendMessage("BattleBegin");

                //開戰時也要更新ServerTime
                if (_callback.HasField("server_time"))
                {
                    DateTime serverTime = Util.DateTimeHelper.GetDateTime(_callback["server_time"].str);
                    // Server time is written to both the helper and GameMain, so the two clocks
                    // agree.
                    Util.DateTimeHelper.ServerTime = ManagerMain.GameMain.ServerTime = serverTime;
                }

                if (_callback.HasField("biscuit_time"))
                {
                    DateTime time = Util.DateTimeHelper.GetDateTime(_callback["biscuit_time"].str);
                    ManagerMain.GameMain.BiscuitTime = time;
                }

                //儲存體力資料
                if (_callback.HasField("biscuit"))
                {
                    int value = _callback["biscuit"].IntNum;
                    ManagerSave.Player.PlayerBiscuit = value;
                }
                if (_callback.HasField("ticket"))
                {
                    // The ticket node is serialized back to text so JsonUtility can map it onto
                    // TicketData for UpdateTicket.
                    var ticket = JsonUtility.FromJson<ZalviMex.NetworkData.TicketData>(_callback["ticket"].ToString());
                    ManagerSave.Player.UpdateTicket(ticket);
                }

                // The response is stored in the battle cache before the scene changes.
                ManagerTempInfo.Temp.NewBattleCache.NewBattleBeginCache(_callback);

                //移除好友的台詞
                string friendId = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID;
                if (string.IsNullOrEmpty(friendId) == false)
                {
                    // The reinforcement friend used for this battle is removed from the player's
                    // list.
                    ManagerSave.Player.RemoveReinforcementFriend(friendId);
                }
                //隱藏必要的Panel
                UGui.CanvasControl.Instance.HidePanel<UGui.DockPanel>();
                UGui.CanvasControl.Instance.HidePanel<UGui.InspectPanel>();

                // Analytics run after the cache update and before the scene change.
                GALogBattle();

                // Battle id and difficulty are read back from the cache.
                BattleStartChangeScene(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty);
            });
        }

        /// <summary>
        /// 切換場景
        /// </summary>
        public static void BattleStartChangeScene(int battleId, eBattleDifficulty inDifficulty)
        {
            Obrivel.AudioSingleton.Instance.Play("SFX_UI_Fight");

            //進入戰鬥
            var battleBase = ManagerData.GameData.GetNewBattleInfo(battleId, inDifficulty);
            // The battle definition is looked up only for its SceneryID, which goes to ChangeScene
            // along with MainBattle.
            ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, battleBase.SceneryID);
        }
    }
}
