/*
 * Builds and lists the daily achievements. Refresh reads the table entries, merges saved progress
 * or makes a fresh record, and drops entries whose prerequisite is missing or unfinished. It then
 * fills one DailyInfo per remaining entry and sorts rows by SortOrder, descending. A claim click
 * calls DailyInfo.GetAchiGift and rebuilds the list when it finishes. A goto click routes by
 * achievement kind to another screen and closes this panel after 0.3 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class DailyInfoPanel : BaseUiPanel
    {
        /// <summary>
        /// Prefab path used to open this panel.
        /// </summary>
        public const string Name = "UGuiPrefabs/DailyInfoPanel";
        public GridLayoutGroup DailyInfoPageContainer;
        public DailyInfo DailyPrefab;
        public List<DailyInfo> DailyInfoInfos;

        public ScrollRect DailyInfoScrollRect;


        //------------------------------- 刷新 --------------------------------//

        public void Refresh()
        {
            List<baseAchievement> list = ManagerData.GameData.GetDailyAchievement();
            List<unitAchievement> DailyInfoList = new List<unitAchievement>();
            for (int i = 0; i < list.Count; i++)
            {
                // Saved progress, if any, for this table entry.
                unitAchievement unitAchievement = ManagerSave.Flags.GetAchievement(list[i].ID);

                // 要判斷是否顯示/未取得時要顯示
                if (unitAchievement == null)
                {
                    unitAchievement = new unitAchievement();
                    // No save yet, so the row is shown from table data only.
                    unitAchievement.SetData(list[i]);
                }

                // An entry with a prerequisite is skipped when that prerequisite has no save or
                // its Status is below Finish.
                if (unitAchievement.RequestPreAchievementID > 0)
                {
                    unitAchievement PreAchievementData = ManagerSave.Flags.GetAchievement(unitAchievement.RequestPreAchievementID);

                    if (PreAchievementData == null)
                    {
                        continue;
                    }
                    else if (PreAchievementData.Status < (int)E_MissionStatus.Finish)
                    {
                        continue;
                    }
                }

                DailyInfoList.Add(unitAchievement);
            }

            int totalAchievmentCount = DailyInfoList.Count;
            // The loop below indexes DailyInfoList with the same i, so it relies on the returned
            // list holding no more entries than the count passed here.
            DailyInfoInfos = DailyInfoPageContainer.gameObject.GetComponentsInChildren<DailyInfo>(DailyPrefab, totalAchievmentCount);
            // An empty list skips filling rows.
            if (totalAchievmentCount > 0)
            {
                for (int i = 0; i < DailyInfoInfos.Count; i++)
                {
                    DailyInfoInfos[i].RefreshInfo(DailyInfoList[i]);
                }
            }

            SortOption option = new SortOption()
            {
                FieldNames = new String[] { "SortOrder" }
            };
            // Reorders the rows by each row's SortOrder field, highest first.
            DailyInfoPageContainer.gameObject.SortChilds<DailyInfo, unitAchievement>(option, ESortDirection.Desc, false);
        }

        public void OnGotDailyButtonClick(DailyInfo inDailyInfo)
        {
            // Guards against a missing row.
            if (inDailyInfo)
            {
                UIAudioHelper.Play(eAudioType.Enter);

                // GetAchiGift calls back on both success and failure, so the list is rebuilt
                // either way.
                inDailyInfo.GetAchiGift(() =>
                {
                    Refresh();
                });
            }
        }

        public void OnGotoButtonClick(DailyInfo inDailyInfo)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // Goto only acts on rows whose Status is still 0.
            if (inDailyInfo.Achievement.Status == 0)
            {
                switch (inDailyInfo.Achievement.AchievementKind)
                {
                    // Adventure-related kinds open the adventure screen.
                    case E_AchievementKind.CharacterMissionCompleteCount:
                    case E_AchievementKind.NPCMissionCompleteCount:
                    case E_AchievementKind.EventLotteryCount:
                        MainGameBasePanel.Instance.OnButtonAdentureClicked();
                        break;

                    // Battle and quest kinds open the quest screen.
                    case E_AchievementKind.MainStoryMissionCompleteCount:
                    case E_AchievementKind.WinMainBattle:
                    case E_AchievementKind.BattleUseItemCount:
                    case E_AchievementKind.KillEnemyCount:
                    case E_AchievementKind.KillBossCount:
                    case E_AchievementKind.CatWinBattleCount:
                    case E_AchievementKind.DogWinBattleCount:
                        MainGameBasePanel.Instance.OnButtonQuestClicked();
                        break;

                    case E_AchievementKind.WinActivityBattle:
                        MainGameBasePanel.Instance.OnButtonBaseEventClicked();
                        break;

                    case E_AchievementKind.MakeItemCount:
                        MainGameBasePanel.Instance.MixItemLocker.OnClicked();
                        break;

                    case E_AchievementKind.Equip_UpgredeCount:
                    case E_AchievementKind.Equip_EvolveCount:
                        MainGameBasePanel.Instance.EquipReformLocker.OnClicked();
                        break;

                    // If no inspect panel is found, this still breaks and closes the panel.
                    case E_AchievementKind.TeamMemberExChangeCount:
                        InspectPanel panel = CanvasControl.Instance.FindPanel<InspectPanel>();
                        if (panel != null)
                            panel.OnButtonHeadClicked();
                        break;

                    case E_AchievementKind.InteractiveMemberExChangeCount:
                    case E_AchievementKind.InteractiveFitCount:
                    case E_AchievementKind.InteractiveFitCatCount:
                    case E_AchievementKind.InteractiveFitDogCount:
                    case E_AchievementKind.InteractiveGiftCount:
                    case E_AchievementKind.InteractiveCatGiftCount:
                    case E_AchievementKind.InteractiveDogGiftCount:
                    case E_AchievementKind.InteractiveWalkCount:
                    case E_AchievementKind.InteractiveDogWalkCount:
                    case E_AchievementKind.InteractivePlaceHolderCount:
                    case E_AchievementKind.InteractivePlaceHolderCompleteCount:
                        // Without a dock, return skips the delayed close, so this panel stays
                        // open.
                        DockPanel dockPanel = CanvasControl.Instance.FindPanel<DockPanel>();
                        if (dockPanel == null)
                            return;
                        dockPanel.OnButtonToRightRoomClicked();
                        break;

                    // This kind and any unlisted kind return without closing.
                    case E_AchievementKind.DailyAchimentFinishedCount:
                    default:
                        return;
                }

                // Closes after the navigation call; the delay is in DelayClosePanel.
                StartCoroutine(DelayClosePanel());
            }
        }

        public void OnCloseButtonClicked()
        {
            // ---------- 播放聲音 ----------
            UIAudioHelper.Play(eAudioType.Cancel);
            // ---------- 播放聲音 ----------

            ClosePanel();
        }

        private IEnumerator DelayClosePanel()
        {
            // Waits 0.3 seconds of scaled time before closing.
            yield return new WaitForSeconds(0.3f);
            ClosePanel();
        }
    }
}
