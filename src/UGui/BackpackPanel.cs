/*
 * Hosts the backpack's pages, switches which one is active and which shared buttons show, and
 * routes shared button clicks to the active page. Page indexes map to eBackpackPage by ordinal, so
 * BackpackPages must be ordered Ticket, ShopItem, Material, Item, Equip. ShowPage opens a tab in
 * normal mode. ShowAwardChoose and ShowToyChoose restrict the panel to the shop item tab and store
 * a callback that receives the chosen shop item, or null when the panel closes. Sell actions first
 * pass through CheckSellLocked.
 */
using ZalviMex;
using System.Collections.Generic;
using System;

namespace UGui
{
    public class BackpackPanel : BaseZalviMexPanel
    {
        #region Enum

        /// <summary>
        /// Normal is regular browsing. The two choose modes are read by the shop item page to
        /// filter its list and to decide what its function button does.
        /// </summary>
        public enum eMode
        {
            Normal,
            AwardChoose,
            ToyChoose,
        }

        /// <summary>
        /// Ordinals double as indexes into BackpackPages, so reordering these values means
        /// reordering that list too.
        /// </summary>
        public enum eBackpackPage
        {
            Ticket,
            ShopItem,
            Material,
            Item,
            Equip
        }

        #endregion

        public const string Name = "UGuiPrefabs/BackpackPanel";
        public List<BaseBackpackPage> BackpackPages;
        public UnityEngine.UI.Text TextButtonCaption;
        public UnityEngine.UI.Button ButtonFunc;
        public UnityEngine.UI.Button ButtonSell;
        public UnityEngine.UI.Button ButtonMultiSellMode;
        public UnityEngine.GameObject SingleSellRoot;
        public MultiSellUI MultiSellUi;
        public UnityEngine.UI.Text TextBagSize;
        public UnityEngine.UI.Text LabelBagSizeUnlimit;

        public UnityEngine.UI.Image ImageAdd;
        public UnityEngine.UI.Button ButtonAdd;

        /// <summary>
        /// 已選擇道具
        /// </summary>
        public string SelectedItemUuid { get; protected set; }

        /// <summary>
        /// 已選擇裝備
        /// </summary>
        public string SelectedEquipUuid { get; protected set; }

        /// <summary>
        /// 已選擇睿藍石
        /// </summary>
        public string SelectedMaterialUuid { get; protected set; }

        /// <summary>
        /// 已選擇商城道具
        /// </summary>
        public string SelectedShopItemUuid { get; protected set; }

        public eBackpackPage CurrentPage { get; protected set; }

        public eMode CurrentMode { get; protected set; }

        /// <summary>
        /// Set only by the two choose modes. OnPanelClose invokes it with null, and ShowPage clears
        /// it.
        /// </summary>
        public Action<unitShopItem> ShopItemCallback { get; protected set; }

        public BaseBackpackPage CurrentPageUi { get; protected set; }

        #region Implemented Override BaseZalviMexPanel

        protected override void OnStart()
        {
        }

        public override void AfterOpen()
        {
        }

        #endregion

        #region Override BaseZalviMexCanvas

        protected override void OnPageShow(int inPageIndex)
        {
            CurrentPage = (eBackpackPage)inPageIndex;
            CurrentPageUi = BackpackPages[inPageIndex];
            ManagerSave.Player.RenewEquipSlot();

            // Equip Buttons
            ImageAdd.SetActive(CurrentPage == eBackpackPage.Equip);
            ButtonAdd.SetActive(CurrentPage == eBackpackPage.Equip);
            TextBagSize.SetActive(CurrentPage == eBackpackPage.Equip);
            LabelBagSizeUnlimit.SetActive(CurrentPage != eBackpackPage.Equip);
            // Ticket & GemTicket Buttons
            ButtonFunc.SetActive(CurrentPage == eBackpackPage.ShopItem || CurrentPage == eBackpackPage.Ticket);
            // ButtonFunc and ButtonSell are never shown together. Ticket and ShopItem show the
            // function button, Material, Item and Equip show Sell, and only Equip shows the
            // multi-sell toggle and bag size.
            ButtonSell.SetActive(CurrentPage != eBackpackPage.ShopItem && CurrentPage != eBackpackPage.Ticket);
            ButtonMultiSellMode.SetActive(CurrentPage == eBackpackPage.Equip);

            // Every tab switch leaves multi-sell mode visually and restores the single-sell
            // controls.
            MultiSellUi.SetActive(false);
            SingleSellRoot.SetActive(true);

            for (int i = 0; i < BackpackPages.Count; i++)
            {
                BaseBackpackPage page = BackpackPages[i];
                // Panel is assigned on every page before the chosen page refreshes, because
                // BackpackShopItemPage.Refresh reads Panel.CurrentMode.
                page.Panel = this;
                if (i == inPageIndex)
                {
                    page.gameObject.SetActive(true);
                    // Only the active page is refreshed. Hidden pages keep the icons they last
                    // built until they are shown again.
                    page.Refresh();
                }
                else
                {
                    page.gameObject.SetActive(false);
                }
            }
        }

