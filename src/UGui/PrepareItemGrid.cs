/*
 * Drives the row of prepared-item slots. Each PrepareItemUnit remembers the unitItem it was last
 * drawn with, and a slot whose GetDataID returns 0 counts as empty. Add, IsGridFull and
 * Remove(int) use that test to find slots. RefreshPlayerUsingItem rebuilds the row from the saved
 * using-item id strings, and GetUsingItemID reads it back in slot order for saving.
 */
using System.Collections.Generic;
using ZalviMex.PlayerModule;

namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PrepareItemGrid : MonoBehaviour
    {
        /// <summary>
        /// Replaced by each call to Refresh(List); the single-slot methods act on this list as it
        /// stands.
        /// </summary>
        public List<PrepareItemUnit> ItemList;
        public GridLayoutGroup GridGroup;
        public PrepareItemUnit ItemUnitObject;
        public int ItemCount = 5;

        public void Refresh(List<unitItem> inUnitItem)
        {
            // Gathers the slot components under GridGroup through an extension given the
            // ItemUnitObject template and ItemCount. inUnitItem is then read by the same index, so
            // it needs at least as many entries as there are slots.
            ItemList = GridGroup.gameObject.GetComponentsInChildren<PrepareItemUnit>(ItemUnitObject, ItemCount);
            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                Refresh(ItemList[idx], inUnitItem[idx]);
            }
        }

        public void Refresh(PrepareItemUnit itemUnit, unitItem inData)
        {
            itemUnit.RefreshImage(inData);
            itemUnit.RefreshPrepareCount(inData);
            // An item the player owns none of is drawn masked, with its count text hidden.
            itemUnit.RefreshMask(inData.OwnerCount == 0);
            itemUnit.SetCountActive(inData.OwnerCount != 0);
        }

        public void Add(unitItem inData)
        {
            // DataID 0 means no item, so it is never put into a slot.
            if (inData.DataID.Equals(0))
            {
                return;
            }

            // Only the first empty slot is filled. When every slot is taken the item is not
            // placed, which is why OnBagItemClick checks IsGridFull before adding.
            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                if (ItemList[idx].GetDataID().Equals(0))
                {
                    Refresh(ItemList[idx], inData);
                    break;
                }
            }
        }

        public void Remove(PrepareItemUnit itemUnit)
        {
            // Redraws the slot from a new unitItem; Add and IsGridFull treat the slot as free only
            // if that item's DataID is 0.
            Refresh(itemUnit, new unitItem());
        }

        public void Remove(int inID)
        {
            // Id 0 marks empty slots, so it is ignored here; only the first slot holding inID is
            // cleared.
            if (inID.Equals(0))
            {
                return;
            }

            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                if (ItemList[idx].GetDataID().Equals(inID))
                {
                    Remove(ItemList[idx]);
                    break;
                }
            }
        }

        public void RefreshPlayerUsingItem()
        {
            List<unitItem> prepareItems = new List<unitItem>();
            string[] playerUseItems = ManagerSave.Player.UsingItems;

            for (int idx = 0; idx < playerUseItems.Length; ++idx)
            {
                int itemId = 0;
                // A string that does not parse leaves itemId at 0.
                int.TryParse(playerUseItems[idx], out itemId);
                unitItem tempItem = ManagerSave.Player.FindItem(itemId);
                // An id the player does not own still gets a slot, filled through Item_SetInfo, so
                // the saved order and slot count are kept.
                if (tempItem == null)
                {
                    tempItem = new unitItem();
                    tempItem.Item_SetInfo(itemId);
                }
                prepareItems.Add(tempItem);
            }

            Refresh(prepareItems);
        }

        public void RefreshUsingItem()
        {
            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                // Only the counts are redrawn. FindItem may give null, which RefreshPrepareCount
                // shows as 0 of 0.
                ItemList[idx].RefreshPrepareCount(ManagerSave.Player.FindItem(ItemList[idx].GetDataID()));
            }
        }

        /// <summary>
        /// One id per slot in slot order, with 0 for empty slots, so the list length equals
        /// ItemList.Count.
        /// </summary>
        public List<int> GetUsingItemID()
        {
            List<int> dataList = new List<int>();
            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                dataList.Add(ItemList[idx].GetDataID());
            }

            return dataList;
        }

        public bool ContainsItem(int inIdx)
        {
            bool bContains = false;
            if (inIdx == 0)
            {
                return bContains;
            }

            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                if (ItemList[idx].GetDataID().Equals(inIdx))
                {
                    bContains = true;
                    break;
                }
            }

            return bContains;
        }

        /// <summary>
        /// True when no slot is empty; an empty ItemList also counts as full.
        /// </summary>
        public bool IsGridFull()
        {
            bool b = true;
            for (int idx = 0; idx < ItemList.Count; ++idx)
            {
                if (ItemList[idx].GetDataID().Equals(0))
                {
                    b = false;
                    break;
                }
            }

            return b;
        }
    }
}
