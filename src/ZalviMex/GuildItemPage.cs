/*
 * Runs the guild product tab: a grid of product icons, today's reward icons, an invest button for
 * the focused product and a button that collects the daily reward. Refresh empties the lists,
 * disables both buttons and fetches the product list. The request's callback builds the icons and
 * sets the buttons again. While a button is unavailable, a TimerUI countdown calls RenewRewardTip
 * or RenewInvest again when the saved reward or invest time arrives. Investing refreshes the
 * products without the init flag, so the icons animate their experience gain.
 */
#region Include
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;
#endregion Include

namespace ZalviMex
{
    public class GuildItemPage : MonoBehaviour
    {
        public GameObject Container;
        public GuildItemIcon ItemIcon;
        public GameObject RewardContainer;
        public GeneralIcon RewardIcon;
        public Button InvestButton;
        public Button RewardButton;
        public ScrollRectRefreshEffect ScrollEffect;

        public TimerUI RewardTimer;
        public TimerUI InvestTimer;
        public Text RewardText;
        public Text InvestText;

        #region 成員變數

        /// <summary>
        /// Icons holds the product icons in the same order as the guild item data; Rewards holds
        /// one icon per entry of today's list.
        /// </summary>
        protected List<GuildItemIcon> Icons; protected List<GeneralIcon> Rewards;
        protected GuildItemIcon mFocusIcon;
        /// <summary>
        /// Setting it marks only the matching icon as focused and clears all the others; setting
        /// null clears every icon.
        /// </summary>
        protected GuildItemIcon FocusIcon
        {
            set
            {
                mFocusIcon = value;
                if(Icons != null)
                {
                    for (int i = 0; i < Icons.Count; i++)
                    {
                        Icons[i].Focus = mFocusIcon == Icons[i];
                    }
                }
            }

            get
            {
                return mFocusIcon; 
            }
        }
        #endregion
        #region UI物件實作區域
        public void Refresh()
        {
            HideList();
            UIHelper.SetInteractable(InvestButton, false);
            UIHelper.SetInteractable(RewardButton, false);
            UIHelper.SetText(RewardText, string.Empty);
            UIHelper.SetText(InvestText, string.Empty);

            ManagerConnect.Guild.RequestProductList((bool ret , ResponseGetProduct response) =>
            {
                // On failure the lists stay empty and both buttons stay disabled.
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }
                
                // Passing true marks the initial load, so the icons skip their gain effects and
                // the scroll effect replays.
                RefreshProduct(true);
                RefreshReward(response);
                RenewRewardTip();
            });
        }
        #endregion
        #region 事件區域
        public void OnButtonInvestClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (FocusIcon == null)
            {
                return;
            }

            var temp = CanvasControl.Instance.ShowPanel<InvestPanel>("UGuiPrefabs/InvestPanel");
            if (temp == null)
            {
                return;
            }

