/*
 * Keeps a pool of reusable T instances. Generator hands out a recycled item when one is waiting
 * and otherwise builds a new one through CreateCallback, and Recycle puts items back. Items made
 * from a loaded object or a Resources path are MonoBehaviours whose GameObjects are parked under
 * the base class's CacheRoot while pooled, then reactivated and detached when handed out. Items
 * made by a custom callback are pooled as plain objects. A constructor that rejects its input logs
 * an error and leaves CreateCallback null, so Generator can then only return recycled items or
 * default(T).
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// 物件回收池
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RecycleableCache<T> : RecycleableCacheBase where T : new()
    {
        /// <summary>
        /// 宣告委派
        /// </summary>
        public Func<T> CreateCallback { get; private set; }
        /// <summary>
        /// 存放物件
        /// </summary>
        private List<T> _caches;
        /// <summary>
        /// 存放物件
        /// </summary>
        public List<T> Caches
        {
            get
            {
                if (null == _caches)
                {
                    _caches = new List<T>();
                }
                return _caches;
            }
        }
        /// <summary>
        /// 使用prefabe的圖片名稱
        /// </summary>
        public string CreateSourcePrefabeName
        {
            get;
            set;
        }
        /// <summary>
        /// 是否為MONO BEHAVIOUR類型
        /// </summary>
        public bool IsTypeofMonoBehavior
        {
            get;
            private set;
        }
        /// <summary>
        /// instance
        /// </summary>
        public UnityEngine.Object InstantiateResource
        {
            get;
            private set;
        }

        /// <summary>
        /// Pool that clones an already loaded object. The resource is checked before T, and either
        /// failure leaves the pool without a create function.
        /// </summary>
        public RecycleableCache(UnityEngine.Object inInstantiateResource)
        {
            // check input
            this.InstantiateResource = inInstantiateResource;
            if (null == this.InstantiateResource)
            {
                Debug.LogError("RecycleableCache Error: InstantiateResource can not be null");
                return;
            }
            // check type
            if (!typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
            {
                Debug.LogError("RecycleableCache Error: Only typeof MonoBehavior can use CreateSourcePrefabName mode.");
                return;
            }
            // prepare create function;
            this.IsTypeofMonoBehavior = true;
            // IsTypeofMonoBehavior makes Generator and Recycle manage each item's GameObject.
            this.CreateCallback = DefaultCreateCallback;
            this.ObjectType = typeof(T);
        }

        /// <summary>
        /// Pool that loads its source from a Resources path. Unlike the object constructor, a
        /// failed load is only logged, and the create function is still installed.
        /// </summary>
        public RecycleableCache(string inCreateSourcePrefabeName)
        {
            // check type
            if (!typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
            {
                Debug.LogError("RecycleableCache Error: Only typeof MonoBehavior can use CreateSourcePrefabName mode.");
                return;
            }
            // check input
            if (string.IsNullOrEmpty(inCreateSourcePrefabeName))
            {
                Debug.LogError("RecycleableCache Error: CreateSourcePrefabeName is null or empty.");
                return;
            }
            this.CreateSourcePrefabeName = inCreateSourcePrefabeName;
            // create real instance
            this.InstantiateResource = Resources.Load(this.CreateSourcePrefabeName);
            if (this.InstantiateResource == null)
            {
                Debug.LogError("Load source prefab " + this.CreateSourcePrefabeName + " failed.");
            }
            // prepare create function;
            this.IsTypeofMonoBehavior = true;
            this.CreateCallback = DefaultCreateCallback;
            this.ObjectType = typeof(T);
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="inCreateCallback">指定要呼叫的建構函式</param>
        public RecycleableCache(Func<T> inCreateCallback)
        {
            if (null == inCreateCallback)
            {
                Debug.LogError("RecycleableCache Error: CreateCallback is null.");
                return;
            }
            // Callback pools leave IsTypeofMonoBehavior false, so their items are never activated,
            // deactivated or reparented by the pool.
            CreateCallback = inCreateCallback;
            ObjectType = typeof(T);
        }

        /// <summary>
        /// 釋放物件
        /// </summary>
        public override void Destroy()
        {
            // Runs the base cleanup and then empties the list, so Generator creates fresh items
            // afterwards.
            base.Destroy();
            // 清除CACHES
            Caches.Clear();
        }
        /// <summary>
        /// 取得UNITY GAMEOBJECT
        /// </summary>
        /// <param name="inT"></param>
        /// <returns></returns>
        private GameObject GetGameObject(T inT)
        {
            // Only called for MonoBehaviour pools, where T derives from MonoBehaviour and the cast
            // succeeds.
            var cachemonobehavior = (MonoBehaviour)(object)inT;
            return null == cachemonobehavior ? null : cachemonobehavior.gameObject;
        }

        /// <summary>
        /// 重新生產  表格類或是method泛型
        /// </summary>
        /// <returns></returns>
        public T Generator()
        {
            T t = default(T);
            // 從暫存取得   
            if (Caches.Count > 0)
            {
                // Takes the oldest recycled item first; RemoveAt(0) shifts the remaining entries
                // down.
                t = Caches[0];
                Caches.RemoveAt(0);
                // 重置位置
                if (IsTypeofMonoBehavior)
                {
                    GameObject pgameObject = GetGameObject(t);
                    if (null != pgameObject)
                    {
                        // 回復原先的物件
                        pgameObject.SetActive(true);
                        // SetParent(null, false) moves the object to the scene root and keeps its
                        // local position, rotation and scale values.
                        pgameObject.transform.SetParent(null, false);
                        Animator animator = pgameObject.GetComponent<Animator>();
                        if (null != animator)
                        {
                            // Animators are re-enabled unconditionally. Recycle leaves objects
                            // that have an Animator active, because it only deactivates objects
                            // without one.
                            animator.enabled = true;
                        }
                    }
                }
            }
            else if (null != CreateCallback)
            {
                // 創建
                t = CreateCallback();
            }
            // 取結果
            if (IsNullOrEmpty(t))
            {
                // Reached when the pool is empty and there is no create function, or when the
                // create function returned null or default.
                Debug.LogError("RecycleableCache Error : Generator " + typeof(T).Name + " failed.");
            }
            return t;
        }

        /// <summary>
        /// 回收物件
        /// </summary>
        /// <param name="inT"></param>
        public void Recycle(T inT)
        {
            // Null items are ignored rather than pooled.
            if (null == (object)inT)
            {
                return;
            }
            // 先放到暫存
            Caches.Add(inT);
            // 重置位置
            if (IsTypeofMonoBehavior)
            {
                GameObject pgameObject = GetGameObject(inT);
                // Without a CacheRoot the item is still pooled, but it stays where it is and stays
                // active.
                if (null != pgameObject
                    && CacheRoot != null)
                {
                    // 設置父物件
                    pgameObject.transform.SetParent(CacheRoot.transform, false);
                    // 先關掉
                    Animator animator = pgameObject.GetComponent<Animator>();
                    // Objects with an Animator stay active under CacheRoot; only those without one
                    // are hidden.
                    if (pgameObject != null && animator == null)
                    {
                        pgameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 預設建構函式
        /// </summary>
        /// <returns></returns>
        private T DefaultCreateCallback()
        {
            // Clones InstantiateResource. When the resource is a prefab, the clone is a
            // GameObject, and the T component is taken from it.
            UnityEngine.Object inRealObject = UnityEngine.Object.Instantiate(InstantiateResource);
            if (inRealObject == null)
            {
                Debug.LogError("RecycleableCache Error:Instantiate resource failed.");

                return default(T);
            }

            // 實體化
            try
            {
                GameObject pgameObject = (object)inRealObject as GameObject;

                if (null != pgameObject)
                {
                    // Convert.ChangeType passes the component through when it already is a T; a
                    // missing component yields null.
                    return (T)Convert.ChangeType(pgameObject.GetComponent(typeof(T)), typeof(T));
                }
                else
                {
                    // A clone that is not a GameObject, such as a component clone, is converted
                    // directly; an incompatible type throws and ends in the catch below.
                    T rt = (T)Convert.ChangeType(inRealObject, typeof(T));
                    if (IsNullOrEmpty(rt))
                    {
                        Debug.LogError("RecycleableCaceh Error: Component " + typeof(T) + " is not found in Prefab[" + CreateSourcePrefabeName + "] ");
                    }
                    return rt;
                }
            }
            catch (Exception e)
            {
                Debug.Log(inRealObject.GetType() + " Convert to " + typeof(T) + " failed.");
                Debug.Log(e);
                return default(T);
            }
        }

        /// <summary>
        /// Compares against default(T), which for reference types is null.
        /// </summary>
        private static bool IsNullOrEmpty(T inT)
        {
            return EqualityComparer<T>.Default.Equals(inT, default(T));
        }
    }
}
