/*
 * Spawns visual-effect prefabs from Resources through the object pool and decides whether each
 * spawned instance removes itself. The name-based Play looks in the original folder first and then
 * in the UGUI folder, then passes the loaded prefab to the object-based Play. That method creates
 * the pooled instance and, depending on bAutoKill, adds and configures a PlayVfxObject component
 * or removes one.
 */
using UnityEngine;

namespace Obrivel
{
    public class VisualEffectSingleton : Singleton<VisualEffectSingleton>
    {
        protected VisualEffectSingleton() { }
        public static readonly string AssetPath = "skill/";         // 原路徑
        public static readonly string NewAssetPath = "EffectPrefab/";      // 新用路徑(UGUI)

        public GameObject Play(string inName, Vector3 inPos, Vector3 inDir, bool bAutoKill = true, float duration = 0f)
        {
            if (string.IsNullOrEmpty(inName))
            {
                return null;
            }

            // The original folder is tried first, so when both folders hold a prefab with this
            // name, the one under AssetPath is used.
            string path = AssetPath + inName;
            GameObject gmoPrefab = Resources.Load<GameObject>(path);
            if (gmoPrefab == null)
            {
                // 開放新路徑(UGUI)
                path = NewAssetPath + inName;
                gmoPrefab = Resources.Load<GameObject>(path);
                if (gmoPrefab == null)
                {
                    // Only the second path tried is logged.
                    Debug.LogWarning("VisualEffectSingleton Play() path not found:\n(" + path + ")");
                    return null;
                }
            }

            return Play(gmoPrefab, inPos, inDir, bAutoKill, duration);
        }
        public GameObject Play(GameObject inObject, Vector3 inPos, Vector3 inDir, bool bAutoKill = true, float duration = 0f)
        {
            // inDir holds Euler angles in degrees, which are turned into a rotation here.
            GameObject gmoObj = ObjectPoolManager.CreatePooled(inObject, inPos, Quaternion.Euler(inDir));
            if (gmoObj == null)
            {
                Debug.LogWarning("VisualEffectSingleton Play() object not found:\n(" + inObject + ")");
                return null;
            }

            // 設定是否自動消失
            if (bAutoKill)
            {
                PlayVfxObject _playVfxObjScript = gmoObj.GetComponent<PlayVfxObject>();
                if (_playVfxObjScript == null)
                {
                    // 沒有 LifeTime 腳本就增加一個
                    _playVfxObjScript = gmoObj.AddComponent<PlayVfxObject>();
                }
                // A zero duration leaves PlayVfxObject's own lifetime unchanged, and any other
                // value is passed to SetLifeTime.
                if (duration != 0f)
                {
                    _playVfxObjScript.SetLifeTime(duration);
                }
            }
            else
            {
                // If the instance already carries a PlayVfxObject, for example one added by an
                // earlier auto-kill Play, that component is removed so it cannot end the effect.
                PlayVfxObject _playVfxObjScript = gmoObj.GetComponent<PlayVfxObject>();
                if (_playVfxObjScript != null)
                {
                    // 有 LifeTime 腳本就移除
                    GameObject.Destroy(_playVfxObjScript);
                }
            }

            return gmoObj;
        }

        /// <summary>
        /// 特效是否存在
        /// </summary>
        /// <param name="inName">特效名稱</param>
        public bool IsEffectExist(string inName)
        {
            // Only the UGUI folder is checked, so an effect that exists only under AssetPath
            // returns false here even though Play(string) would load it.
            string path = NewAssetPath + inName;
            return Resources.Load(path) != null;
        }
    }
}
