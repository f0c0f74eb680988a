/*
 * Shows tracked quests by page and can send the player to a quest's map. Opening the panel
 * disables the first main-board page button and fades it, and each page switch refreshes the
 * tracker with a page-specific value. Clicking a tracked quest hides the panel and works out which
 * scenery the mission needs now. It then either reports that the player is already there or
 * changes scene and stores a teleport id.
 */
using System;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GameQuestHintPanel : BaseZalviMexPanel
    {
        public enum eQuestHitPage
        {
            CharacterExploreQuest = 0,
            MainStoryQuest = 1,
            CharacterQuest = 2,
            NPCQuest = 3,
        }

        public const string Name = "UGuiPrefabs/GameQuestHintPanel";

        public QuestTrackerPage TrackPage;
        public Text EmptyInfoText;

        public eQuestHitPage CurrentPage { get; protected set; }

        /// <summary>
        /// Turns the button off and makes it non-interactable, then dims the button, its image and
        /// its text to 30% alpha while keeping their colors.
        /// </summary>
        public override void AfterOpen()
        {
            MainBoardUi.PageButtons[0].Toggle(false);
            MainBoardUi.PageButtons[0].ButtonPage.interactable = false;
            var tmpcolor = MainBoardUi.PageButtons[0].ButtonPage.image.color;
            MainBoardUi.PageButtons[0].ButtonPage.image.color = new Color(tmpcolor.r, tmpcolor.g , tmpcolor.b , 0.3f);
            tmpcolor = MainBoardUi.PageButtons[0].ImagePage.color;
            MainBoardUi.PageButtons[0].ImagePage.color = new Color(tmpcolor.r , tmpcolor.g , tmpcolor.b , 0.3f);
            tmpcolor = MainBoardUi.PageButtons[0].TextPage.color;
            MainBoardUi.PageButtons[0].TextPage.color = new Color(tmpcolor.r , tmpcolor.g , tmpcolor.b , 0.3f);
        }


        protected override void OnStart()
        {
            UIHelper.SetText(EmptyInfoText, LocalizeManager.Instance.GetMessage("GameQuestHintPanel_EmptyTackerInfo"));
        }

        protected override void OnPageShow(int inPageIndex)
        {
            if (CurrentPage != (eQuestHitPage)inPageIndex)
            {
                CurrentPage = (eQuestHitPage)inPageIndex;
            }

            // The tracker value runs opposite to the enum: page 0 refreshes with 4 and page 3 with
            // 1. Indexes outside 0-3 refresh nothing.
            switch (CurrentPage)
            {
                case eQuestHitPage.NPCQuest:
                    TrackPage.Refresh(1);
                    break;
                case eQuestHitPage.CharacterQuest:
                    TrackPage.Refresh(2);
                    break;
                case eQuestHitPage.MainStoryQuest:
                    TrackPage.Refresh(3);
                    break;
                case eQuestHitPage.CharacterExploreQuest:
                    TrackPage.Refresh(4);
                    break;
                default:
                    break;
            }
        }

        public void OnQuestTrackButtonClick(GeneralQuestTackerInfo questtrackinfo)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            baseMission missiondata = ManagerData.GameData.GetMission(questtrackinfo.MissionID);
            // Missions with an empty SceneryID do nothing beyond the click sound.
            if(false == missiondata.SceneryID.Equals(string.Empty))
            {
                // 傳送地圖之前先關掉任務追蹤畫面
                CanvasControl.Instance.HidePanel<GameQuestHintPanel>();

                // 進來先判斷是不是在現在地圖場景 , 不是的話才呼叫傳送行為
                var currentscenery = (GameObject.Find("EventManager") == null || GameObject.Find("EventManager").GetComponent<EventManager>() == null) ? string.Empty : GameObject.Find("EventManager").GetComponent<EventManager>()._SceneryName;
                unitMission tmpMission = ManagerSave.Flags.MissionFlags.Find(x => x.ID == questtrackinfo.MissionID);
                // While the mission count is below the requested count, the target is
                // ProcessingSceneryID; otherwise it is SceneryID. A count of 2 of 5 picks
                // ProcessingSceneryID, and 5 of 5 picks SceneryID.
                var tmpscenery = tmpMission.MissionCount < missiondata.MissionRequestCount ? missiondata.ProcessingSceneryID : missiondata.SceneryID;
                if (currentscenery == tmpscenery)
                {
                    ClosePanel();

                    MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Tips, "GameQuestHintPanel_AtCurrentMap");
                }
                else
                {
                    // The panel is already hidden at this point, so a locked map leaves only the
                    // lock message on screen.
                    if (SystemSwitchHelper.IsLock(eSystemSwitchType.TunTownMap))
                    {
                        SystemSwitchHelper.ShowLockMessage();
                        return;
                    }
                    ManagerMain.GameMain.ChangeEventScene(tmpscenery, (ret) =>
                    {
                        if (ret)
                        {
                            // The teleport id uses the same count rule as the scenery choice and
                            // is saved only when the scene change reports success.
                            int sceneryid = tmpMission.MissionCount < missiondata.MissionRequestCount ? missiondata.ProcessTeleportId : missiondata.FinishTeleportId;
                            Singleton<TeleportSingleton>.Instance.SaveTeleportId(sceneryid);
                        }
                    });
                }
            }
        }
    }
}
