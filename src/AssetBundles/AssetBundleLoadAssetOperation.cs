/*
 * Wraps an asset that is already loaded as a finished enumerator: MoveNext returns false at once,
 * so waiting on it takes no steps. GetAsset casts with as, giving null on a type mismatch.
 */
using System.Collections;

namespace AssetBundles
{
    /// <summary>
    /// 讀取中的資源：模擬模式下一開始就已讀完
    /// </summary>
    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        readonly UnityEngine.Object m_Asset;

        public AssetBundleLoadAssetOperation(UnityEngine.Object inAsset)
        {
            m_Asset = inAsset;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return m_Asset as T;
        }

        public object Current { get { return null; } }
        public bool MoveNext() { return false; }
        public void Reset() { }
    }
}
