/*
 * Shop view for buying a general product. Refresh shows the player's currency and the price, picks
 * either the multi-item list or the single-item icon by goods count, then applies daily purchase
 * limits. Buying sends a shop request and closes the panel either way. AfterClose opens the reward
 * popup when a reward came back, then reports to the caller whether one did.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ShopGoodsPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ShopGoodsPanel";

        public Text TextPlayerHave;
        public Text TextPrice;
        public TextColor TextColorPrice;
        public EnumIcon IconPlayerHave;
        public EnumIcon IconPrice;
        public ShopGoodIconList IconList;

        public Button ButtonBuy;
        public Button ButtonCancel;

        public Text TitleText;

        public ShopGoodIcon SingleGoodIcon;

        public Text TextLimited;

        private Action<bool> _closeCallback;

        public ShopProduct Data { get; protected set; }
        public ZalviMex.NetworkData.RewardData Reward { get; protected set; }

        public void Refresh(ShopProductIcon inProductIcon, Action<bool> inCloseCallback)
        {
            Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Shop.ToString()
                , eShopAction.ShopGoodsView.ToString(), inProductIcon.Data.Name, 1);

            Data = inProductIcon.Data;
            _closeCallback = inCloseCallback;
            Reward = null;

            var costUi = inProductIcon.CostUi;
            // Provisional, because RefreshLimitedCount runs later and sets interactability again,
            // so its result is the one that stays.
            UIHelper.SetInteractable(ButtonBuy, costUi.IsEnough);

            UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", costUi.PlayerHaveCount));
            UIHelper.SetText(TextPrice, string.Format("{0:N0}", costUi.CostCount));
            UIHelper.SetForceColor(TextColorPrice, !inProductIcon.CostUi.IsEnough);
            if (costUi.UseTicket == true)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(costUi.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPlayerHave.MyImage, true);
                ManagerBundle.GameBundle.GetSpriteAsync(costUi.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPrice.MyImage, true);
            }
            else
            {
                UIHelper.SetEnum(IconPlayerHave, (int)costUi.Param.OriginCostKind);
                UIHelper.SetEnum(IconPrice, (int)costUi.Param.OriginCostKind);
            }
            TitleText.SetText(Data.Name);

            // Exactly one of the two views is shown for one or more goods; with no goods both are
            // hidden.
            UIHelper.SetActive(IconList, (Data.Goods.Count > 1));
            UIHelper.SetActive(SingleGoodIcon, (Data.Goods.Count == 1));

            if(Data.Goods.Count > 1)
            {
                IconList.Refresh(Data);
            }
            else if(Data.Goods.Count == 1)
            {
                SingleGoodIcon.Refresh(Data.Goods[0]);
            }

            RefreshLimitedCount();
        }

        protected void RefreshLimitedCount()
        {
            switch (Data.ShopType)
            {
                // These shop types show no limit text and always leave the buy button
                // interactable.
                case EShopType.Crystal:
                case EShopType.Character:
                case EShopType.Cosplay:
                    UIHelper.SetActive(TextLimited, false);
                    UIHelper.SetInteractable(ButtonBuy, true);
                    break;
                default:
                    switch (Data.LimitedType)
                    {
                        case EShopLimitedType.Day:
                            UIHelper.SetActive(TextLimited, true);
                            var record = ManagerSave.Player.GetValidShopRecord(Data.Id);
                            int limitCount = Data.LimitedCount;
                            if (record != null)
                            {
                                // Remaining purchases, clamped to 0..LimitedCount. A limit of 3
                                // with 2 bought leaves 1, and with 5 bought leaves 0, which colors
                                // the text and disables buying.
                                limitCount = Mathf.Clamp(Data.LimitedCount - record.count, 0, Data.LimitedCount);
                            }
                            // The message key is ShopLimited_ plus the numeric LimitedType,
                            // formatted with the remaining and total counts.
                            var message = LocalizeManager.Instance.GetMessage("ShopLimited_" + (int)Data.LimitedType);
                            UIHelper.SetText(TextLimited, string.Format(message, limitCount, Data.LimitedCount));
                            UIHelper.SetForceColor(TextLimited, (limitCount <= 0));
                            UIHelper.SetInteractable(ButtonBuy, (limitCount > 0));
                            break;
                        default:
                            UIHelper.SetActive(TextLimited, false);
                            UIHelper.SetInteractable(ButtonBuy, true);
                            break;
                    }
                    break;
            }
        }

        public void OnButtonBuyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            ManagerConnect.Shop.RequestShopBuy(Data, (inResult, inResponse) =>
            {
                if (inResult == true)
                {
                    // The reward is kept for AfterClose; on failure it stays null from Refresh.
                    Reward = inResponse.reward;
                }
                DoClosePanel();
            });
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            DoClosePanel();
        }

        /// <summary>
        /// Only closes the panel, because the reward popup and callback are handled in AfterClose.
        /// </summary>
        public void DoClosePanel()
        {
            ClosePanel();
        }

        public override void AfterClose()
        {
            // The reward popup opens before the caller's callback runs.
            if (Reward != null)
            {
                var rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>(RewardPanel.Name);
                rewardPanel.Refresh(Reward);
            }

            if (_closeCallback != null)
            {
                // Reports true only when a reward arrived, and clearing the callback keeps it from
                // running twice.
                _closeCallback(Reward != null);
            }
            _closeCallback = null;
        }
    }
}
