/*
 * Keeps a grid of GeneralIcon children under Container in step with a list of data items and lets
 * callers look up, focus, sort and scroll to them. Refresh asks an extension method for one icon
 * per source item, binds each item, clears its selection and focus, and stamps a name and
 * IconIndex from the item's position. Sort reorders the children and renames them with the prefab
 * name cached by Refresh, so Refresh is expected to run first. The Icons list is the shared state
 * that the lookup, focus and scroll methods all read.
 */
using DG.Tweening;
using ZalviMex.Define;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GeneralIconListUI : MonoBehaviour
    {
        public GeneralIcon IconPrefab;
        public Transform ObjectRemove;
        public GridLayoutGroup Container;
        public ScrollRect ScrollRect;
        public Canvas PanelCanvas;

        /// <summary>
        /// Taken once from IconPrefab.name on the first Refresh and reused, so every icon is named
        /// "&lt;prefab name&gt;_&lt;index&gt;" on every later Refresh or Sort.
        /// </summary>
        private string _prefabName = string.Empty;

        public GeneralIcon FocusIcon { get; set; }

        public List<GeneralIcon> Icons { get; protected set; }

        public Type ElementDataType { get; protected set; }

        public void Refresh<T>(List<T> inSources)
        {
            if (string.IsNullOrEmpty(_prefabName))
            {
                _prefabName = IconPrefab.name;
            }

            // The extension is given the prefab and the needed count, and the loop below indexes
            // its result from 0 to inSources.Count - 1, so it must return at least that many
            // icons.
            Icons = Container.gameObject.GetComponentsInChildren<GeneralIcon>(IconPrefab, inSources.Count);
            // Records the element type of the most recent Refresh.
            ElementDataType = typeof(T);
            for (int i = 0; i < inSources.Count; ++i)
            {
                GeneralIcon inIcon = Icons[i];
                T bData = inSources[i];
                inIcon.Refresh(bData);
                // Selection and focus are cleared on every bound icon, so none carries that state
                // into the new data.
                inIcon.Selected = false;
                inIcon.Focus = false;
                inIcon.name = _prefabName + "_" + i;
                // IconIndex is the grid position that ScrollToIcon turns into a scroll offset.
                inIcon.IconIndex = i;
                inIcon.ReSort(PanelCanvas);
            }
        }

        public void Sort<T>(SortOption inOption, ESortDirection inDir)
        {
            // Icons is replaced by the reordered list, and the loop renames each icon so its
            // suffix matches its new position.
            Icons = Container.gameObject.SortChilds<GeneralIcon, T>(inOption, inDir);
            for (int i = 0; i < Icons.Count; ++i)
            {
                GeneralIcon bIcon = Icons[i];
                bIcon.name = _prefabName + "_" + i;
            }

            if (ObjectRemove != null)
            {
                // After the reorder, ObjectRemove is moved to the first position in its parent's
                // child order.
                ObjectRemove.SetAsFirstSibling();
            }
        }

        public GeneralIcon GetIcon<T>(T inData)
        {
            if (inData == null)
            {
                return null;
            }
            // The cast to object makes this a reference comparison, so only the instance that was
            // bound matches, not an equal copy.
            return Icons.Find(x => x.GetData<T>() == (object)inData);
        }

        public GeneralIcon GetIcon<T>(T inData, string inFieldName)
        {
            if (inData == null || string.IsNullOrEmpty(inFieldName))
            {
                return null;
            }

            try
            {
                Type bType = typeof(T);
                // GetProperty finds public properties only, so a name that matches only a field
                // returns null here.
                PropertyInfo inProp = bType.GetProperty(inFieldName);
                if (inProp == null)
                {
                    return null;
                }
                // Reads the named property from each icon's Data and from inData and compares them
                // with object.Equals, so boxed values compare by value; the first match wins. If
                // reading a value throws, for example when an icon's Data is not a T, the catch
                // below returns null.
                return Icons.Find(x => object.Equals(inProp.GetValue(x.Data, null), inProp.GetValue(inData, null)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SetFocus(GeneralIcon inIcon = null)
        {
            foreach (GeneralIcon bIcon in Icons)
            {
                // When inIcon is in the list, exactly that icon is focused; passing null clears
                // focus on every icon.
                bIcon.Focus = inIcon != null && bIcon == inIcon;
            }
            FocusIcon = inIcon;
        }

        public void ScrollToHead()
        {
            // Both normalized positions are set to 1; for a ScrollRect a vertical value of 1 is
            // the top of the content.
            ScrollRect.horizontalNormalizedPosition = 1f;
            ScrollRect.verticalNormalizedPosition = 1f;
        }

        public void ScrollToIcon(GeneralIcon inIcon)
        {
            if (ScrollRect == null || inIcon == null)
            {
                return;
            }

            // The grid is treated as constraintCount icons per row over visibleCount rows. For
            // example, 20 icons with 4 fixed columns give constraintCount 4 and visibleCount
            // floor(20 / 4) - 1 = 4; with 3 fixed rows, visibleCount is 2 and constraintCount is
            // floor(20 / 2) = 10. Clamping both to at least 1 keeps the divisors below non-zero.
            int iTotalCount = Icons.Count;
            int constraintCount = 1; //垂直方向的Icon個數
            int visibleCount = 1; //可見的總個數
            //iOS有時會出發除以0的錯誤，所以做了特別的除錯的方式
            switch (Container.constraint)
            {
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    constraintCount = Mathf.Clamp(Container.constraintCount, 1, int.MaxValue);
                    visibleCount = Mathf.Clamp(Mathf.FloorToInt(iTotalCount / (float)constraintCount) - 1, 1, int.MaxValue);
                    break;
                case GridLayoutGroup.Constraint.FixedRowCount:
                    visibleCount = Mathf.Clamp(Container.constraintCount - 1, 1, int.MaxValue);
                    constraintCount = Mathf.Clamp(Mathf.FloorToInt(iTotalCount / (float)visibleCount), 1, int.MaxValue);
                    break;
                // A flexible grid has no fixed constraint, so the method returns without
                // scrolling.
                default:
                    return;
            }

            // Example with constraintCount 4 and visibleCount 4: icon 13 sits at column 1, row 3,
            // so horizontal is 1 / 4 = 0.25 and vertical is 1 - 3 / 4 = 0.25. Both are clamped to
            // the 0 to 1 range.
            int iPosX = inIcon.IconIndex % constraintCount;
            int iPosY = inIcon.IconIndex / constraintCount;
            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp(iPosX / (float)constraintCount, 0f, 1f);
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1f - (iPosY / (float)visibleCount), 0f, 1f);
        }

        public void HideList()
        {
            // Asks the same extension for zero icons; Icons is not reassigned here, so it still
            // holds the previous list.
            Container.gameObject.GetComponentsInChildren<GeneralIcon>(IconPrefab, 0);
        }
    }
}
