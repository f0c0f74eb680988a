/*
 * Runs the item preparation screen, with the bag of items on one side and the PrepareItemGrid
 * slots on the other. Clicking a bag icon toggles its item into or out of the grid and focuses it
 * in the main item view; clicking a slot takes its item back out. bDirty records any change.
 * Leaving through OnReadyClick or OnBackClick sends the grid's ids to the server and closes only
 * after the reply passes ServerCallbackCheck. OnSupplyClick prices a refill of the prepared supply
 * items in crystals and asks for confirmation, and the callback given to Refresh runs once, from
 * AfterClose.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.PlayerModule;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PrepareItemPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PrepareItemPanel";
        public GeneralIcon MainItemPicture;
        public Text MainItemType;
        public PrepareItemGrid ItemGrid;
        public SortUI MySort;
        public GameObject BagObject;
        public GeneralIconListUI BagListUI;
        public GeneralIcon UnitIcon;
        public Button SupplyButton;
        public Text CrystalText;
        public GameObject GoToMixObject;

        private bool bDirty = false;
        private GeneralIcon tempFocusIcon;
        private Action CloseCallback;

        public void Refresh(Action inCloseCallback = null)
        {
            // Starts clean on each Refresh, so only changes made afterwards trigger a save.
            bDirty = false;
            CloseCallback = inCloseCallback;
            // Order matters: the grid and bag are built from the saved using list first, then
            // UpdateMainItem searches the bag icons just created for one to focus.
            UpdatePrepareItem();
            UpdatePlayerBag();
            UpdateMainItem();

            // The sort UI calls OnSortClicked, which reorders the bag icons.
            MySort.Initial(ESortType.SortItem, -1);
            MySort.OnSortCallback = OnSortClicked;
            MySort.gameObject.SetActive(true);
        }

        public override void OnBackButtonClicked()
        {
        }

        //統一返回處理
        public override void AfterClose()
        {
            // Runs the callback once and clears it, so a second close without a new Refresh fires
            // nothing.
            if (CloseCallback != null)
            {
                CloseCallback();
                CloseCallback = null;
            }
        }

        public void OnBackClick()
        {
            // Back goes through the ready path, so leaving this way also saves pending changes.
            OnReadyClick();
        }

        public void OnUsingItemClick(PrepareItemUnit inItem)
        {
            // A null unit or an empty slot does nothing and leaves bDirty untouched.
            if (inItem == null || inItem.GetDataID().Equals(0))
            {
                return;
            }
            bDirty = true;

            // The bag icon with the same id is deselected before the slot is cleared, keeping bag
            // selection and grid in step.
            SetBagIconSelected(inItem.GetDataID(), false);
            ItemGrid.Remove(inItem);

            UGui.UIAudioHelper.Play(eAudioType.Cancel);
        }

        public void OnBagItemClick(GeneralIcon inIcon)
        {
            bDirty = true;

            // Focus moves to the clicked icon even when the grid is full and nothing is added.
            SetBagIconFocus(inIcon);
            if (inIcon.Selected)
            {
                inIcon.Selected = false;

                ItemGrid.Remove(inIcon.ItemData.DataID);

                UGui.UIAudioHelper.Play(eAudioType.Cancel);
            }
            else
            {
                // With a full grid the icon stays unselected, but the Select sound still plays.
                if (!ItemGrid.IsGridFull())
                {
                    inIcon.Selected = true;
                    ItemGrid.Add(inIcon.ItemData);
                }

                UGui.UIAudioHelper.Play(eAudioType.Select);
            }
        }

        public void OnSupplyClick()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter);

            //補給次數不足
            if (!ManagerSave.Player.IsSupplyCountEnough) 
            {
                // The refusal text is formatted with the daily limit read from SupplyTimesPerDay,
                // with 3 passed as the default to GetParameterInt.
                string supplyFailMessage = string.Format(LocalizeManager.Instance.GetMessage("PrepareItemPanel_SupplyMax"), ManagerData.GameData.GetParameterInt("SupplyTimesPerDay", 3));
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), supplyFailMessage);
                return;
            }

            // bDirty is set before the dialog, so even a cancelled supply makes the next
            // OnReadyClick save.
            bDirty = true;
            bool bSupplyFail = false;
            string canNotSupplyMessage = string.Empty;
            string supplyMessage = string.Empty;
            int require = 0;
            int needCrystal = 0;

            //補給需求
            List<int> supplyItemList = GetNeedSupplyItemList();
            for (int idx = 0; idx < supplyItemList.Count; ++idx)
            {
                unitItem tempItem = ManagerSave.Player.FindItem(supplyItemList[idx]);
                // The refill amount per item is its missing count, clamped to the range 0 to
                // MaxCounts.
                int supplyCount = Mathf.Clamp(tempItem.MaxCounts - tempItem.OwnerCount, 0, tempItem.MaxCounts);
                supplyMessage += tempItem.Name + "\n";

                //補充個數等於需求材料量
                baseMix tempMix = ManagerData.GameData.GetMix(tempItem.DataID);
                // Each Material-kind entry with a positive DataID adds supplyCount × CheckValue to
                // one running total across all items. For example, refilling 2 of an item whose
                // mix needs 4 of a material adds 8.
                for (int j = 0; j < tempMix.Materials.Length; ++j)
                {
                    if (tempMix.Materials[j].DataID <= 0 || tempMix.Materials[j].Kind != E_OwnerKind.Material)
                    {
                        continue;
                    }
                    require += (supplyCount * tempMix.Materials[j].CheckValue);
                }
            }
            // Crystals are the material total divided by SupplyReloadCost (default 5) and rounded:
            // a total of 8 gives 1.6, shown as 2. Mathf.RoundToInt rounds halves to the even
            // number, so 12.5 would give 12.
            needCrystal = Mathf.RoundToInt((float)require / (float)ManagerData.GameData.GetParameterInt("SupplyReloadCost", 5));
            Debug.Log("Supply need material count: " + require);

            //非補給道具列表
            List<int> usingList = ItemGrid.GetUsingItemID();
            // Each grid item that is not supply-type is named in the dialog as one that cannot be
            // refilled; the ID > 0 test keeps items with a non-positive ID out of the list.
            for (int idx = 0; idx < usingList.Count; ++idx)
            {
                baseItem tempItem = ManagerData.GameData.GetItem(usingList[idx]);
                if (!tempItem.IsSupplyType && tempItem.ID > 0)
                {
                    bSupplyFail = true;
                    canNotSupplyMessage += "\n" + tempItem.Name;
                }
            }
            canNotSupplyMessage = string.Format(LocalizeManager.Instance.GetMessage("PrepareItemPanel_CantSupply"), canNotSupplyMessage);

            //補給確認是否
            string message = string.Format(LocalizeManager.Instance.GetMessage("PrepareItemPanel_RequestSupply"), needCrystal, supplyMessage, ManagerSave.Player.PlayerCrystal, bSupplyFail ? canNotSupplyMessage : string.Empty);
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), message, (ret) =>
            {
                if (ret)
                {
                    SendSupplyReloadToServer();
                }
            }, new PlayerHaveUI.OwnerKindParam { Kind = E_OwnerKind.Crystal });
        }

        public void OnReadyClick()
        {
            // Saves when this panel changed something or the saved using list is already marked
            // dirty. The close then happens in the server reply, so a failed reply leaves the
            // panel open.
            if (bDirty || ManagerSave.Player.IsUsingItemDirty)
            {
                SendUsingItemToServer();
                UGui.UIAudioHelper.Play(eAudioType.Enter);
            }
            else
            {
                // Nothing to save, so the panel closes straight away.
                ClosePanel();
            }
        }

        public void OnMixItemClick()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter);
            // With nothing focused there is no item to mix, so no mix panel opens.
            if (MainItemPicture == null || MainItemPicture.ItemData == null)
            {
                return;
            }

            MixItemPanel panel = CanvasControl.Instance.ShowPanel<MixItemPanel>(MixItemPanel.Name);
            if (panel != null)
            {
                // After mixing, the grid and bag are rebuilt so the new counts show; the main item
                // view is not redrawn here.
                panel.Refresh(MainItemPicture.ItemData, (unitItem tempData) => 
                {
                    UpdatePrepareItem();
                    UpdatePlayerBag();
                });
            }
        }

        #region private function

        private void ProcessClosePanel()
        {
            ClosePanel();
        }

        private void SendUsingItemToServer()
        {
            string strJson0 = "useitems";
            JSONObject json = new JSONObject();
            // The body is a useitems array holding each slot id as a string, in slot order, with
            // "0" for empty slots.
            json.AddField(strJson0, new JSONObject(JSONObject.Type.ARRAY));

            List<int> usingList = ItemGrid.GetUsingItemID();
            for (int idx = 0; idx < usingList.Count; ++idx)
            {
                json[strJson0].Add(usingList[idx].ToString());
            }

            ManagerConnect.Revision.DoUseItem(json, (JSONObject _value) =>
            {
                var errorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(errorMessage, _value))
                    return;

                ManagerInfo.BuhoLog("UseItem", _value.ToString(), ManagerInfo.LogType.Normal);

                //save data.
                ManagerSave.GameSave.SetUseItem(_value);

                ProcessClosePanel();
            });
        }

        private void SendSupplyReloadToServer()
        {
        }

        private void UpdatePrepareItem()
        {
            if (ItemGrid == null)
            {
                return;
            }

            ItemGrid.RefreshPlayerUsingItem();
        }

        private void UpdateMainItem(unitItem inItem)
        {
            UIHelper.SetActive(MainItemPicture, inItem != null);
            if (inItem != null)
            {
                MainItemPicture.Refresh(inItem);
                UIHelper.SetText(MainItemType, inItem.IsAttackTypeIcon ? LocalizeManager.Instance.GetMessage("SkillBaseKind_0") : LocalizeManager.Instance.GetMessage("SkillBaseKind_1"));
            }

            // The mix shortcut shows only for an item that has a mix and is below its MaxCounts.
            bool bActive = inItem != null && ManagerSave.Flags.IsMixExist(inItem.DataID) && inItem.OwnerCount < inItem.MaxCounts;
            UIHelper.SetActive(GoToMixObject, bActive);
        }

        /// <summary>
        /// Focuses the first bag icon, in child order, whose item is in the saved using list. If
        /// there is none, focus is cleared and the main view hidden.
        /// </summary>
        private void UpdateMainItem()
        {
            GeneralIcon[] bagIcons = BagObject.GetComponentsInChildren<GeneralIcon>();
            unitItem tempItemData = null;
            GeneralIcon tempIcon = null;
            for (int idx = 0; idx < bagIcons.Length; ++idx)
            {
                tempItemData = bagIcons[idx].ItemData;
                if (tempItemData == null)
                {
                    continue;
                }

                if (ManagerSave.Player.UsingItemContains(tempItemData.DataID))
                {
                    tempIcon = bagIcons[idx];
                    break;
                }
            }

            SetBagIconFocus(tempIcon);
        }

        private void UpdatePlayerBag()
        {
            List<unitItem> playerBagList = ManagerSave.Player.Items;
            string[] playerUsingList = ManagerSave.Player.UsingItems;

            // Entries with DataID 0 are removed from the list returned by Items before the bag is
            // drawn.
            playerBagList.RemoveAll(x => x.DataID == 0);
            BagListUI.Refresh(playerBagList);

            // Items in the using list that CheckItem does not find still get a bag icon, built
            // through Item_SetInfo, so they can be seen and deselected.
            for (int idx = 0; idx < playerUsingList.Length; ++idx)
            {
                int iID = 0;
                int.TryParse(playerUsingList[idx], out iID);
                if (!ManagerSave.Player.CheckItem(iID) && iID != 0)
                {
                    GeneralIcon tempIcon = BagObject.AddComponentInChildren(UnitIcon);
                    unitItem tempItem = new unitItem();
                    tempItem.Item_SetInfo(iID);
                    tempIcon.Refresh(tempItem);
                }
            }

            GeneralIcon[] bagIcons = BagObject.GetComponentsInChildren<GeneralIcon>();
            unitItem tempItemData = null;
            // Selection mirrors the saved using list rather than the grid; the grid is filled from
            // the same list in UpdatePrepareItem.
            for (int idx = 0; idx < bagIcons.Length; ++idx)
            {
                tempItemData = bagIcons[idx].ItemData;
                if (tempItemData == null)
                {
                    continue;
                }

                if (ManagerSave.Player.UsingItemContains(tempItemData.DataID))
                {
                    bagIcons[idx].Selected = true;
                }
                else
                {
                    bagIcons[idx].Selected = false;
                }
            }
        }

        /// <summary>
        /// Only the first icon carrying inID changes.
        /// </summary>
        private void SetBagIconSelected(int inID, bool bSelected)
        {
            GeneralIcon[] bagIcons = BagObject.GetComponentsInChildren<GeneralIcon>();
            unitItem tempItemData = null;
            for (int idx = 0; idx < bagIcons.Length; ++idx)
            {
                tempItemData = bagIcons[idx].ItemData;
                if (tempItemData == null)
                {
                    continue;
                }

                if (tempItemData.DataID.Equals(inID))
                {
                    bagIcons[idx].Selected = bSelected;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps a single focused icon: the old one loses Focus, and the main item view follows the
        /// new one, or hides when it is null.
        /// </summary>
        private void SetBagIconFocus(GeneralIcon inIcon)
        {
            if (tempFocusIcon != null)
            {
                tempFocusIcon.Focus = false;
            }

            tempFocusIcon = inIcon;
            if (tempFocusIcon != null)
            {
                tempFocusIcon.Focus = true;
                UpdateMainItem(tempFocusIcon.ItemData);
            }
            else
            {
                UpdateMainItem(null);
            }
        }

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir) 
        {
            BagObject.SortChilds<GeneralIcon, unitItem>(inSortOption, inSortDir);
        }

        #endregion

        #region button event

        public void OnAdviceClick()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter);
            bDirty = true;

            // The advice is applied for the current battle and difficulty. Its callback then
            // rebuilds grid, bag and focus in the same order as Refresh.
            BattlePrepareHelper.SetAdviceUsingItem(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty, () =>
            {
                UpdatePrepareItem();
                UpdatePlayerBag();
                UpdateMainItem();
            });
        }
        #endregion

        #region supply
        private void UpdateSupplyStatus()
        {
            if (SupplyButton == null)
            {
                return;
            }

            SupplyButton.interactable = false;
        }

        /// <summary>
        /// Lists grid ids whose items the player owns, are supply-type and are below MaxCounts;
        /// these are the items OnSupplyClick prices.
        /// </summary>
        private List<int> GetNeedSupplyItemList()
        {
            List<int> preparedList = ItemGrid.GetUsingItemID();
            List<int> needSupplyList = new List<int>();
            for (int idx = 0; idx < preparedList.Count; ++idx)
            {
                unitItem tempUnit = ManagerSave.Player.FindItem(preparedList[idx]);
                if (tempUnit == null || !tempUnit.IsSupplyType)
                {
                    continue;
                }

                if (tempUnit.OwnerCount < tempUnit.MaxCounts)
                {
                    needSupplyList.Add(preparedList[idx]);
                }
            }
            return needSupplyList;
        }

        private void UpdateCrystalCount()
        {
            UIHelper.SetText(CrystalText, string.Format("x {0}", ManagerSave.Player.PlayerCrystal));
        }
        #endregion
    }
}
