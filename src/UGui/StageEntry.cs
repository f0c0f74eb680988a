/*
 * Draws one stage node on a battle chapter map for a given event and difficulty. Refresh first
 * resets the node, then shows the stars from the saved battle flag, the name, the reward icon and
 * the star icon kinds. It then decides through IsBattleOpen whether the stage is playable, and
 * SetButtonStatu shows or dims the node. Opening a stage can also claim the map's focus and move
 * Panel.AndyRenderer under this node. SetBossStage must be called before Refresh for the finished
 * image to survive the reset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class StageEntry : MonoBehaviour
    {
        public Image CircleImage;

        public Image FinishedImage;

        public EnumIcon FinishedStar1;

        public EnumIcon FinishedStar2;

        public EnumIcon FinishedStar3;

        public Text StageBattleName;

        public Button StageButton;

        public baseEvent StageEvent;

        public MainBattlePage MBP;

        /// <summary>
        /// Set by SetBossStage; when true, ResetStageEntryStatus leaves the finished image's active
        /// state alone.
        /// </summary>
        bool bBoss;
        public BattleMenuNewPanel Panel;
        public MainBattleStageUI MainBattleStage;
        public StageEntryHandler ParentsHandlder;
        public Image StageLine;

        public GeneralIcon RewardGeneralIcon;

        public Image ImageChest;

        public void Refresh(baseEvent inEvent,eBattleDifficulty inType)
        {
            StageEvent = inEvent;
            // Resetting hides the stars, the button and, for non-boss stages, the finished image,
            // so a node reused for another event starts hidden before the code below shows what
            // applies.
            ResetStageEntryStatus();
            unitBattle curEventBattle = ManagerData.GameData.GetNewBattleData(inEvent.BattleID);
            if (ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, inType))
            {
                var flag = ManagerSave.Flags.GetBattleFlag(inEvent.BattleID, inType);
                FinishedImage.gameObject.SetActive(true);
                SetBattleStar(flag);
            }
            // A battle Id of 0 is treated as no battle data, and the name is left blank.
            if (curEventBattle.Id != 0)
            {
                UIHelper.SetText(StageBattleName,curEventBattle.Name);
            }
            else
            {
                UIHelper.SetText(StageBattleName, string.Empty);
            }
            // The line is made fully opaque for every chapter except "1"; the chapter index is
            // compared as a string.
            if (StageLine && !StageEvent.CharterIndex.Equals("1"))
            {
                StageLine.color = new Color(StageLine.color.r, StageLine.color.g, StageLine.color.b, 1);
            }

            chickRewardImage(inEvent, inType);

            // All three star icons take the difficulty as their enum index.
            UIHelper.SetEnum(FinishedStar1, (int)inType);
            UIHelper.SetEnum(FinishedStar2, (int)inType);
            UIHelper.SetEnum(FinishedStar3, (int)inType);

            IsBattleOpen(inEvent, inType);
        }

        private void IsBattleOpen(baseEvent inEvent, eBattleDifficulty inType)
        {
            // Above Normal, the stage's battle info must be enabled. Stage 1 is then open; a later
            // stage opens only if the nearest earlier stage in the same chapter with a nonzero
            // BattleID was cleared at this difficulty. For example, stage 4 opens when stage 3 has
            // BattleID 0 and stage 2 is cleared. If every earlier stage has BattleID 0, the loop
            // reaches i = 0 and opens the stage.
            if (inType != eBattleDifficulty.Normal)
            {
                unitBattleInfo nextStageBattleInfo = ManagerData.GameData.GetNewBattleInfo(inEvent.BattleID, inType);
                if (nextStageBattleInfo.Enable)
                {
                    if (inEvent.nStageIndex == 1)
                    {
                        SetButtonStatu(true);
                    }
                    else
                    {
                        int curChapter;
                        // A chapter index that is not a number, or a stage index below 1, keeps
                        // the stage locked.
                        if (int.TryParse(inEvent.CharterIndex, out curChapter) && inEvent.nStageIndex > 1)
                        {
                            baseEvent preBaseEvent;
                            preBaseEvent = new baseEvent();
                            for (int i = inEvent.nStageIndex - 1; i >= 0; i--)
                            {
                                if (i > 0)
                                {
                                    preBaseEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(curChapter, i);
                                    if (preBaseEvent.BattleID == 0) continue;
                                    SetButtonStatu( ManagerSave.Flags.HasBattleFlag(preBaseEvent.BattleID, inType));
                                    break;
                                }
                                else
                                {
                                    SetButtonStatu(true);
                                }
                            }
                        }
                        else
                        {
                            SetButtonStatu(false);
                        }
                    }
                }
                else
                {
                    SetButtonStatu(false);
                }
            }
            //普通
            else
            {
                // On Normal, a stage is open once it is cleared or its pre-condition passes. An
                // event with no battle (BattleID 0) opens once its MarkFinishedMissionID appears
                // among the mission flags.
                if (ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, inType) || Util.EventHelper.CheckEventPreCondition(inEvent)) 
                {
                    SetButtonStatu(true);
                }
                else if (inEvent.BattleID == 0)
                {
                    var userMissions = ManagerSave.Flags.MissionFlags.Find(x => x.ID == inEvent.MarkFinishedMissionID);
                    SetButtonStatu(userMissions != null ? true : false);
                }
                else
                {
                    SetButtonStatu(false);
                }
            }
        }

        /// <summary>
        /// Opening shows the button at full alpha. Locking only dims the node to 0.3 alpha, because
        /// the reset has already hidden the button. The first stage opened while FocusStage is null
        /// claims the focus. AndyRenderer moves under a node only when that node's handler holds
        /// the focus, and it keeps its local transform.
        /// </summary>
        void SetButtonStatu(bool inShow)
        {
            if (inShow) 
            {
                this.StageButton.gameObject.SetActive(true);
                this.CircleImage.color = new Color(CircleImage.color.r, CircleImage.color.g, CircleImage.color.b, 1);
                this.StageBattleName.color = new Color(StageBattleName.color.r, StageBattleName.color.g, StageBattleName.color.b, 1);
                this.FinishedImage.color = new Color(FinishedImage.color.r, FinishedImage.color.g, FinishedImage.color.b, 1);
                if (MainBattleStage != null)
                {
                    if(MainBattleStage.FocusStage == null)
                    {
                        MainBattleStage.FocusStage = ParentsHandlder;
                        Panel.AndyRenderer.transform.gameObject.SetActive(true);
                        Panel.AndyRenderer.transform.SetParent(this.transform, false);
                    }
                    else if(MainBattleStage.FocusStage == ParentsHandlder)
                    {
                        Panel.AndyRenderer.transform.gameObject.SetActive(true);
                        Panel.AndyRenderer.transform.SetParent(this.transform, false);
                    }
                }
            }
            else
            {
                this.CircleImage.color = new Color(CircleImage.color.r, CircleImage.color.g, CircleImage.color.b, 0.3f);
                this.StageBattleName.color = new Color(StageBattleName.color.r, StageBattleName.color.g, StageBattleName.color.b, 0.3f);
                this.FinishedImage.color = new Color(FinishedImage.color.r, FinishedImage.color.g, FinishedImage.color.b, 0.3f);
            }
        }

        private void chickRewardImage(baseEvent inEvent, eBattleDifficulty inType)
        {
            // The reward icon is hidden above Normal or once the battle is cleared. A character
            // reward stays hidden after its mission flag has a nonzero ID and Step 1; until then a
            // chest is shown without the kind background. Any other reward is shown only when
            // FinalEvent names an existing Gift event.
            if(inType != eBattleDifficulty.Normal || ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, inType))
            {
                UIHelper.SetActive(RewardGeneralIcon, false);
            }
            else if (inEvent.ActivityReward == ActivityRewardImage.Character)
            {
                var userMissions = ManagerSave.Flags.MissionFlags.Find(x => x.ID == inEvent.MarkFinishedMissionID);

                if (userMissions != null && userMissions.ID != 0 && userMissions.Step == 1)
                {
                    UIHelper.SetActive(RewardGeneralIcon, false);
                }
                else
                {
                    UIHelper.SetActive(RewardGeneralIcon, true);
                    UIHelper.SetActive(ImageChest, true);
                    UIHelper.SetActive(RewardGeneralIcon.EnumKindBg, false);
                }
            }
            else
            {
                var rewardEvent = ManagerData.GameData.GetEvent(inEvent.FinalEvent);
                if (rewardEvent.ID != 0 && rewardEvent.Kind == E_EventKind.Gift)
                {
                    UIHelper.SetActive(RewardGeneralIcon, true);
                    UIHelper.SetActive(ImageChest, false);
                    UIHelper.SetActive(RewardGeneralIcon.EnumKindBg, true);
                    OwnerKindData data = new OwnerKindData(rewardEvent.Gift);
                    RewardGeneralIcon.Refresh(data);
                }
                else
                {
                    UIHelper.SetActive(RewardGeneralIcon, false);
                }
            }
        }

        private void ResetStageEntryStatus()
        {
            if(!bBoss)
            {
                this.FinishedImage.gameObject.SetActive(false);
            }
                
            this.FinishedStar1.gameObject.SetActive(false);
            this.FinishedStar2.gameObject.SetActive(false);
            this.FinishedStar3.gameObject.SetActive(false);
            this.StageButton.gameObject.SetActive(false);


            
        }

        private void SetBattleStar(BattleFlag flag)
        {
            // A flag with no star array is initialised first. Entries 0 to 2 turn on the matching
            // star, and any further entries are ignored.
            if(flag.BattleStarArray == null)
            {
                flag.Init();
            }
            var battleArray = flag.BattleStarArray;
            for(int i = 0; i < battleArray.Length; ++i)
            {
                if(battleArray[i])
                {
                    switch(i)
                    {
                       case 0:
                            FinishedStar1.gameObject.SetActive(true);
                            break;
                      case 1:
                            FinishedStar2.gameObject.SetActive(true);
                            break;
                        case 2:
                            FinishedStar3.gameObject.SetActive(true);
                            break;
                    }
                }
            }

        }
        /// <summary>
        /// Takes effect at the next Refresh, where the reset keeps the finished image's state.
        /// </summary>
        public void SetBossStage()
        {
            bBoss = true;
        }

       
    }

}
