/*
 * Shows one achievement row and claims its reward. The refresh method combines the static
 * achievement table entry with the player's saved progress flag. From these it sets the texts, the
 * progress slider, the reward icon, and whether the claim button or the completed mark is visible.
 * Status is stored on the row, so SortOrder can rank rows once they are refreshed. Claiming sends
 * the achievement ID and kind to the server. On success it applies the reward, marks the saved
 * flag as status 2, and refreshes the dock's achievement tips. On failure it reloads the flags
 * instead. In both cases the optional callback runs last.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using enums;
using ZalviMex.NetworkData;

namespace UGui
{
    public class GeneralAchievementInfo : BaseChildComponent
    {
        public Text AchievementDesc;
        public Text AchievementTitle;
        public Text ProcessStepText;
        public Text ProcessStepTitle;
        public Button GotAchievementButton;

        public int AchievementID;
        public int MaxValue;
        public int CurrentValue;
        public int Status;

        public Text GiftCount;
        public Slider SliderStep;
        public Image CompleteImage;
        public GeneralIcon Icon;

        /// <summary>
        /// Gives a sort key from Status. Status 1 becomes 2, status 2 becomes 0, and any other
        /// status becomes 1. Status 2 is the state that shows the completed mark.
        /// </summary>
        public int SortOrder
        {
            get
            {
                if (Status == 1)
                {
                    return 2;
                }
                else if (Status == 2)
                {
                    return 0;
                }
                return 1;
            }
        }

        public void RefreshGeneralAchievementInfo(int tmpAchievementID)
        {
            AchievementID = tmpAchievementID;
            baseAchievement Table = ManagerData.GameData.GetAchievement(AchievementID);

            unitAchievement Data = ManagerSave.Flags.AchievementFlags.Find((x) => x.DataID == AchievementID);
            // With no saved flag, the achievement counts as status 0 with progress 0. Its claim
            // button stays shown but is not interactable.
            if (Data != null)
            {
                Status = Data.Status;
            }
            else
            {
                Status = 0;
            }

            AchievementDesc.text = Table.Description;
            AchievementTitle.text = Table.Name;

            MaxValue = Table.MaxValue;

            if (Data != null)
            {
                CurrentValue = Data.CurrentValue;
                // The division is done in float, so 3 out of 10 sets the slider to 0.3. A MaxValue
                // of 0 gives a non-finite value instead of throwing.
                SliderStep.value = CurrentValue * 1.0f / MaxValue;
            }
            else
            {
                CurrentValue = 0;
                SliderStep.value = 0;
            }

            ProcessStepText.text = CurrentValue.ToString() + " / " + MaxValue.ToString();

            Icon.Refresh(new OwnerKindData(Table.Gift));
            UIHelper.SetText(GiftCount, "x" + Table.GiftValue.ToString());

            // Any saved status above 0 enables the button. Status 2 then swaps the button for the
            // completed mark just below.
            UIHelper.SetInteractable(GotAchievementButton, (Data != null && Data.Status > 0));
            if (Data != null && Data.Status == 2)
            {
                UIHelper.SetActive(CompleteImage, true);
                UIHelper.SetActive(GotAchievementButton, false);
            }
            else
            {
                UIHelper.SetActive(CompleteImage, false);
                UIHelper.SetActive(GotAchievementButton, true);
            }

            // Registers this row as its own data through the base component. Other code that reads
            // the data, such as SortOrder, then sees the values set above.
            SetData(this);
        }

        /// <summary>
        /// Needs AchievementID from an earlier refresh, because both the table lookup and the
        /// request use it.
        /// </summary>
        public void GetAchiGift(Action _onFinished = null)
        {
            baseAchievement ach = ManagerData.GameData.GetAchievement(AchievementID);

            JSONObject SendData = new JSONObject();
            SendData.AddField("achiid", AchievementID);
            SendData.AddField("kind", (int)ach.AchievementKind);

            ManagerConnect.Revision.DoGetAchiGift(SendData, _callback =>
            {
                string title = LocalizeManager.Instance.GetMessage("Button_Achievement");
                bool flag = ManagerInfo.ServerCallbackCheck(title, _callback, null);
                // When the server check fails, the flags are reloaded from the server. The
                // caller's callback waits for that reload, and the local reward and status steps
                // below are skipped.
                if (!flag)
                {
                    ManagerSave.Flags.RefreshAchiFlags(() =>
                    {
                        if (_onFinished != null)
                        {
                            _onFinished();
                        }
                    });
                    return;
                }

                unitPlayer player = ManagerSave.Player;
                JSONObject Reward = _callback["reward"];

                RewardData rewarddata = player.UpdateReward(Reward, new LogParam()
                {
                    Event = string.Empty,
                    Action = "Achievement",
                    Label = string.Empty,
                    Value = 0
                });

                if (rewarddata != null)
                {
                    var rewardpanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                    if (rewardpanel != null)
                    {
                        rewardpanel.Refresh(rewarddata);
                    }
                }

                // The saved flag is set to 2 on the client right away, so a later refresh shows
                // the completed mark without another fetch.
                unitAchievement data = ManagerSave.Flags.GetAchievement(AchievementID);
                if (data != null)
                {
                    data.Status = 2;
                }
                var dock = CanvasControl.Instance.FindPanel<DockPanel>();
                if (dock != null)
                {
                    dock.RefreshAchievementTips();
                }

                if (_onFinished != null)
                {
                    _onFinished();
                }
            });
        }

        /// <summary>
        /// Every notify tip named "achievement" starts its own flag reload. Each reload refreshes
        /// the dock tips when it finishes, so two matching tips cause two reloads.
        /// </summary>
        void RefreshAchiData()
        {
            int ncount = ManagerSave.Player.NotifyTips.Count;

            for (int ni = 0; ni < ncount; ni++)
            {
                if (ManagerSave.Player.NotifyTips[ni].FunctionName.Equals("achievement"))
                {
                    ManagerSave.Flags.RefreshAchiFlags(() =>
                    {
                        var dock = CanvasControl.Instance.FindPanel<DockPanel>();
                        if (dock != null)
                        {
                            dock.RefreshAchievementTips();
                        }
                    });
                }
            }
        }
    }
}
