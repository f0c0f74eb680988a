/*
 * Registry of RecycleableCache pools owned by this framework object, keyed by a string made from
 * T's name plus the source. Each GetCache overload returns the pool already stored under its key,
 * or creates one. A new pool's CacheRoot is named after the key and parented under this object's
 * transform, so pooled objects appear grouped by pool in the hierarchy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    public class RecycleableFramework : Util.Framework
    {
        private Dictionary<string, RecycleableCacheBase> _caches;
        /// <summary>
        /// 快取
        /// </summary>
        public Dictionary<string, RecycleableCacheBase> Caches
        {
            get
            {
                if (null == _caches)
                {
                    _caches = new Dictionary<string, RecycleableCacheBase>();
                }
                return _caches;
            }
        }

        /// <summary>
        /// 取得物件回收池   GAMEOBJECT務必掛非變動物件   方便取GAMEOBJECT
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inInstantiateResource"></param>
        /// <returns></returns>
        public RecycleableCache<T> GetCache<T>(UnityEngine.Object inInstantiateResource) where T : new()
        {
            // Example: T = Enemy with a resource named Goblin gives Enemy_Goblin. Only the
            // resource's name is used, so this overload and the path overload share one pool when
            // the name equals the path. Distinct resources with the same name also share one pool.
            // A null resource fails here, before any pool is made.
            var pstrName = typeof(T).Name + "_" + inInstantiateResource.name;
            // 有無已建立過相同名稱
            RecycleableCacheBase pcachebase;
            if (Caches.TryGetValue(pstrName, out pcachebase))
            {
                return (RecycleableCache<T>)pcachebase;
            }
            // 沒有就建新的
            Debug.Log("Create RecycleableCache<" + typeof(T).Name + "> by prefab : " + inInstantiateResource.name);
            pcachebase = new RecycleableCache<T>(inInstantiateResource);
            // 設定實體名稱
            pcachebase.CacheRoot.name = pstrName;
            // worldPositionStays false keeps CacheRoot's local transform values under this object.
            pcachebase.CacheRoot.transform.SetParent(transform, false);
            Caches.Add(pstrName, pcachebase);
            return (RecycleableCache<T>)pcachebase;
        }

        /// <summary>
        /// 取得物件回收池   GAMEOBJECT務必掛非變動物件   方便取GAMEOBJECT
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inCreateSourcePrefabeName"></param>
        /// <returns></returns>
        public RecycleableCache<T> GetCache<T>(string inCreateSourcePrefabeName) where T : new()
        {
            // Key example: GetCache<Enemy>("Goblin") gives Enemy_Goblin, the same key as a loaded
            // resource named Goblin.
            var pstrName = typeof(T).Name + "_" + inCreateSourcePrefabeName;
            // 有無已建立過相同名稱
            RecycleableCacheBase pcachebase;
            if (Caches.TryGetValue(pstrName, out pcachebase))
            {
                return (RecycleableCache<T>)pcachebase;
            }
            // 沒有就建新的
            Debug.Log("Create RecycleableCache<" + typeof(T).Name + "> by prefab name : " + inCreateSourcePrefabeName);
            pcachebase = new RecycleableCache<T>(inCreateSourcePrefabeName);
            // 設定實體名稱
            pcachebase.CacheRoot.name = pstrName;
            pcachebase.CacheRoot.transform.SetParent(transform, false);
            Caches.Add(pstrName, pcachebase);
            return (RecycleableCache<T>)pcachebase;
        }

        /// <summary>
        /// 取得物件回收池   GAMEOBJECT務必掛非變動物件   方便取GAMEOBJECT
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inCreateCallback"></param>
        /// <returns></returns>
        public RecycleableCache<T> GetCache<T>(Func<T> inCreateCallback) where T : new()
        {
            // The key uses the callback method's declaring type and name, e.g.
            // Bullet_Spawner.MakeBullet for a method MakeBullet on Spawner. Two delegates to the
            // same method therefore share a pool even when they target different instances.
            var pstrName = typeof(T).Name + "_" + inCreateCallback.Method.DeclaringType + "." + inCreateCallback.Method.Name;
            // 有無已建立過相同名稱
            RecycleableCacheBase pcachebase;
            if (Caches.TryGetValue(pstrName, out pcachebase))
            {
                return (RecycleableCache<T>)pcachebase;
            }
            // 沒有就建新的
            Debug.Log("Create RecycleableCache<" + typeof(T).Name + "> by callback : " + inCreateCallback.GetType().FullName);
            pcachebase = new RecycleableCache<T>(inCreateCallback);
            // 設定實體名稱
            pcachebase.CacheRoot.name = pstrName;
            pcachebase.CacheRoot.transform.SetParent(transform, false);
            Caches.Add(pstrName, pcachebase);
            return (RecycleableCache<T>)pcachebase;
        }
    }
}
