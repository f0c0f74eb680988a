/*
 * Shared checks and actions around events, read from the save flags (ManagerSave.Flags) and the
 * game data (ManagerData.GameData). Prerequisite checks score each of an event's two prerequisite
 * slots as none, met or unmet, and CheckPrerequisites uses these scores to choose the current
 * event of a group. Other helpers sum a chapter's stars and find the map of the ongoing main-story
 * mission, then change scene to it. Others show the new-map or book panel once the matching event
 * is done, or pass server reward JSON to the player save and the reward panel.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UGui;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// 事件的共用判斷：前提條件與旗標、任務步驟、章節與星數、主線地圖、冒險之書與新地圖提示、事件獎勵
    /// </summary>
    public static class EventHelper
    {
        /// <summary>
        /// Compared against a mission's Specialty, cast to int, when GetGotoMainStoryEventMap looks
        /// for main-story missions.
        /// </summary>
        public const int MainStoryMissionKind = 3;      // 任務追蹤的主線頁
        /// <summary>
        /// Each main battle with a BattleID adds this many stars to a chapter's maximum in
        /// GetStarCount.
        /// </summary>
        public const int StarsPerBattle = 3;
        /// <summary>
        /// Passed to MapOpenResultPanel.Refresh together with the opened map's id.
        /// </summary>
        public const float MapOpenShowSeconds = 2f;
        /// <summary>
        /// Prefix of the PlayerPrefs key BookOpen_{PlayerID}_{eventId}, so each player on the
        /// device keeps a separate once-only record.
        /// </summary>
        public const string BookOpenKey = "BookOpen_";

        #region Flags

        /// <summary>
        /// Event and BetweenChapters share the event-flag lookup. An achievement counts when its
        /// record is non-null, and a mission counts when any mission flag carries that id, at any
        /// step. Every other kind returns false.
        /// </summary>
        public static bool HasFlag(E_PrerequisitesKind inKind, int inId)
        {
            switch (inKind)
            {
                case E_PrerequisitesKind.Event:
                case E_PrerequisitesKind.BetweenChapters:
                    return ManagerSave.Flags.ChcekEvent(inId);
                case E_PrerequisitesKind.Achievement:
                    return ManagerSave.Flags.GetAchievement(inId) != null;
                case E_PrerequisitesKind.Mission:
                    return ManagerSave.Flags.MissionFlags.Exists(x => x.ID == inId);
            }
            return false;
        }

        public static bool CheckEventHasDone(int inEventId)
        {
            return ManagerSave.Flags.ChcekEvent(inEventId);
        }

        public static bool CheckMissionStep(int inMissionId, int inStep)
        {
            return ManagerSave.Flags.MissionFlags.Exists(x => x.ID == inMissionId && x.Step == inStep);
        }

        #endregion

        #region Prerequisites

        /// <summary> 0 是無條件, 1 是符合, -1 是不符合 </summary>
        public static int CheckPrerequisitesCondition(baseEvent inEvent, int inIndex)
        {
            // The callers shown here pass indexes 0 and 1, so both Prerequisites and
            // PrerequisitesKind need at least two entries.
            basePrerequisites pre = inEvent.Prerequisites[inIndex];
            bool accord = false;
            switch (inEvent.PrerequisitesKind[inIndex])
            {
                case E_PrerequisitesKind.None:
                    return 0;
                case E_PrerequisitesKind.Owner:
                    accord = HasItem(pre.OwnerKind, pre.OwnerID, pre.OwnerValue);
                    break;
                case E_PrerequisitesKind.Event:
                    accord = HasFlag(E_PrerequisitesKind.Event, pre.MissionID);
                    break;
                case E_PrerequisitesKind.DayOfWeek:
                    // Weeks is indexed by the server day cast to int, so it needs one entry for
                    // every day value.
                    accord = pre.Weeks[(int)ManagerMain.GameMain.ServerDay];
                    break;
                case E_PrerequisitesKind.DateTime:
                    DateTime now = DateTimeHelper.DateTimeNow;
                    // Dates are parsed with the yyyyMMddHHmm layout below. The start minute is
                    // inside the window and the end minute is outside it.
                    accord = now >= ParseDate(pre.DateStart) && now < ParseDate(pre.DateEnd);
                    break;
                case E_PrerequisitesKind.BetweenChapters:
                    // A BetweenEventFrom of 0 means there is no lower bound. Otherwise the
                    // condition holds once the 'from' event is done and stops holding once the
                    // 'to' event is done.
                    accord = (pre.BetweenEventFrom == 0 || HasFlag(E_PrerequisitesKind.Event, pre.BetweenEventFrom)) && !HasFlag(E_PrerequisitesKind.Event, pre.BetweenEventTo);
                    break;
                case E_PrerequisitesKind.Mission:
                    // Step 3 is treated specially: it is met only when no mission flag carries
                    // that id. Any other step is met only by a flag at exactly that step.
                    accord = pre.FinishedMissionStep == 3 ? !HasFlag(E_PrerequisitesKind.Mission, pre.FinishedMissionID) : CheckMissionStep(pre.FinishedMissionID, pre.FinishedMissionStep);
                    break;
            }
            // Kinds with no case above leave accord false, so they score as unmet (-1).
            return accord ? 1 : -1;
        }

        public static bool CheckEventPreCondition(baseEvent inEvent)
        {
            // Each of the two slots must be either met or empty; a single -1 fails the event.
            return CheckPrerequisitesCondition(inEvent, 0) >= 0 && CheckPrerequisitesCondition(inEvent, 1) >= 0;
        }

        /// <summary> 挑出事件物件目前要執行的事件(同 EventManager.CheckPrerequisites 的挑法) </summary>
        public static void CheckPrerequisites(EventGroupData inGroup)
        {
            // second remembers the last conversation with no prerequisites at all. third remembers
            // the last conversation whose prerequisites hold with at least one of them set. Both
            // serve as fallbacks when nothing else is picked.
            int second = -1, third = -1;
            bool found = false;
            for (int i = 0; i < inGroup.EventIDs.Count; i++)
            {
                baseEvent evt = ManagerData.GameData.GetEvent(int.Parse(inGroup.EventIDs[i]));
                // Events whose data has ID 0 are passed over before any prerequisite is checked.
                if (evt.ID == 0)
                    continue;
                int pre0 = CheckPrerequisitesCondition(evt, 0), pre1 = CheckPrerequisitesCondition(evt, 1);
                // A lottery event, or a conversation that is the group's only event, is chosen at
                // once, whatever its prerequisites say.
                if (evt.Kind == E_EventKind.EventLottery || (evt.Kind == E_EventKind.Conversation && inGroup.EventIDs.Count == 1))
                {
                    inGroup.CurEventIndex = i;
                    return;
                }
                if (evt.Kind == E_EventKind.Conversation)
                {
                    if (pre0 == 0 && pre1 == 0)
                        second = i;
                    else if (pre0 >= 0 && pre1 >= 0)
                        third = i;
                    continue;
                }
                // Events with an unmet prerequisite are skipped. A done event is also skipped,
                // unless it is an activity or a battle, which can still be picked after completion
                // here.
                if (pre0 < 0 || pre1 < 0 || (evt.Kind != E_EventKind.Activity && evt.Kind != E_EventKind.Battle && CheckEventHasDone(evt.ID)))
                    continue;
                // A permanent event that gets this far ends the search at once.
                if (evt.Timing == E_EventTiming.IsPermanent)
                {
                    inGroup.CurEventIndex = i;
                    return;
                }
                // Other events are skipped when their own event flag is set or their
                // MarkFinishedMissionID is at step 1. Otherwise the index is taken and the loop
                // continues, so the last such event in the list wins.
                if (HasFlag(E_PrerequisitesKind.Event, evt.ID) || CheckMissionStep(evt.MarkFinishedMissionID, 1))
                    continue;
                inGroup.CurEventIndex = i;
                found = true;
            }
            // When nothing was picked, third is preferred, then second, and otherwise the previous
            // CurEventIndex stays. Example: for [conversation with met prerequisites, battle
            // already flagged], the battle is skipped at the flag check, and index 0 comes back
            // through third.
            if (!found)
                inGroup.CurEventIndex = third != -1 ? third : second != -1 ? second : inGroup.CurEventIndex;
        }

        static bool HasItem(E_OwnerKind inKind, int inId, int inValue)
        {
            switch (inKind)
            {
                // A character needs a matching DataID at level inValue or higher. Equipment only
                // needs to be owned. Items and materials need a count of at least inValue.
                case E_OwnerKind.Character: return ManagerSave.Player.Characters.Exists(x => x.DataID == inId && x.Level >= inValue);
                case E_OwnerKind.Equip: return ManagerSave.Player.Equips.Exists(x => x.DataID == inId);
                case E_OwnerKind.Item: return ManagerSave.Player.Items.Exists(x => x.DataID == inId && x.OwnerCount >= inValue);
                case E_OwnerKind.Material: return ManagerSave.Player.Materials.Exists(x => x.DataID == inId && x.Count >= inValue);
            }
            return false;
        }

        static DateTime ParseDate(string inDate)
        {
            // ParseExact throws a FormatException for text that does not match this twelve-digit
            // layout exactly.
            return DateTime.ParseExact(inDate, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Texts

        public static string GetSceneryName(baseEvent inEvent) { return inEvent.LocalizeSceneryName.GetMessage(); }
        public static string GetChapterTitle(baseEvent inEvent) { return inEvent.LocalizeChapterTitle.GetMessage(); }
        public static string GetChapterName(baseEvent inEvent) { return inEvent.LocalizeChapterName.GetMessage(); }
        public static string GetStageSlogan1(baseEvent inEvent) { return inEvent.LocalizeStageSlogan1.GetMessage(); }
        public static string GetStageSlogan2(baseEvent inEvent) { return inEvent.LocalizeStageSlogan2.GetMessage(); }
        public static string GetActivityInfo(baseEvent inEvent) { return inEvent.LocalizeActivityInfo.GetMessage(); }
        public static string GetConfirmConversation(baseEvent inEvent) { return inEvent.LocalizeConfirmConversation.GetMessage(); }

        #endregion

        #region Chapters

        public static int GetChapterIndex(baseEvent inEvent)
        {
            int chapter;
            // TryParse leaves chapter at 0 when CharterIndex is not a number, so 0 also stands for
            // an unreadable index.
            int.TryParse(inEvent.CharterIndex, out chapter);
            return chapter;
        }

        /// <summary> 章節開放：第一關打過或可以打 </summary>
        public static bool IsChapterOpen(int inChapter)
        {
            baseEvent first = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(inChapter, 1);
            // The chapter's stage-1 main battle event must exist (ID not 0). After that, either a
            // battle flag for it or its met prerequisites opens the chapter.
            return first.ID != 0 && (ManagerSave.Flags.HasBattleFlag(first.BattleID) || CheckEventPreCondition(first));
        }

        /// <summary> 章節在某難度下拿到的星星數與全部的星星數 </summary>
        public static void GetStarCount(int inChapter, out int outCurrent, out int outMax, eBattleDifficulty inType)
        {
            outCurrent = outMax = 0;
            foreach (baseEvent evt in ManagerData.GameData.GetMainBattleEventsByChapterIndex(inChapter))
            {
                // Events without a battle (BattleID 0 or less) add neither stars nor maximum.
                if (evt.BattleID <= 0)
                    continue;
                outMax += StarsPerBattle;
                // Stars are counted as the true entries of BattleStarList. For example, two
                // battles with [true, true, false] and [true, false, false] give 3 out of 6.
                outCurrent += ManagerSave.Flags.GetBattleFlag(evt.BattleID, inType).BattleStarList.Count(x => x);
            }
        }

        #endregion

        #region Maps

        /// <summary> 進行中的主線任務所在的地圖；主線都完成了就是空字串 </summary>
        public static string GetGotoMainStoryEventMap()
        {
            // A main-story mission is one whose flag is at step 0 and whose data Specialty equals
            // MainStoryMissionKind. The first such flag in the list is used.
            unitMission mission = ManagerSave.Flags.MissionFlags.Find(x => x.Step == 0 && (int)ManagerData.GameData.GetMission(x.ID).Specialty == MainStoryMissionKind);
            if (mission == null)
                return string.Empty;
            baseMission info = ManagerData.GameData.GetMission(mission.ID);
            // The mission's processing scenery is returned until MissionCount reaches
            // MissionRequestCount; after that, its SceneryID is returned.
            return mission.MissionCount < info.MissionRequestCount ? info.ProcessingSceneryID : info.SceneryID;
        }

        public static void GotoMainStoryMap(bool inAsk)
        {
            // Strips every non-digit from the scenery id, so a result with no digits leads to the
            // 'all main story finished' tip instead of a scene change.
            string mapId = Regex.Replace(GetGotoMainStoryEventMap(), "[^0-9]", string.Empty);
            if (string.IsNullOrEmpty(mapId))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips, LocalizeManager.Instance.GetMessage("EventPanel_FinishedAllMainStoryEvent"));
            }
            else if (!inAsk)
            {
                ManagerMain.GameMain.ChangeEventScene(mapId);
            }
            else
            {
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("EventPanel_RequestToMainStoryMap"), inResult =>
                {
                    if (inResult)
                        ManagerMain.GameMain.ChangeEventScene(mapId);
                });
            }
        }

        /// <summary> 完成的事件是開啟地圖的事件，就提示新地圖(以伺服器的事件旗標為準：回交任務的旗標在這之後才更新) </summary>
        public static void CheckMapOpenAndShowHint(int inEventId)
        {
            // Event 0 is never looked up. Otherwise the first map whose EventId matches is used.
            baseMap map = inEventId == 0 ? null : ManagerData.GameData.dMap.Find(x => x.EventId == inEventId);
            if (map != null)
            {
                // The flag check runs inside the refresh callback, so the hint is shown only if
                // the refreshed flags mark the event done.
                ManagerSave.Flags.RefreshEventFlags(() =>
                {
                    if (CheckEventHasDone(inEventId))
                        CanvasControl.Instance.ShowPanel<MapOpenResultPanel>(MapOpenResultPanel.Name).Refresh(map.Id.ToString(), MapOpenShowSeconds);
                });
            }
        }

        #endregion

        #region Book

        /// <summary> 完成冒險之書(圖鑑故事)裡的事件且還沒播過，就記下並回傳 true </summary>
        public static bool CheckAndSaveBookOpen(int inEventId)
        {
            string key = BookOpenKey + ManagerSave.Player.PlayerID + "_" + inEventId;
            // Returns false unless the event is done, no key is stored yet, and some album story
            // lists the event. Only then is the key written, so later calls for the same player
            // and event return false.
            if (!CheckEventHasDone(inEventId) || PlayerPrefs.HasKey(key) || !AlbumStoryTableData.DataSource.Datas.Exists(x => x.StoryIdList.Contains(inEventId)))
                return false;
            PlayerPrefs.SetInt(key, 1);
            // Saving right away keeps the record even if the game quits before PlayerPrefs would
            // otherwise be written.
            PlayerPrefs.Save();
            return true;
        }

        public static void ShowBookAnimation(int inEventId, Action inCallback)
        {
            baseEvent evt = ManagerData.GameData.GetEvent(inEventId);
            // The book shows the name of the battle data found through the event's BattleID, and
            // inCallback is handed on to BookPanel.Show.
            CanvasControl.Instance.ShowPanel<BookPanel>(BookPanel.Name).Show(ManagerData.GameData.GetNewBattleData(evt.BattleID).Name, inCallback);
        }

        #endregion

        #region Rewards

        public static bool IsGotCharacter(JSONObject inJson)
        {
            // True only when the response has a 'characters' field with at least one element.
            return inJson.HasField("characters") && inJson["characters"].Count > 0;
        }

        public static void GetRewardAndShowPanel(JSONObject inJson, string inAction)
        {
            // Does nothing when 'reward' is missing or empty. Otherwise the player save applies
            // the reward, logging inAction as the action, and RewardPanel shows whatever
            // UpdateReward returns.
            if (!inJson.HasField("reward") || inJson["reward"].Count == 0)
                return;
            var reward = ManagerSave.Player.UpdateReward(inJson["reward"], new LogParam { Event = string.Empty, Action = inAction, Label = string.Empty, Value = 0 });
            CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel").Refresh(reward);
        }

        #endregion
    }
}
