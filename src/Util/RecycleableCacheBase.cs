/*
 * Abstract base holding a root GameObject for cached objects, created on the first read of
 * CacheRoot. Destroy removes it and clears the field, so the next read creates a new root.
 */
using System;
using UnityEngine;

namespace Util
{
    public abstract class RecycleableCacheBase
    {
        private GameObject _cacheRoot;
        public Type ObjectType { get; protected set;}
        public GameObject CacheRoot
        {
            get { return _cacheRoot ?? (_cacheRoot = new GameObject("RecycleableCache")); }
            set { _cacheRoot = value; }
        }

        public virtual void Destroy()
        {
            if (_cacheRoot != null)
            {
                UnityEngine.Object.Destroy(_cacheRoot);
            }
            _cacheRoot = null;
        }
    }
}
