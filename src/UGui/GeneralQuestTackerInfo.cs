/*
 * Fills one quest tracker entry from a mission id. It reads the mission definition and the
 * player's progress record, then shows the name, the description, a "count / required" text and a
 * progress slider. It chooses a label state for the tracker button from the progress step, the
 * mission's scenery and, for missions that finish a Reciprocation event, that event's
 * prerequisites. A finished mission (Step 1) hides the progress and the button and shows the
 * finished image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// 任務追蹤列表小單元
    /// </summary>
    public class GeneralQuestTackerInfo : BaseChildComponent
    {
        public Text QuestDesc;
        public Text QuestTitle;
        public Text ProcessStepText;
        public Text ProcessStepTitle;
        public Button QuestStatusButton;
        public int MissionID;
        public Image CharacterIcon;
        public Image FinishedImage;

        public EnumText TrackerButtonEnumText;
        public Text TrackerButtonText; //不使用此欄位
        public EnumColor ButtonEnumColor; //不使用此欄位

        public Slider SliderStep;

        public void RefreshGeneralQuestTackerInfo(int tmpMissionID)
        {
            MissionID = tmpMissionID;
            var missionData = ManagerData.GameData.GetMission(MissionID);
            // The player's progress record is matched to the definition by mission ID.
            unitMission userMission = ManagerSave.Flags.MissionFlags.Find(x => x.ID == MissionID);

            QuestDesc.text = missionData.Description;
            QuestTitle.text = missionData.Name;

            ProcessStepText.text = userMission.MissionCount + " / " + missionData.MissionRequestCount;

            // Example: 3 of 10 gives 0.3. A count of 0 short-circuits to 0 without dividing, so a
            // required count of 0 does not produce NaN when there is no progress.
            SliderStep.value = userMission.MissionCount == 0 ? 0 : userMission.MissionCount * 1f / missionData.MissionRequestCount;

            // Stores the progress record as this entry's Data.
            Data = userMission;

            // 取得key值
            // 0：可進行－按鈕顯示橘黃字體
            // 1：已完成－按鈕顯示灰色字體，按鈕不可點擊
            // 2：未完成－按鈕顯示灰色字體，按鈕不可點擊
            // 3：關卡進行中－按鈕顯示橘黃字體

            int dataStep = userMission.Step;

            // Step 0 with matching SceneryID and ProcessingSceneryID gives state 3.
            if ((userMission.Step == 0) && missionData.SceneryID.Equals(missionData.ProcessingSceneryID))
            {
                dataStep = 3;
            }
            else
            {

                // An event with ID 0 means no event is finished by this mission, and the step
                // stays as saved. This branch runs for any step other than the one case above, so
                // even a saved Step of 1 can be replaced with 0 or 3.
                baseEvent eventData = ManagerData.GameData.GetEventByFinishedMissionID(tmpMissionID);
                if (eventData.ID != 0)
                {
                    if (eventData.Kind == E_EventKind.Reciprocation)
                    {
                        for (int i = 0; i < eventData.Prerequisites.Length; i++)
                        {
                            // At the first prerequisite whose check returns a negative value, the
                            // state becomes 3 when the two scenery ids match and 0 otherwise, and
                            // the scan stops.
                            if (Util.EventHelper.CheckPrerequisitesCondition(eventData, i) < 0)
                            {
                                if (missionData.SceneryID.Equals(missionData.ProcessingSceneryID))
                                {
                                    dataStep = 3;
                                }
                                else
                                {
                                    dataStep = 0;
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // The chosen state is used as the index for the button's EnumText.
            UIHelper.SetEnum(TrackerButtonEnumText, dataStep);

            ManagerBundle.GameBundle.GetSpriteAsync(missionData.IconID, E_BundleKind.Icon_Characters, CharacterIcon);

            // The visibility switch below uses the saved Step, not the label state chosen above.
            if (userMission.Step == 1)
            {
                QuestStatusButton.interactable = false;
                UIHelper.SetActive(SliderStep, false);
                UIHelper.SetActive(ProcessStepText, false);
                UIHelper.SetActive(SliderStep, false);
                UIHelper.SetActive(FinishedImage, true);
                UIHelper.SetActive(QuestStatusButton, false);
            }
            else
            {
                UIHelper.SetActive(SliderStep, true);
                UIHelper.SetActive(ProcessStepText, true);
                UIHelper.SetActive(SliderStep, true);
                QuestStatusButton.interactable = true;
                UIHelper.SetActive(FinishedImage, false);
                UIHelper.SetActive(QuestStatusButton, true);
            }

        }
    }
}
