/*
 * Shows one stage slot on a battle menu and launches that stage's event when it is chosen. Refresh
 * picks either the normal entry view or the boss entry view from the event's battle data, and it
 * must run before LaunchMainBattleEvent. Refresh sets IsBoss and IsLock, which decide which
 * entry's StageEvent is launched and whether the lock callback runs. An event with BattleID 0
 * counts as locked: it reuses the boss view with its own icon. Launching a locked stage ends in a
 * prompt to travel to a map where the unlocking mission can progress.
 */
#region Namespaces

using DG.Tweening;
using ZalviMex;
using OrbCreationExtensions;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UGui
{
    public class StageEntryHandler : MonoBehaviour
    {
        #region Public Fields

        public StageEntry NormalStageEntry;
        public StageEntry BossStageEntry;
        public bool IsBoss;
        public int StageIndex { get; set; }

        /// <summary>
        /// Found once in Awake from the scene object named EventManager, and shared by every launch
        /// from this slot.
        /// </summary>
        private EventObj ShareEventObj;

        public BattleMenuNewPanel BMP;

        public bool IsLock;
        public EnumIcon ImageType;

        public baseEvent EventData;

        public int EventID;

        #endregion Public Fields

        #region Private Methods

        void Awake()
        {
            this.ShareEventObj = GameObject.Find("EventManager").GetComponent<EventObj>();
        }

        #endregion Private Methods

        #region Public Methods

        public void Refresh(baseEvent inEvent, eBattleDifficulty inType)
        {
            EventData = inEvent;
            EventID = EventData.ID;
            IsLock = false;
            IsBoss = false;

            // A BattleID of 0 means there is no battle to look up, so the stage is treated as
            // locked instead.
            if (this.EventData.BattleID != 0)
            {
                var unitBattle = ManagerData.GameData.GetNewBattleInfo(EventData.BattleID, inType);
                // Any wave whose BossIdx is not -1 makes the stage a boss stage; for example,
                // waves with BossIdx -1 and 3 give IsBoss true.
                for (int i = 0; i < unitBattle.Waves.Count; i++)
                {
                    if (unitBattle.Waves[i].BossIdx != -1)
                        IsBoss = true;
                }
            }
            else
            {
                IsLock = true;
            }

            // IsBoss and IsLock cannot both be true, because IsBoss is only set when BattleID is
            // not 0.
            if (IsBoss)
            {
                UIHelper.SetActive(this.NormalStageEntry, false);
                UIHelper.SetActive(this.BossStageEntry, true);
                UIHelper.SetEnum(this.ImageType, 0);
                BossStageEntry.SetBossStage();
                BossStageEntry.Refresh(EventData, inType);
                return;
            }

            if (IsLock)
            {
                UIHelper.SetActive(this.NormalStageEntry, false);
                UIHelper.SetActive(this.BossStageEntry, true);

                var missionflag = ManagerSave.Flags.MissionFlags;

                bool IsFound = false;
                // Icon 2 marks a lock whose MarkFinishedMissionID flag has Step 1, and icon 1
                // marks any other lock; the loop does not break, so repeated matching flags just
                // set the same icon.
                foreach (var x in missionflag)
                {
                    if (x.ID == this.EventData.MarkFinishedMissionID && x.Step == 1)
                    {
                        UIHelper.SetEnum(this.ImageType, 2);

                        IsFound = true;
                    }
                }

                if (!IsFound)
                {
                    UIHelper.SetEnum(this.ImageType, 1);
                }
                BossStageEntry.SetBossStage();
                BossStageEntry.Refresh(EventData, inType);
                return;
            }

            UIHelper.SetActive(this.NormalStageEntry, true);
            UIHelper.SetActive(this.BossStageEntry, false);
            NormalStageEntry.Refresh(EventData, inType);
        }

        public void LaunchMainBattleEvent(eBattleDifficulty inType)
        {
            baseEvent TmpICE;
            if (IsBoss || IsLock)
                TmpICE = BossStageEntry.StageEvent;
            else
                TmpICE = NormalStageEntry.StageEvent;

            // If the battle is not ready, the method returns before any shared EventObj state has
            // changed.
            if ((BattlePrepareHelper.IsReadyForBattle(TmpICE.BattleID, inType)) == false)
            {
                return;
            }

            // These flags go on the shared EventObj before SetEventID and DynamicAction, which run
            // with them in place.
            ShareEventObj.DynamicEvent = true;
            ShareEventObj.EventSceneSystem = false;

            ShareEventObj.SetEventID(TmpICE.ID, inType);

            if (IsLock)
            {
                ShareEventObj.DynamicAction(LockMainBattleCallBack);
            }
            else
            {
                ShareEventObj.DynamicAction(null);
            }

            // Only unlocked stages mark the menu panel as executing an event; a locked stage
            // instead continues in LockMainBattleCallBack.
            if (IsLock == false)
            {
                BMP.IsExecEvent = true;
            }
        }

        /// <summary>
        /// Reopens the battle menu, then chooses a map to travel to from the boss mission's flag
        /// and asks the player to confirm.
        /// </summary>
        void LockMainBattleCallBack()
        {
            BattleMenuNewPanel ss = CanvasControl.Instance.ShowPanel<BattleMenuNewPanel>("UGuiPrefabs/BattleMenuNewPanel");
            ss.Refresh();

            var bossMission = ManagerData.GameData.GetMission(this.BossStageEntry.StageEvent.MarkFinishedMissionID);
            string gototagermapid;

            var x = ManagerSave.Flags.MissionFlags.Find(flag => flag.ID == this.BossStageEntry.StageEvent.MarkFinishedMissionID);

            // Three cases follow. If a flag exists and its Step is not 1, the map depends on
            // progress: a MissionCount of 2 against a request of 5 picks ProcessingSceneryID. If
            // there is no flag, or the flag ID is 0, the map is SceneryID. If Step is 1, the
            // method returns with no prompt.
            if (x != null && x.ID != 0 && x.Step != 1)
            {
                if (x.MissionCount < bossMission.MissionRequestCount) //任務還沒完成, 跳去探險目地
                {
                    gototagermapid = bossMission.ProcessingSceneryID;
                }
                else //任務已完成, 跳到 找寶箱 的目地
                {
                    gototagermapid = bossMission.SceneryID;
                }
            }
            else if (x == null || x.ID == 0)
            {
                gototagermapid = bossMission.SceneryID;
            }
            else
            {
                // 已經取得寶箱
                return;
            }

            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("BattleMenuPanel_MainBattle"),
                LocalizeManager.Instance.GetMessage("BattleMenuPanel_RequestDoQuest"), delegate (bool result)
                {
                    if (result)
                    {
                        // The scene changes only when the player confirms; declining leaves the
                        // reopened battle menu showing.
                        ManagerMain.GameMain.ChangeEventScene(gototagermapid, null);
                    }
                });
        }

        #endregion Public Methods
    }
}
