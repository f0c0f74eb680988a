/*
 * Lists the player's shop items, filtered by the panel's mode. The function button either hands
 * the focused item back to a chooser or explains that it can't be used. Refresh filters a copy of
 * the saved list, builds icons through the base Refresh<T>, sets up sorting and rewires
 * ButtonFunc. RefreshButton and OnButtonChooseClicked branch on the same CurrentMode.
 */
using System.Collections.Generic;

namespace UGui
{
    public class BackpackShopItemPage : BaseBackpackPage
    {
        public List<unitShopItem> ShopItems;

        #region implemented abstract members of BaseBackpackPage

        public override void Refresh()
        {
            // A copy is filtered, so the RemoveAll calls below leave the saved list unchanged.
            ShopItems = new List<unitShopItem>(ManagerSave.Player.ShopItems);

            switch (Panel.CurrentMode)
            {
                case BackpackPanel.eMode.AwardChoose:
                    {
                        ShopItems.RemoveAll(x => x.ShopKind != E_ShopItem.PetAward);
                    }
                    break;
                case BackpackPanel.eMode.ToyChoose:
                    {
                        // In ToyChoose an item must be a pet toy and must not already be in a toy
                        // slot. In normal mode only items in a toy slot are hidden.
                        ShopItems.RemoveAll(x => x.ShopKind != E_ShopItem.PetToy || x.IsInToySlot == true);
                    }
                    break;
                default:
                    {
                        ShopItems.RemoveAll(x => x.IsInToySlot == true);
                    }
                    break;
            }

            Refresh(ShopItems);

            SortUi.Initial(ESortType.SortShopItem);
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.gameObject.SetActive(true);
            SortUi.DoSort();

            // Listeners are cleared first because Refresh runs on every tab show, and AddListener
            // alone would stack handlers.
            ButtonFunc.onClick.RemoveAllListeners();
            ButtonFunc.onClick.AddListener(OnButtonChooseClicked);
        }

        #endregion

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            Icons = IconContainer.gameObject.SortChilds<GeneralIcon, unitShopItem>(inSortOption, inSortDir);
        }

        protected override void OnIconFocused(GeneralIcon inIcon)
        {
            RefreshButton(inIcon);
        }

        protected void RefreshButton(GeneralIcon inIcon)
        {
            if (inIcon == null)
            {
                ButtonFunc.interactable = false;
                return;
            }

            switch (Panel.CurrentMode)
            {
                case BackpackPanel.eMode.AwardChoose:
                case BackpackPanel.eMode.ToyChoose:
                    {
                        ButtonFunc.interactable = true;
                    }
                    break;
                default:
                    {
                        // In normal mode the button is disabled for pet awards and pet toys and
                        // enabled for every other kind.
                        if (inIcon.ShopItemData.ShopKind == E_ShopItem.PetAward
                            || inIcon.ShopItemData.ShopKind == E_ShopItem.PetToy)
                        {
                            ButtonFunc.interactable = false;
                        }
                        else
                        {
                            ButtonFunc.interactable = true;
                        }
                    }
                    break;
            }
        }

        protected void OnButtonChooseClicked()
        {
            switch (Panel.CurrentMode)
            {
                case BackpackPanel.eMode.AwardChoose:
                case BackpackPanel.eMode.ToyChoose:
                    {
                        // The panel closes before the callback runs. A null FocusIcon passes null,
                        // the same value OnPanelClose sends when nothing was chosen.
                        Panel.ClosePanel();

                        if (Panel.ShopItemCallback != null) Panel.ShopItemCallback(FocusIcon == null ? null : FocusIcon.ShopItemData);
                    }
                    break;
                default:
                    {
                        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Label_CantUseShopItem"), null);
                    }
                    break;
            }
        }
    }
}
