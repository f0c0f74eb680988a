/*
 * Shows one icon per cosplay of a character plus a default entry, and keeps one of them focused.
 * Refresh rebuilds the icons and reapplies the remembered focus id. SetFocus resolves an id or
 * data object to an icon, falling back to the first, flags focus on each icon, scrolls the grid to
 * it and raises OnFocusNotify. SetFocusTemp only records an id for the next Refresh.
 */
namespace UGui
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class CosplayShopIconList : MonoBehaviour
    {
        public GameObject Container;
        public CosplayShopIcon IconPrefab;
        public ScrollRect ScrollRect;
        public int FocusCosplayId { get; protected set; }
        public CosplayShopIcon FocusIcon { get; protected set; }
        public unitCosplay FocusCosplayData { get; protected set; }
        public List<unitCosplay> Datas { get; protected set; }
        public List<CosplayShopIcon> Icons { get; protected set;}
        public Action<CosplayShopIcon> OnFocusNotify;

        public void Refresh(int inCharacterId)
        {
            this.Datas = ManagerData.GameData.GetCosplayListByCharacterId(inCharacterId);
            // The entry with ID 0 stands for the character's default skin, since each icon treats
            // ID 0 as default; it sits last in the list.
            this.Datas.Add(new unitCosplay { ID = 0, CharacterId = inCharacterId, Enable = true, });

            this.Icons = this.Container.GetComponentsInChildren<CosplayShopIcon>(this.IconPrefab, this.Datas.Count);
            for (int i = 0; i < this.Datas.Count; i++)
            {
                this.Icons[i].Refresh(this.Datas[i]);
                this.Icons[i].IconIndex = i;
            }

            // On a first Refresh FocusCosplayId is still 0, which matches the default entry's
            // CosplayId, so that entry gets focus.
            this.SetFocus(this.FocusCosplayId);
        }

        public void OnIconClicked(CosplayShopIcon inIcon)
        {
            if (inIcon == null || inIcon.CosplayData == null)
            {
                return;
            }

            if (this.FocusIcon == inIcon)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);
            // Passing false leaves the scroll position as it is when the user picks an icon.
            this.SetFocus(inIcon.CosplayData, false);
        }

        public void SetFocusTemp(int inID)
        {
            this.FocusCosplayId = inID;
        }

        public void SetFocus(int inID)
        {
            if (this.Icons == null || this.Icons.Count == 0)
            {
                return;
            }

            CosplayShopIcon icon = this.Icons.Find(x => { return x.CosplayId == inID; });
            // A missing id passes null, which the overload below turns into the first icon.
            this.SetFocus(icon != null ? icon.CosplayData : null);
        }

        public CosplayShopIcon SetFocus(unitCosplay inCosplay, bool inAutoScrollTo = true)
        {
            // Matches by reference to the icon's data object, not by ID.
            this.FocusIcon = this.GetIcon(inCosplay);
            if (this.Icons == null || this.Icons.Count == 0)
            {
                return this.FocusIcon;
            }
            if (this.FocusIcon == null)
            {
                this.FocusIcon = this.Icons[0];
            }

            this.FocusCosplayData = this.FocusIcon.CosplayData;
            this.FocusCosplayId = this.FocusCosplayData.ID;

            foreach (var icon in this.Icons)
            {
                // Each icon's SetFocus also raises its FocusChangeNotify, for focused and
                // unfocused icons alike.
                icon.SetFocus(icon == this.FocusIcon);
            }

            if (this.FocusIcon != null && inAutoScrollTo)
            {
                this.ScrollToIcon(this.FocusIcon);
            }

            if (this.OnFocusNotify != null)
            {
                this.OnFocusNotify(this.FocusIcon);
            }

            return this.FocusIcon;
        }

        public CosplayShopIcon GetIcon(unitCosplay inCosplay)
        {
            if (this.Icons == null || this.Icons.Count == 0)
            {
                return null;
            }

            return this.Icons.Find(x => { return x.CosplayData == inCosplay; });
        }

        public void ScrollToIcon(CosplayShopIcon inIcon)
        {
            if (this.ScrollRect == null || inIcon == null || this.Container == null)
            {
                return;
            }

            GridLayoutGroup layout = this.Container.GetComponent<GridLayoutGroup>();
            if (layout == null)
            {
                return;
            }

            int count = this.Icons.Count;

            int colCount = 1;
            int rowCount = 1;
            switch (layout.constraint)
            {
                // Fixed Column Count
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    colCount = Mathf.Clamp(layout.constraintCount, 1, int.MaxValue);
                    // With 10 icons and 3 fixed columns: colCount 3, rowCount floor(10/3)-1 = 2;
                    // icon 7 sits at x 1, y 2, so horizontal 1/3 and vertical 1-2/2 = 0, the
                    // bottom.
                    rowCount = Mathf.Clamp(Mathf.FloorToInt((float)count / (float)colCount) - 1, 1, int.MaxValue);
                    break;

                // Fixed Row Count
                case GridLayoutGroup.Constraint.FixedRowCount:
                    rowCount = Mathf.Clamp(layout.constraintCount - 1, 1, int.MaxValue);
                    // With 10 icons and a row constraint of 2: rowCount 1, colCount 10; icon 7
                    // gives x 7, y 0, so horizontal 0.7 and vertical 1, the top.
                    colCount = Mathf.Clamp(Mathf.FloorToInt((float)count / (float)rowCount), 1, int.MaxValue);
                    break;

                // Flexible
                default:
                    // Flexible grids have no fixed row or column count, so no scroll position is
                    // set.
                    return;
            }

            int x = inIcon.IconIndex % colCount;
            int y = inIcon.IconIndex / colCount;
            this.ScrollRect.horizontalNormalizedPosition = Mathf.Clamp((float)x / (float)colCount, 0.0f, 1.0f);
            // A vertical normalized position of 1 is the top of the ScrollRect, so the row
            // fraction is inverted.
            this.ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1.0f - ((float)y / (float)rowCount), 0.0f, 1.0f);
        }

        public void RefreshStatus()
        {
            if (this.Icons == null)
            {
                return;
            }

            for (int i = 0; i < this.Icons.Count; i++)
            {
                this.Icons[i].RefreshStatus();
            }
        }
    }
}
