/*
 * Drives the shop screen: each shown page is mapped to a shop type, logged to analytics and handed
 * to IconList to build its product tiles, and page buttons of locked shop systems are disabled
 * after opening. Clicking a tile routes it by shop type either to a detail panel, whose true
 * result rebuilds the tiles, or to an in-app purchase. Both purchase paths mute the BGM and show
 * ImageIapCheck until OnIapCheckDone restores them. A close callback passed to Refresh is kept
 * until AfterClose runs it once and clears it.
 */
using System;
using Iap;
using ZalviMex.NetworkData;
using Obrivel;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{ 
    public class ShopPanel : BaseZalviMexPanel 
    {
        /// <summary>
        /// The values double as page indexes: OnPageShow casts the page index to this enum and
        /// AfterOpen indexes PageButtons with it, so their order must match the page buttons'
        /// order.
        /// </summary>
        public enum EShopPage
        {
            Character = 0,
            Cosplay,
            CoinPackage,
            CrystalPackage,
            Crystal
        }

        public const string Name = "UGuiPrefabs/ShopPanel";

        public CountNumberUI CoinNumber;
        public CountNumberUI CrystalNumber;
        
        public ShopProductIconList IconList;
        public Image ImageIapCheck;

        public EShopPage CurrentPage { get; protected set; }

        public EShopType CurrentShop { get { return PageToType(CurrentPage); } }

        /// <summary>
        /// Maps a page to its shop type; a value outside the five pages, such as an index of 7 cast
        /// to EShopPage, falls through to EShopType.None.
        /// </summary>
        public EShopType PageToType(EShopPage inPage)
        {
            switch (inPage)
            {
                case EShopPage.Character:
                    return EShopType.Character;
                case EShopPage.CoinPackage:
                    return EShopType.CoinPackage;
                case EShopPage.CrystalPackage:
                    return EShopType.CrystalPackage;
                case EShopPage.Crystal:
                    return EShopType.Crystal;
                case EShopPage.Cosplay:
                    return EShopType.Cosplay;
            }
            return EShopType.None;
        }

        /// <summary>
        /// Held from Refresh until AfterClose invokes it; a second Refresh before closing replaces
        /// it.
        /// </summary>
        private Action _closeCallback;

		public override void BeforeOpen()
		{

		}

		/// <summary>
		/// Each locked shop system has its page button toggled off and made non-interactable, so
		/// that page cannot be switched to; buttons of unlocked systems are left as they are.
		/// </summary>
		public override void AfterOpen()
		{
		    // キャラ
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCharacter))
            {
                MainBoardUi.PageButtons[(int)EShopPage.Character].Toggle(false);
                MainBoardUi.PageButtons[(int)EShopPage.Character].ButtonPage.interactable = false;
            }

		    // コスプレ
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCosplay))
            {
                MainBoardUi.PageButtons[(int)EShopPage.Cosplay].Toggle(false);
                MainBoardUi.PageButtons[(int)EShopPage.Cosplay].ButtonPage.interactable = false;
            }

            // コインパック
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCoinPackage))
            {
                MainBoardUi.PageButtons[(int)EShopPage.CoinPackage].Toggle(false);
                MainBoardUi.PageButtons[(int)EShopPage.CoinPackage].ButtonPage.interactable = false;
            }

            // 宝石パック
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCrystalPackage))
            {
                MainBoardUi.PageButtons[(int)EShopPage.CrystalPackage].Toggle(false);
                MainBoardUi.PageButtons[(int)EShopPage.CrystalPackage].ButtonPage.interactable = false;
            }

            // 宝石
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCrystal))
            {
                MainBoardUi.PageButtons[(int)EShopPage.Crystal].Toggle(false);
                MainBoardUi.PageButtons[(int)EShopPage.Crystal].ButtonPage.interactable = false;
            }
        }
        
        /// <summary>
        /// Stores the callback first, then selects the page through the base panel's
        /// SetDefaultPage.
        /// </summary>
        public void Refresh(EShopPage inPage, Action inCloseCallback = null)
        {
            _closeCallback = inCloseCallback;
            SetDefaultPage((int)inPage);
        }

        protected override void OnPageShow(int inPageIndex)
        {
            // The index is cast without a range check, so an index past Crystal makes CurrentShop
            // return EShopType.None.
            CurrentPage = (EShopPage) inPageIndex;
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Shop.ToString(), eShopAction.ShopPageView.ToString(), CurrentPage.ToString(), 1);
            
            // Hides the purchase-check overlay whenever a page is shown, before the tiles are
            // rebuilt.
            UIHelper.SetActive(ImageIapCheck, false);
            RefreshIcons();
        }

        public void RefreshIcons()
        {
            IconList.Refresh(CurrentShop);
        }

        public void OnProductIconClicked(ShopProductIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Mol限定支付
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (IapSetting.Instance.AndoridIapType == EAndroidIapType.Mol)
                {
                    if (inIcon.Data == null || inIcon.Data.ShopType == EShopType.Crystal)
                    {
                        DoMolBuy(inIcon.Data);
                        return;
                    }
                }
            }
            
            if (inIcon == null || inIcon.Data == null)
                return;
            switch (inIcon.Data.ShopType)
            {
                case EShopType.Character:
                    // Detail panels report back with a bool; only true rebuilds the tiles, so
                    // owned or sold-out states update.
                    ShopCharacterPanel character = CanvasControl.Instance.ShowPanel<ShopCharacterPanel>("UGuiPrefabs/ShopCharacterPanel");
                    if (character != null)
                        character.Refresh(inIcon, delegate(bool inUpdate) {
                            if (inUpdate)
                                RefreshIcons();
                        });
                    break;
                case EShopType.Crystal:
                    DoIapBuy(inIcon.Data);
                    break;
                case EShopType.Cosplay:
                    ShopCosplayPanel cosplay = CanvasControl.Instance.ShowPanel<ShopCosplayPanel>("UGuiPrefabs/ShopCosplayPanel");
                    if (cosplay != null)
                        cosplay.Refresh(inIcon.Data.Goods[0].Id, delegate(bool ret) {
                            if (ret)
                                RefreshIcons();
                        });
                    break;
                // Coin packs, crystal packs and any other type go to the generic goods panel.
                default:
                    ShopGoodsPanel goods = CanvasControl.Instance.ShowPanel<ShopGoodsPanel>("UGuiPrefabs/ShopGoodsPanel");
                    if (goods != null)
                        goods.Refresh(inIcon, delegate(bool inUpdate) {
                            if (inUpdate)
                                RefreshIcons();
                        });
                    break;
            }
        }

        public void OnCoinBuyClicked()
        {
            // Jumps to the crystal package page unless that page is already showing.
            if (CurrentPage != EShopPage.CrystalPackage)
                SetDefaultPage((int)EShopPage.CrystalPackage);
        }

        public void OnCrystalBuyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
        }

        /// <summary>
        /// Mutes the BGM and shows the purchase-check overlay before the purchase starts;
        /// OnMolBuyFinished later undoes both through OnIapCheckDone.
        /// </summary>
        public void DoMolBuy(ShopProduct inProduct)
        {
            AudioSingleton.Instance.SetBgmMuted(true);
            UIHelper.SetActive(ImageIapCheck, true);

            FrameworkManager.GetFramework<IapManager>().BuyProduct(inProduct, OnMolBuyFinished);
        }

        /// <summary>
        /// On success the undo waits until the success message is dismissed; on failure it runs at
        /// once.
        /// </summary>
        protected void OnMolBuyFinished(bool inResult)
        {
            if (inResult)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("IAP_MOL_PURCHASE_SUCCESS"),
                delegate
                {
                    OnIapCheckDone(inResult);
                });
            }
            else
                OnIapCheckDone(inResult);
        }

        /// <summary>
        /// Same setup as DoMolBuy, but the store result goes straight to OnIapCheckDone with no
        /// message.
        /// </summary>
        public void DoIapBuy(ShopProduct inProduct)
        {
            AudioSingleton.Instance.SetBgmMuted(true);
            UIHelper.SetActive(ImageIapCheck, true);

            FrameworkManager.GetFramework<IapManager>().BuyProduct(inProduct, OnIapCheckDone);
        }
        
        public void UpdateNumber()
        {
            CoinNumber.UpdateNumber(ManagerSave.Player.PlayerCoin, null);
	        CrystalNumber.UpdateNumber(ManagerSave.Player.PlayerCrystal, null);
        }

	    public override void BeforeClose()
	    {
	        SystemSwitchHelper.RefreshInspectCount();
	    }
        
        public override void AfterClose()
        {
            // Runs the stored callback at most once per Refresh, then clears it so a later close
            // without a new Refresh does not call it again.
            if (_closeCallback != null)
                _closeCallback();

            _closeCallback = null;
        }

        /// <summary>
        /// Ends either purchase path by unmuting the BGM and hiding the overlay, whatever the
        /// result.
        /// </summary>
        protected void OnIapCheckDone(bool inResult)
        {
            AudioSingleton.Instance.SetBgmMuted(false);
            UIHelper.SetActive(ImageIapCheck, false);
        }
    }
}
