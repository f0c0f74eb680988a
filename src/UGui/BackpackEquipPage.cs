/*
 * Backpack page that lists the player's equipment as icons, sorts them, and sells items one at a
 * time or several at once. Refresh reloads the equipment list from the saved player data, rebuilds
 * the icons, and applies the current sort through the sort UI's callback. Single and multiple
 * sales both end in DoEquipSell, which sends the request to the server and rebuilds the page after
 * a successful sale. MultiSellMode decides whether a focused icon is also passed to the multi-sell
 * selector.
 */
namespace UGui
{
    using System.Collections.Generic;
    using Obrivel.UI;
    using ObrivelExtensions;
    using UnityEngine;
    using ZalviMex.NetworkData;

    public class BackpackEquipPage : BaseBackpackPage
    {
        public List<unitEquip> Equips { get; protected set; }

        public override void Refresh()
        {
            // 裝備卷軸資訊
            Equips = ManagerSave.Player.Equips;
            Refresh<unitEquip>(Equips);
            
            // 裝備排序
            SortUi.Initial(ESortType.SortEquip);
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.gameObject.SetActive(true);
            // Sorting runs after the icons are rebuilt. The OnSortCallback set just above then
            // reorders the fresh icons.
            SortUi.DoSort();
        }

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // Reorders the container's children and takes Icons from the sorted result, so Icons
            // keeps matching the on-screen order.
            Icons = IconContainer.gameObject.SortChilds<GeneralIcon, unitEquip>(inSortOption, inSortDir, false);
        }

        protected override void OnIconFocused(GeneralIcon inIcon)
        {
            RefreshButton(inIcon);

            // 多選裝備
            if (MultiSellMode)
            {
                MultiSellUi.OnIconSelected(inIcon);
            }
        }

        protected void RefreshButton(GeneralIcon inIcon)
        {
            if (inIcon == null)
            {
                // The function button can only be pressed while some icon has focus.
                ButtonFunc.interactable = false;
            }
            else
            {
                ButtonFunc.interactable = true;
            }
        }

        public override void OnButtonSellClicked()
        {
            if (this.FocusIcon == null)
            {
                return;
            }

            // Favorite items and equipped items are turned away with a notice before any
            // confirmation is asked for.
            unitEquip data = FocusIcon.EquipData;

            // 收藏的不可賣
            if (data.Favorite)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Sell_FavoriteEquip"));
                return;
            }

            // 已裝備的不可賣
            if (data.IsEquiped)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Sell_Equiped"));
                return;
            }

            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, string.Format(LocalizeManager.Instance.GetMessage("Sell_Equip"), data.Name), (result) =>
            {
                if (!result)
                {
                    return;
                }
                // Sells only the focused item, by its UUID, and only once the player confirms.
                DoEquipSell(new List<string> { data.UUID });
            }, new PlayerHaveUI.OwnerKindParam { Kind = E_OwnerKind.Coin });
        }

        public void DoEquipSell(List<string> inUUIDs)
        {
            ManagerConnect.Revision.RequestEquipSell(inUUIDs, (inResult, inResponse) =>
            { 
                // The inspect count is refreshed whether or not the sale succeeded.
                SystemSwitchHelper.RefreshInspectCount();
                if (inResult)
                {
                    // 訊息
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("BackpackPanel_SellTitle"), LocalizeManager.Instance.GetMessage("BackpackPanel_AlreadySell") + "，" + string.Format(LocalizeManager.Instance.GetMessage("OwnerKind_Get_2"), inResponse.CoinDiff) + LocalizeManager.Instance.GetMessage("OwnerKind_5"), Refresh); 
                }
            });
        }

        public override void OnButtonMultiSellModeClicked()
        {
            UIHelper.SetActive(MultiSellUi, true);
            UIHelper.SetActive(SingleSellRoot, false);

            // The selector is reset using the current icon list, so it starts with nothing carried
            // over from an earlier multi-sell session.
            MultiSellUi.Reset(Icons);
            MultiSellMode = true;
        }

        public override void OnButtonMultiSellCancelClicked()
        {
            HideMultiSellUi();
            // Clears every selection and makes every icon active again.
            for (int i = 0; i < Icons.Count; i++)
            {
                GeneralIcon icon = Icons[i];
                icon.Selected = false;
                UIHelper.SetActive(icon, true);
            }
        }

        public override void OnButtonMultiSellClicked()
        {
            if (MultiSellUi.GetSelectCount() <= 0)
            {
                return;
            }
            // N0 adds thousands separators with no decimals, so 12345 is shown as 12,345 in an
            // English culture.
            string coinStr = string.Format("{0:N0}", MultiSellUi.GetTotalPrice());
            // UUIDs are read before the dialog opens, so the confirmed sale uses the selection as
            // it was when the player pressed sell.
            List<string> uuids = MultiSellUi.GetUUIDs();
            string str = string.Format(LocalizeManager.Instance.GetMessage("Sell_MultiEquip"), coinStr, LocalizeManager.Instance.GetMessage("OwnerKind_5"), MultiSellUi.MultiSelect.SelectCount);
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, str, (result) =>
            {
                if (!result)
                {
                    return;
                }
                DoEquipSell(uuids);
                HideMultiSellUi();
            }, new PlayerHaveUI.OwnerKindParam { Kind = E_OwnerKind.Coin });
        }

        protected void HideMultiSellUi()
        {
            UIHelper.SetActive(MultiSellUi, false);
            UIHelper.SetActive(SingleSellRoot, true);
            MultiSellMode = false;
        }
    }
}
