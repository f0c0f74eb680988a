/*
 * Displays one daily achievement row and claims its gift. RefreshInfo copies progress, gift, texts
 * and button states from a unitAchievement and keeps it in Achievement. GetAchiGift sends a claim
 * for that stored achievement. In the server callback it applies rewards, marks the row done and
 * calls _onFinished. Status 0, 1 and 2 drive which buttons show, and 2 is drawn as complete.
 */
using System;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class DailyInfo : BaseChildComponent
    {
        public Text AchievementDesc;
        public Text AchievementTitle;

        public Text ProcessStepText;
        public Text ProcessStepTitle;
        public Text GetText;
        public Button GotAchievementButton;
        public Button GotoAchievementButton;
        public int CurrentValue;
        public int Status;

        public Text GiftCount;
        public Slider SliderStep;
        public Image CompleteImage;
        public GeneralIcon Icon;

        /// <summary>
        /// Set only by RefreshInfo, and GetAchiGift reads it, so RefreshInfo must run first.
        /// </summary>
        public unitAchievement Achievement { get; private set; }

        public virtual void RefreshInfo(unitAchievement inAchievement)
        {
            Data = Achievement = inAchievement;
            // Guards against a zero maximum; e.g. 3 of 5 gives 0.6, and MaxValue 0 gives 0.
            SliderStep.value = inAchievement.MaxValue > 0 ? (float)inAchievement.CurrentValue / (float)inAchievement.MaxValue : 0;
            ProcessStepText.text = inAchievement.CurrentValue.ToString() + " / " + inAchievement.MaxValue.ToString();

            Icon.Refresh(new OwnerKindData(inAchievement.Info.Gift));

            UIHelper.SetText(AchievementDesc, inAchievement.Description);
            UIHelper.SetText(AchievementTitle, inAchievement.Name);
            UIHelper.SetText(GiftCount, "x" + inAchievement.GiftValue.ToString());

            // The complete mark shows only for Status 2.
            UIHelper.SetActive(CompleteImage, inAchievement.Status == 2);

            // Claiming is allowed only at Status 1.
            bool isGetActive = inAchievement.Status == 1;
            // For the finished-count kind, the claim button stays visible (greyed until claimable)
            // until claimed, and the goto button never shows.
            if (Achievement.AchievementKind == E_AchievementKind.DailyAchimentFinishedCount)
            {
                UIHelper.SetActive(GotAchievementButton, inAchievement.Status != 2);
                UIHelper.SetInteractable(GotAchievementButton, isGetActive);
                UIHelper.SetActive(GotoAchievementButton, false);
            }
            else
            {
                // For other kinds, the claim button appears only when claimable, and goto only
                // while Status is 0.
                UIHelper.SetActive(GotAchievementButton, isGetActive);
                UIHelper.SetInteractable(GotAchievementButton, isGetActive);
                UIHelper.SetActive(GotoAchievementButton, inAchievement.Status == 0);
            }
        }

        public void GetAchiGift(Action _onFinished = null)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            JSONObject requestData = new JSONObject();
            requestData.AddField("achiid", Achievement.DataID);
            // The kind is sent as its integer value.
            requestData.AddField("kind", (int)Achievement.AchievementKind);

            ManagerConnect.Revision.DoGetAchiGift(requestData, delegate (JSONObject _callback)
            {
                string serverCallBackString = LocalizeManager.Instance.GetMessage("Button_Achievement");
                // On a failed check, achievement flags are refreshed and _onFinished still runs,
                // so the caller redraws in both cases.
                if (ManagerInfo.ServerCallbackCheck(serverCallBackString, _callback) == false)
                {
                    ManagerSave.Flags.RefreshAchiFlags(() =>
                    {
                        if (_onFinished != null)
                            _onFinished();
                    });
                    return;
                }

                unitPlayer player = ManagerSave.Player;
                JSONObject jsonAwards = _callback["reward"];

                LogParam logParam = new LogParam()
                {
                    Event = string.Empty,
                    Action = "Achievement",
                    Label = string.Empty,
                    Value = 0,
                };
                // Applies the rewards to the player with "Achievement" as the log action; a null
                // result means no reward panel is shown.
                ZalviMex.NetworkData.RewardData Awards = player.UpdateReward(jsonAwards, logParam);

                if (Awards != null)
                {
                    RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                    if (panel != null)
                        panel.Refresh(Awards);
                }

                // 將自身的狀態改為完成。
                if (Achievement != null)
                    Achievement.Status = 2;

                // Updates the dock's achievement tips after the local status change above.
                DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
                if (dock != null)
                    dock.RefreshAchievementTips();

                // Runs after the reward panel is opened and the status is updated.
                if (_onFinished != null)
                    _onFinished();
            });
        }
    }
}
