/*
 * Keeps a set of pooled UI child objects in step with a list of data. GetComponentsInChildren
 * reuses, hides or instantiates prefab copies until exactly the requested number are active.
 * RefreshChildrenComponentsInChildren then hands one data item to each child through
 * BaseChildComponent.SetData. SortChilds reorders existing children by members named in a
 * SortOption, and AddComponentInChildren reactivates or creates a single child. The pooling and
 * sorting paths both finish by toggling the nearest UI_ScrollRectOcclusion ancestor off and on and
 * calling its Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace UGui
{
    /// <summary>
    /// Base for list items bound by RefreshChildrenComponentsInChildren; subclasses override
    /// OnRefresh to redraw themselves from Data.
    /// </summary>
    public abstract class BaseChildComponent : MonoBehaviour
    {
        public object Data { get; protected set; }
        /// <summary>
        /// Position in the sorted order, written by SortChilds together with the sibling index.
        /// </summary>
        public int IconIndex { get; set; }

        /// <summary>
        /// Stores the item before calling OnRefresh, so an override always sees the new Data.
        /// </summary>
        public void SetData(object inData)
        {
            this.Data = inData;
            OnRefresh();
        }

        public virtual void OnRefresh()
        {      
        }
    }

    public static class GameObjectExtensions
    {
        /// <summary>
        /// Deactivates every T on this object and below, including ones already inactive, without
        /// destroying any, so they stay in the hierarchy for the pooling methods to reuse.
        /// </summary>
        public static void HideComponentsInChildren<T>(this GameObject inGameObject, T inChildRes)
         where T : MonoBehaviour
        {
            T[] childs = inGameObject.GetComponentsInChildren<T>(true);
            foreach (var child in childs)
            {
                child.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns inCount active T components, reusing those already in the hierarchy and
        /// instantiating copies of inChildRes for any shortfall. With 5 existing and inCount 3, the
        /// first three are activated and moved last in that order and the other two are hidden.
        /// With 2 existing and inCount 4, both are reused and two new copies are parented here.
        /// Each active item is moved to the end in turn, so their sibling order matches the
        /// returned list.
        /// </summary>
        public static List<T> GetComponentsInChildren<T>(this GameObject inGameObject, T inChildRes, int inCount)
            where T : MonoBehaviour
        {
            List<T> childs = new List<T>();

            // Inactive objects are included so that previously hidden pooled items are found
            // again; the search also covers this object itself and deeper descendants, not only
            // direct children.
            T[] existChilds = inGameObject.GetComponentsInChildren<T>(true);

            if (existChilds.Length >= inCount)
            {
                for (int i = 0; i < existChilds.Length; i++)
                {
                    T child = existChilds[i];
                    if (i >= inCount)
                    {
                        child.gameObject.SetActive(false);
                        continue;
                    }

                    childs.Add(child);

                    child.gameObject.SetActive(true);
                    child.transform.SetAsLastSibling();
                }
            }
            else if (existChilds.Length < inCount)
            {
                for (int i = 0; i < inCount; i++)
                {
                    if (i < existChilds.Length)
                    {
                        T child = existChilds[i];

                        childs.Add(child);

                        child.gameObject.SetActive(true);
                        child.transform.SetAsLastSibling();
                        continue;
                    }

                    T newChild = GameObject.Instantiate<T>(inChildRes);
                    // A failed copy is logged and skipped, which leaves the returned list shorter
                    // than inCount.
                    if (newChild == null)
                    {
                        Debug.LogError("Instantiate " + typeof(T).Name + " failed.");
                        continue;
                    }

                    childs.Add(newChild);

                    newChild.gameObject.SetActive(true);
                    // Passing false keeps the prefab's local layout values relative to the new
                    // parent instead of preserving its world position.
                    newChild.transform.SetParent(inGameObject.transform, false);
                    newChild.transform.SetAsLastSibling();
                }
            }


            // 重置所有父亲節點的UIScrollRectOcculusion
            UI_ScrollRectOcclusion parentScrollRect = inGameObject.GetComponentInParent<UI_ScrollRectOcclusion>();
            // Toggling the ancestor off and on and then calling Init(false) makes the occlusion
            // component run its enable handling and initialisation again over the changed set of
            // items.
            if (parentScrollRect != null)
            {
                parentScrollRect.transform.gameObject.SetActive(false);
                parentScrollRect.transform.gameObject.SetActive(true);
                parentScrollRect.Init(false);
            }

            return childs;
        }

        /// <summary>
        /// Binds a data list to pooled children. A null list hides them all and returns an empty
        /// list; otherwise child i receives item i through SetData and is renamed to the full type
        /// name plus the index, for example UGui.ItemView_2 for the third item of a type ItemView
        /// in namespace UGui.
        /// </summary>
        public static List<TChild> RefreshChildrenComponentsInChildren<TChild, TSource>(this GameObject inGameObject, TChild inChildPrefab, List<TSource> inDataSoucre)
           where TChild : BaseChildComponent
        {
            if (inDataSoucre == null)
            {
                HideComponentsInChildren<TChild>(inGameObject, inChildPrefab);
                return new List<TChild>();
            }

            int count = inDataSoucre.Count;
            List<TChild> childs = GetComponentsInChildren<TChild>(inGameObject, inChildPrefab, count);
            string typeName = typeof(TChild).ToString();
            for (int i = 0; i < count; ++i)
            {
                // Indexing relies on the pool having returned at least count entries.
                TChild child = childs[i];
                var data = inDataSoucre[i];
                
                child.SetData(data);
                child.name = typeName + "_" + i;
            }
            return childs;
        }

        

        /// <summary>
        /// Sorts child items by the members of TSource listed in inOption.FieldNames, all in
        /// direction inDir: the first name is the primary key and each later one breaks ties. For
        /// FieldNames {"A","B"}, items are ordered by A, then by B among items with equal A. When
        /// sorting cannot proceed, the items come back in their current hierarchy order. This
        /// covers at most one item, no names, an unknown name, or any exception.
        /// </summary>
        public static List<TChild> SortChilds<TChild, TSource>(this GameObject inGameObject, SortOption inOption, ESortDirection inDir, bool inIncludeInactive = false)
            where TChild : BaseChildComponent
        {
            // When only active items are searched, the occlusion ancestor is first asked to enable
            // all its items, so they are picked up by the search below.
            if (!inIncludeInactive)
            {
                UI_ScrollRectOcclusion parentScrollRect = inGameObject.GetComponentInParent<UI_ScrollRectOcclusion>();
                if (parentScrollRect != null)
                {
                    parentScrollRect.EnableAllItems();
                }
            }

            TChild[] elements = inGameObject.GetComponentsInChildren<TChild>(inIncludeInactive);
            if (elements == null)
            {
                return new List<TChild>();
            }

            if (elements.Length <= 1)
            {
                return elements.ToList();
            }

            // 沒有設定排列
            if (inOption == null || inOption.FieldNames == null || inOption.FieldNames.Length == 0)
            {
                return elements.ToList();
            }

            try
            {
                // 先重新排一次小圖標
                var ele_type = typeof(TSource);
                // Names are resolved on TSource, and only the first member matching each name is
                // used.
                var members = ele_type.GetMember(inOption.FieldNames[0]);
                if (members.Length == 0)
                {
                    Debug.LogError(ele_type.Name + " Member[" + inOption.FieldNames[0] + "] not found");
                    return elements.ToList();
                }

                var member = members[0];
                // Any member that is not a property is treated as a field; the cast yields null
                // for other member kinds.
                var pi = member as System.Reflection.PropertyInfo;

                IOrderedEnumerable<TChild> orderedElements = pi != null
                    ? SortHelper.OrderByProperty(elements, pi, inDir)
                    : SortHelper.OrderByField(elements, member as System.Reflection.FieldInfo, inDir);
                for (var i = 1; i < inOption.FieldNames.Length; i++)
                {
                    var fieldName = inOption.FieldNames[i];
                    members = ele_type.GetMember(fieldName);
                    if (members.Length == 0)
                    {
                        Debug.LogError(ele_type.Name + " Member[" + fieldName + "] not found");
                        return elements.ToList();
                    }

                    member = members[0];
                    pi = member as System.Reflection.PropertyInfo;
                    orderedElements = pi != null
                        ? SortHelper.ThenByProperty(orderedElements, pi, inDir)
                        : SortHelper.ThenByField(orderedElements, member as System.Reflection.FieldInfo, inDir);
                }

                List<TChild> list = orderedElements.ToList();
                // Sibling index and IconIndex both take the sorted position, so element 0 becomes
                // the first child of its parent.
                for (int i = 0; i < list.Count; i++)
                {
                    TChild child = list[i];
                    child.transform.SetSiblingIndex(i);
                    child.IconIndex = i;
                }

                // Toggling this object and then the occlusion ancestor off and on, followed by
                // Init(true), makes them run their enable handling again with the new order.
                inGameObject.SetActive(false);
                inGameObject.SetActive(true);

                // 重置所有父亲節點的UIScrollRectOcculusion
                UI_ScrollRectOcclusion parentScrollRect = inGameObject.GetComponentInParent<UI_ScrollRectOcclusion>();
                if (parentScrollRect == null)
                {
                    return list;
                }
                parentScrollRect.transform.gameObject.SetActive(false);
                parentScrollRect.transform.gameObject.SetActive(true);
                parentScrollRect.Init(true);

                return list;
            }
            catch (System.Exception eee)
            {
                Debug.LogError(eee);
                return elements.ToList();
            }
        }

        /// <summary>
        /// Returns one active T. The first T whose own activeSelf is false is reactivated and moved
        /// last; if there is none, a new copy of inChildRes is parented here. Returns null if
        /// instantiation fails. An item that is active itself but sits under an inactive parent
        /// counts as in use.
        /// </summary>
        public static T AddComponentInChildren<T>(this GameObject inGameObject, T inChildRes)
         where T : MonoBehaviour
        {
            T[] childs = inGameObject.GetComponentsInChildren<T>(true);
            for (int i = 0; i < childs.Length; i++)
            {
                if (childs[i].gameObject.activeSelf)
                {
                    continue;
                }

                var child = childs[i];
                child.gameObject.SetActive(true);
                child.transform.SetAsLastSibling();
                return child;
            }

            T newChild = GameObject.Instantiate<T>(inChildRes);
            if (newChild == null)
            {
                Debug.LogError("Instantiate " + typeof(T).Name + " failed.");
                return null;
            }

            newChild.gameObject.SetActive(true);
            newChild.transform.SetParent(inGameObject.transform, false);
            newChild.transform.SetAsLastSibling();
            return newChild;
        }

        /// <summary>
        /// Assigns the layer to this object and, through the recursive call on each child
        /// transform, to every descendant.
        /// </summary>
        public static void SetLayer(this GameObject inGameObject, int layer, bool inRecursive = false)
        {
            inGameObject.layer = layer;
            foreach (Transform tran in inGameObject.transform)
            {
                tran.gameObject.SetLayer(layer, inRecursive);
            }
        }
    }
}