        #endregion

        public void ShowAwardChoose(Action<unitShopItem> inShopItemCallback)
        {
            // Only the second flag, for ShopItem, is true. The mode is assigned before
            // SetDefaultPage, so a refresh of the shop item page sees AwardChoose and keeps only
            // pet awards.
            SetPageButtons(new List<bool>() { false, true, false, false, false });
            CurrentMode = eMode.AwardChoose;
            SetDefaultPage((int)eBackpackPage.ShopItem);
            ShopItemCallback = inShopItemCallback;
        }

        public void ShowToyChoose(Action<unitShopItem> inShopItemCallback)
        {
            // Same as ShowAwardChoose but in ToyChoose, where the shop item page keeps only pet
            // toys that are not already in a toy slot.
            SetPageButtons(new List<bool>() { false, true, false, false, false });
            CurrentMode = eMode.ToyChoose;
            SetDefaultPage((int)eBackpackPage.ShopItem);
            ShopItemCallback = inShopItemCallback;
        }

        public void ShowPage(eBackpackPage inPage)
        {
            // Normal mode, with null passed for the page buttons. Any callback left from an
            // earlier choose session is dropped.
            CurrentMode = eMode.Normal;
            SetPageButtons(null);
            SetDefaultPage((int)inPage);
            ShopItemCallback = null;
        }

        public void OnButtonAddClicked()
        {
            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage, null);
        }

        public void RefreshEquips()
        {
        }

        public void RefreshItems()
        {
        }

        protected override void OnPanelClose()
        {
            SystemSwitchHelper.RefreshInspectCount();
            this.ClosePanel();
            // A pending choose callback receives null, meaning nothing was chosen, and is then
            // cleared so it fires at most once per close.
            if (ShopItemCallback != null)
                ShopItemCallback(null);
            ShopItemCallback = null;
        }

        public void OnButtonFavoriteClicked()
        {
            // Flips the focused icon's favourite flag, then redraws both the detail icon and the
            // focused icon so they show the new state.
            CurrentPageUi.FocusIcon.Favorite = !CurrentPageUi.FocusIcon.Favorite;
            CurrentPageUi.DetailIcon.Refresh();
            CurrentPageUi.FocusIcon.Refresh();
        }

        public void OnButtonSellClicked()
        {
            // When selling is locked, the panel closes instead of selling. CheckSellLocked has
            // already shown the matching message.
            if (CheckSellLocked())
            {
                ClosePanel();
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);
            CurrentPageUi.OnButtonSellClicked();
        }

        public void OnButtonMultiSellModeClicked()
        {
            if (CheckSellLocked())
            {
                ClosePanel();
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);
            CurrentPageUi.OnButtonMultiSellModeClicked();
        }

        public void OnButtonMultiSellCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            CurrentPageUi.OnButtonMultiSellCancelClicked();
        }

        public void OnButtonMultiSellClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CurrentPageUi.OnButtonMultiSellClicked();
        }

        #region CheckSellLocked

        /// <summary>
        /// Checks in a fixed order and stops at the first hit: mix item lock, mix item tutorial,
        /// equip reform lock, equip reform tutorial. It returns false only when all four pass, so
        /// selling needs both features unlocked and both tutorials finished, whichever page is
        /// active.
        /// </summary>
        private bool CheckSellLocked()
        {
            var mixUi = MainGameBasePanel.Instance.MixItemLocker;
            var equitReformLocker = MainGameBasePanel.Instance.EquipReformLocker;

            if (mixUi.Locked)
            {
                mixUi.ShowLockMessage();
                return true;
            }

            var tutorialManager = Util.FrameworkManager.GetFramework<TutorialManager>();

            if (!tutorialManager.IsTutorialFinished(E_TutorialFlag.MixItem))
            {
                MessageBox.ShowMessage(
                    MessageBox.E_MessageBoxTitle.Tips
                    , LocalizeManager.Instance.GetMessage("Need_MixItem_Tutorial_Finished")
                    , () =>
                    {
                        // Closing this tips message calls the main panel's mix button handler.
                        MainGameBasePanel.Instance.OnButtonMixClicked();
                    });

                return true;
            }

            if (equitReformLocker.Locked)
            {
                equitReformLocker.ShowLockMessage();
                return true;
            }

            if (!tutorialManager.IsTutorialFinished(E_TutorialFlag.EquipReform))
            {
                MessageBox.ShowMessage(
                    MessageBox.E_MessageBoxTitle.Tips
                    , LocalizeManager.Instance.GetMessage("Need_EquipReform_Tutorial_Finished")
                    , () =>
                    {
                        // Closing this tips message calls the main panel's equip reform button
                        // handler.
                        MainGameBasePanel.Instance.OnButtonEquipReformClicked();
                    });

                return true;
            }

            return false;
        }

        #endregion
    }
}
