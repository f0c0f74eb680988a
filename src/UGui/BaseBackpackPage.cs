/*
 * Supplies the shared behaviour of every backpack page. It builds one icon per source entry, keeps
 * a single focused icon in sync with the detail view and sell button, and reorders icons to match
 * a sorted list. Subclasses override Refresh to pick their data and call Refresh<T>, which ends in
 * AutoFocus. Clicks go through SetFocusIcon, and both paths finish in the OnIconFocused hook.
 * MultiSelectData tracks a capped selection of equipment icons for multi-sell and totals their
 * prices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public abstract class BaseBackpackPage : MonoBehaviour
    {
        public GeneralIcon IconPrefab;
        public GridLayoutGroup IconContainer;
        public GeneralIcon DetailIcon;
        public List<GeneralIcon> Icons;
        public SortUI SortUi;

        // --------------------------多選
        public Button ButtonSell;
        public Button ButtonMultiSellMode;
        public MultiSellUI MultiSellUi;
        public GameObject SingleSellRoot;
        [HideInInspector]
        public bool MultiSellMode = false;
        // --------------------------多選

        #region Property

        public Canvas PanelCanvas
        {
            // Finds the owning BaseUiPanel among the parents on first use and caches it. While
            // none is found, each read searches again and returns null.
            get
            {
                if (_panel != null)
                    return _panel.PanelCanvas;

                _panel = GetComponentInParent<BaseUiPanel>();
                return _panel != null ? _panel.PanelCanvas : null;
            }
        }

        private BaseUiPanel _panel;

        public GeneralIcon FocusIcon { get; protected set; }

        public BackpackPanel Panel { get; set; }

        //Func Button
        public Button ButtonFunc;
        public Text TextButtonFun;

        public Text TextEmpty;

        public string EmptyMessageKey; // 依照種類不同，會對應到不同的文字

        #endregion Property

        #region override method

        public virtual void Refresh()
        {
        }

        protected virtual void OnIconFocused(GeneralIcon inIcon)
        {
        }

        #endregion

        protected virtual void Refresh<T>(List<T> inSources)
        {
            // Each rebuild leaves multi-sell mode and hides its UI, so a refresh never keeps a
            // stale selection on screen.
            MultiSellMode = false;
            MultiSellUi.SetActive(false);

            if (inSources == null)
                Icons = IconContainer.gameObject.GetComponentsInChildren<GeneralIcon>(IconPrefab, 0);
            else
            {
                Icons = IconContainer.gameObject.GetComponentsInChildren<GeneralIcon>(IconPrefab, inSources.Count);
                for (int i = 0; i < inSources.Count; i++)
                {
                    GeneralIcon icon = Icons[i];
                    T source = inSources[i];

                    icon.UseCase = GeneralIcon.EUseCase.Normal;
                    icon.Refresh(source);

                    // Old listeners are removed because icons are reconfigured on every refresh.
                    // Each new listener captures its own icon local, so a click focuses the icon
                    // that was clicked.
                    icon.ButtonIcon.onClick.RemoveAllListeners();
                    icon.ButtonIcon.onClick.AddListener(() => { SetFocusIcon(icon); });
                    icon.Selected = false;
                    icon.Focus = false;
                    // Names combine the source type and index, e.g. Icon_unitItem_2 for the third
                    // item.
                    icon.name = "Icon_" + typeof(T).Name + "_" + i;
                    icon.ReSort(PanelCanvas);
                }
            }
            RefreshEmpty();

            // No previous focus is passed, so after a base refresh the first icon is focused.
            AutoFocus();
        }

        protected void RefreshEmpty()
        {
            // The empty label shows only when there are no icons. Its text comes from
            // EmptyMessageKey, which each page sets.
            this.TextEmpty.SetActive(Icons.Count == 0);
            this.TextEmpty.SetText(LocalizeManager.Instance.GetMessage(EmptyMessageKey));
        }

        /// <summary>
        /// Given a last focus, the icon with the same DataId is focused, or none if that entry
        /// disappeared. Without one, the first icon is focused, and with no icons FocusIcon is
        /// null. In every case the detail icon, sell button and OnIconFocused hook are updated
        /// afterwards.
        /// </summary>
        protected virtual void AutoFocus(GeneralIcon inLastFocus = null)
        {
            if (Icons.Count > 0)
            {
                if (inLastFocus != null)
                {
                    FocusIcon = Icons.Find(x => x.DataId == inLastFocus.DataId);
                    if (FocusIcon != null)
                        FocusIcon.Focus = true;
                }
                else
                {
                    FocusIcon = Icons[0];
                    Icons[0].Focus = true;
                }
            }
            else
                FocusIcon = null;

            DetailIcon.Refresh(FocusIcon);
            CheckButtonSell(FocusIcon);
            OnIconFocused(FocusIcon);
        }

        protected void CheckButtonSell(GeneralIcon inIcon)
        {
            // Sell is enabled only when an icon is focused and its Price is above 0.
            ButtonSell.SetInteractable(FocusIcon != null && FocusIcon.Price > 0);
        }

        public void Sort<T>(List<GeneralIcon> inIcons, List<T> inSources)
        {
            // Moves matched icons to the front in source order, using Equals on each icon's data.
            // For example, icons [A, B, C] with sources [B, A]: B moves to index 0, giving [B, A,
            // C], then A is found at 1 and stays. C, whose data is not in the sources, ends up
            // after all matched icons.
            int siblingIndex = 0;
            foreach (T item in inSources)
            {
                var source = item;
                var iconIdx = inIcons.FindIndex(x => x.GetData<T>().Equals(source));
                if (iconIdx >= 0)
                {
                    GeneralIcon icon = inIcons[iconIdx];
                    icon.transform.SetSiblingIndex(siblingIndex);
                    inIcons.RemoveAt(iconIdx);
                    inIcons.Insert(siblingIndex, icon);
                    ++siblingIndex;
                }
            }

            //<--Hack for refresh UI direction!-->
            IconContainer.gameObject.SetActive(false);
            // Turning the container off and on makes its layout group lay the children out again
            // in the new sibling order.
            IconContainer.gameObject.SetActive(true);
            //<--End-->
        }

        protected void SetFocusIcon(GeneralIcon inIcon)
        {
            foreach (GeneralIcon item in Icons)
            {
                // Only the given icon keeps Focus, and a null argument clears focus from all
                // icons.
                item.Focus = item == inIcon;
            }
            FocusIcon = inIcon;
            DetailIcon.Refresh(FocusIcon);
            CheckButtonSell(FocusIcon);
            OnIconFocused(FocusIcon);
        }

        #region 多選功能

        public virtual void OnButtonSellClicked()
        {
        }

        public virtual void OnButtonMultiSellModeClicked()
        {
        }

        public virtual void OnButtonMultiSellCancelClicked()
        {
        }

        public virtual void OnButtonMultiSellClicked()
        {
        }

        #endregion 多選功能
    }
}

public class MultiSelectData
{
    public int _sellMax = 0;
    public List<UGui.GeneralIcon> SelectList = new List<UGui.GeneralIcon>();

    public int SellMax
    {
        get
        {
            // The limit is read lazily from the EquipMultiSellMax game parameter. While it is 0 or
            // less, it is read again on every access.
            if (_sellMax <= 0)
            {
                _sellMax = ManagerData.GameData.GetParameterInt("EquipMultiSellMax", 0);
            }
            return _sellMax;
        }
    }

    public int SelectCount
    {
        get { return SelectList.Count; }
    }

    public void Clear()
    {
        SelectList.Clear();
    }

    /// <summary>
    /// 选择图标
    /// </summary>
    /// <param name="inIcon"></param>
    /// <returns></returns>
    public bool OnIconSelect(UGui.GeneralIcon inIcon)
    {
        var hasIcon = SelectList.Find(x => x == inIcon);
        // A second click on an already selected icon deselects it and returns false.
        if (hasIcon)
        {
            SelectList.RemoveAll(x => x == inIcon);
            inIcon.Selected = false;
            return false;
        }
        else
        {
            // Favourite or equipped gear can't be selected, and this returns false, the same as a
            // deselect.
            if (inIcon.EquipData.Favorite || inIcon.EquipData.IsEquiped)
            {
                inIcon.Selected = false;
                return false;
            }

            // At the limit the icon stays unselected and true is returned, the only case that
            // returns true. For example, with SellMax 10 the eleventh pick returns true.
            if (SelectCount >= SellMax)
            {
                inIcon.Selected = false;
                return true;
            }
            else
            {
                SelectList.Add(inIcon);
                inIcon.Selected = true;
            }
            return false;
        }
    }

    /// <summary>
    /// 獲取出售總價
    /// </summary>
    /// <returns></returns>
    public int GetTotalPrice()
    {
        // Sums each selected equipment's Info.Price, so an empty selection totals 0.
        int totalPrice = 0;
        for (int i = 0; i < SelectList.Count; i++)
        {
            var icon = SelectList[i];
            totalPrice += icon.EquipData.Info.Price;
        }
        return totalPrice;
    }
}
