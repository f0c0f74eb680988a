/*
 * Shows the player's characters, or a given list, as icons under Container, tracks one focused
 * icon, and marks selected and up ids. The Refresh overloads supply the player's characters or a
 * null up-list and then call the full overload. That overload gets one icon per entry from
 * Container, fills it with data and flags, names it by index, and reruns the sort UI. Clicking an
 * icon focuses it, clears its new-character flag and forwards it to OnIconSelectedCallback.
 * ScrollToIcon estimates the grid's columns and rows and moves the scroll rect toward the icon.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class CharacterListUI : MonoBehaviour
    {
        public CharacterIcon IconPrefab;
        public Transform ObjectRemove;
        public GameObject Container;
        public ScrollRect ScrollRect;
        public SortUI SortUi;

        public Action<CharacterIcon> OnIconSelectedCallback;

        /// <summary>
        /// Cached from the prefab on the first full refresh and used to name icons as prefab name,
        /// underscore, then list index.
        /// </summary>
        private string _prefabName = string.Empty;

        public unitCharacter FocusCharacter { get; protected set; }

        public CharacterIcon FocusIcon { get; private set; }

        public List<CharacterIcon> Icons { get; protected set; }

        public List<unitCharacter> Datas { get; protected set; }

        public CharacterIcon SetFocus(unitCharacter inCharacter, bool inAutoScrollTo = false)
        {
            FocusIcon = GetIcon(inCharacter);
            // Focus is resolved through the icon lookup. A character without an icon therefore
            // leaves both FocusIcon and FocusCharacter null and unfocuses every icon.
            FocusCharacter = FocusIcon == null ? null : FocusIcon.Character;
            // Requires a prior Refresh, because this loop reads Icons directly.
            foreach (CharacterIcon icon in Icons)
            {
                icon.SetFocus(icon == FocusIcon);
            }
            if (FocusIcon != null && inAutoScrollTo)
            {
                ScrollToIcon(FocusIcon);
            }
            return FocusIcon;
        }

        public void SetSelect(unitCharacter inCharacter, bool inOnOff)
        {
            CharacterIcon icon = GetIcon(inCharacter);
            if (icon == null)
            {
                return;
            }
            icon.Selected = inOnOff;
        }

        public CharacterIcon GetIcon(unitCharacter inCharacter)
        {
            if (Icons == null || Icons.Count == 0)
            {
                return null;
            }
            // Icons are matched by reference on their Data, not by id.
            return Icons.Find(x => x.Data == inCharacter);
        }

        public void Resort(Canvas inCanvas)
        {
            foreach (CharacterIcon icon in Icons)
            {
                icon.Resort(inCanvas);
            }
        }

        public void Refresh(List<int> inSelectedList)
        {
            Datas = ManagerSave.Player.Characters;
            Refresh(Datas, inSelectedList);
        }

        public void Refresh(List<unitCharacter> inDatas, List<int> inSelectedList)
        {
            Refresh(inDatas, inSelectedList, null);
        }

        public void Refresh(List<int> inSelectedList, List<int> inUpList)
        {
            Datas = ManagerSave.Player.Characters;
            Refresh(Datas, inSelectedList, inUpList);
        }

        public void Refresh(List<unitCharacter> inDatas, List<int> inSelectedList, List<int> inUpList)
        {
            if (string.IsNullOrEmpty(_prefabName))
            {
                _prefabName = IconPrefab.name;
            }
            // The input lists are copied so the caller's lists stay unchanged, and ids of 0 are
            // removed before matching.
            List<int> temp = (inSelectedList == null ? new List<int>() : new List<int>(inSelectedList));
            temp.RemoveAll(x => x == 0);
            List<int> tempUp = (inUpList == null ? new List<int>() : new List<int>(inUpList));
            tempUp.RemoveAll(x => x == 0);
            // Relies on the helper returning at least inDatas.Count icons, since the loop indexes
            // Icons up to that count.
            Icons = Container.GetComponentsInChildren(IconPrefab, inDatas.Count);
            for (int i = 0; i < inDatas.Count; i++)
            {
                CharacterIcon icon = Icons[i];
                unitCharacter data = inDatas[i];
                icon.Refresh(data);
                // Selection and the up marker are checked against the icon's Character DataID
                // after Refresh(data) has set it.
                icon.Selected = temp.Contains(icon.Character.DataID);
                icon.ShowUp = tempUp.Contains(icon.Character.DataID);
                icon.name = _prefabName + "_" + i;
            }

            // The sort UI is re-initialised and DoSort is run after the icons have been filled and
            // named in list order.
            SortUi.Initial(ESortType.SortCharacter);
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.gameObject.SetActive(true);
            SortUi.DoSort();
        }

        public void HideList()
        {
            // Makes the same container call Refresh makes, but with a count of zero.
            Container.GetComponentsInChildren(IconPrefab, 0);
        }

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            Container.SortChilds<CharacterIcon, unitCharacter>(inSortOption, inSortDir, false);
            if (ObjectRemove != null)
            {
                // Moves ObjectRemove to the first sibling position after the children are sorted.
                ObjectRemove.SetAsFirstSibling();
            }
        }

        public void OnIconClicked(CharacterIcon inIcon)
        {
            // Focus is set before the new flag is cleared and before the callback runs, so the
            // callback sees the updated FocusIcon.
            SetFocus(inIcon.Character);
            if (inIcon.Character != null)
            {
                ManagerSave.Player.RemoveNewCharacter(inIcon.Character.DataID);
                inIcon.RefreshNewFlag();
            }
            if (OnIconSelectedCallback != null)
            {
                OnIconSelectedCallback(inIcon);
            }
        }

        public void ScrollToIcon(CharacterIcon inIcon)
        {
            if (ScrollRect == null || inIcon == null || Container == null)
            {
                return;
            }
            GridLayoutGroup grid = Container.GetComponent<GridLayoutGroup>();
            if (grid == null)
            {
                return;
            }
            int count = Icons.Count;
            int columns = 1;
            int rows = 1;
            switch (grid.constraint)
            {
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    columns = Mathf.Clamp(grid.constraintCount, 1, int.MaxValue);
                    // Worked example with 5 fixed columns and 23 icons: rows is floor(23/5)-1 = 3.
                    // Icon index 12 is column 2, row 2, giving horizontal 0.4 and vertical 1-2/3,
                    // about 0.33.
                    rows = Mathf.Clamp(Mathf.FloorToInt((float)count / columns) - 1, 1, int.MaxValue);
                    break;
                case GridLayoutGroup.Constraint.FixedRowCount:
                    // With a fixed row count, rows is constraintCount minus one (at least 1), and
                    // columns follow from the icon count divided by rows.
                    rows = Mathf.Clamp(grid.constraintCount - 1, 1, int.MaxValue);
                    columns = Mathf.Clamp(Mathf.FloorToInt((float)count/rows), 1, int.MaxValue);
                    break;
                default:
                    // Flexible grids are not handled, and the scroll position is left unchanged.
                    return;
            }
            // IconIndex is treated as a row-major position in the grid.
            int selfCol = inIcon.IconIndex%columns;
            int selfRow = inIcon.IconIndex/columns;
            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp((float) selfCol/(float) columns, 0f, 1f);
            // A ScrollRect vertical position of 1 is the top, hence the inversion; both axes are
            // clamped to the range 0 to 1.
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1f - (float) selfRow/(float) rows, 0f, 1f);
        }
    }
}