            // The callback runs after the invest panel finishes; on success the products are
            // redrawn with bInit false so the gain animates.
            temp.Refresh(FocusIcon.Data.Id, (ret, response) =>
            {
                if (!ret)
                {
                    return;
                }
                
                RefreshProduct(false);
            });
        }

        public void OnButtonGetTodayRewardClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            ManagerConnect.Guild.RequestTodayReward(inJson =>
            {
                // ServerCallbackCheck checks the raw JSON; when it fails, the button state is left
                // as it was.
                if (!ManagerInfo.ServerCallbackCheck("RequestTodayReward", inJson))
                {
                    return;
                }
                EventHelper.GetRewardAndShowPanel(inJson, "GuildReward");
                RenewRewardTip();
                NotifyTodayRewradEvent();
                // Logs the number of reward icons, or an empty string if none were built.
                GuildHelper.GALog("GetTodayReward", Rewards != null ? Rewards.Count.ToString() : string.Empty, 0);
            }
            );
        }

        public void OnButtonGuildItemClicked(GuildItemIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            RefreshFocusIcon(inIcon);
        }
        #endregion

        #region 功能函數

        protected void RefreshFocusIcon(GuildItemIcon inIcon)
        {
            FocusIcon = inIcon;
            RenewInvest();
        }

        protected void RefreshProduct(bool bInit)
        {
            var itemList = ManagerData.GameData.GetGuildItemData();
            // The icon count follows the item data count, and icon i shows item i.
            Icons = Container.GetComponentsInChildren(ItemIcon, itemList.Count);
            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].Refresh(itemList[i], bInit);
            }

            // An existing focus is applied again so the invest button reflects the new level;
            // otherwise the first icon gets the focus.
            if (FocusIcon != null)
            {
                RefreshFocusIcon(FocusIcon);
            }
            else if (Icons.Count > 0)
            {
                RefreshFocusIcon(Icons[0]);
            }

            if (ScrollEffect != null && bInit)
            {
                ScrollEffect.Refresh();
            }
        }

        protected void RefreshReward(ResponseGetProduct inList )
        {
            var rewardList = inList.today_list;
            if (rewardList != null)
            {
                Rewards = RewardContainer.GetComponentsInChildren(RewardIcon, rewardList.Count);
                for (int i = 0; i < Rewards.Count; i++)
                {
                    // A product id with no matching item gives 0, and that reward icon is left as
                    // it was.
                    var itemId = ManagerData.GameData.GetGuildItemIdByProduct(rewardList[i].id);
                    if (itemId == 0)
                    {
                        continue;
                    }

                    unitItem itemData = new unitItem();
                    itemData.Item_SetInfo(itemId);
                    itemData.OwnerCount = rewardList[i].count;
                    Rewards[i].Refresh(itemData);
                }
            }
        }

        public void RenewRewardTip()
        {
            // Collecting needs both the saved reward flag and at least one reward icon.
            bool valid = ManagerSave.Player.GuildInfo.CanGetReward && Rewards != null && Rewards.Count > 0;
            UIHelper.SetInteractable(RewardButton, valid);
            if (!valid)
            {
                if (RewardTimer != null)
                {
                    // While collecting is unavailable, the timer counts down to RewardTime and
                    // calls this method again at the end.
                    RewardTimer.SetCountdownDateTime(ManagerSave.Player.GuildInfo.RewardTime, RenewRewardTip);
                }
                UIHelper.SetText(RewardText, string.Empty);
            }
            else
            {
                if (RewardTimer != null)
                {
                    // Stopping the timer's coroutines cancels any pending countdown callback.
                    RewardTimer.StopAllCoroutines();
                }
                UIHelper.SetText(RewardText, LocalizeManager.Instance.GetMessage("Button_MailGet"));
                NotifyTodayRewradEvent();
            }
        }

        private void NotifyTodayRewradEvent()
        {
            // Sends an empty RenewData under the key GuildRewardTime through RenewManager.
            FrameworkManager.GetFramework<RenewManager>().SendRenewData("GuildRewardTime", new RenewData());
        }

        public void RenewInvest()
        {
            if(FocusIcon == null)
            {
                return;
            }

            // A product at max level can't take investment, but the label still shows the invest
            // text.
            if (FocusIcon.IsMaxlevel)
            {
                UIHelper.SetInteractable(InvestButton, false);
                UIHelper.SetText(InvestText, LocalizeManager.Instance.GetMessage("GuildPanel_Invest"));
                return;
            }

            var time = ManagerSave.Player.GuildInfo.InvestTime;
            // Investing opens only after the current time passes InvestTime; until then the
            // countdown calls this method again at that time.
            bool inValid = DateTimeHelper.DateTimeNow > time;
            UIHelper.SetInteractable(InvestButton, inValid);
            
            if (!inValid)
            {
                if(InvestTimer != null)
                {
                    InvestTimer.SetCountdownDateTime(ManagerSave.Player.GuildInfo.InvestTime, RenewInvest);
                }
                UIHelper.SetText(InvestText, string.Empty);
            }
            else
            {
                if (InvestTimer != null)
                {
                    InvestTimer.StopAllCoroutines();
                }
                UIHelper.SetText(InvestText, LocalizeManager.Instance.GetMessage("GuildPanel_Invest"));
     
            }
        }

        private void HideList()
        {
            // Asking each container for zero icons empties both lists before the server answers.
            Icons = Container.GetComponentsInChildren(ItemIcon, 0);
            Rewards = RewardContainer.GetComponentsInChildren(RewardIcon, 0);
        }
        #endregion
    }
}
