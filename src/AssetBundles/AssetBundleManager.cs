/*
 * Stands in for asset bundle loading by reading assets from Resources: LoadAssetAsync ignores the
 * bundle name, and the download and cache queries answer as if nothing needs fetching (empty
 * lists, zero sizes, all done). Initialize sets bError when simulation mode is off, logs it, and
 * returns null rather than a coroutine. Awake records the scene's component as Instance;
 * everything else is static.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// 資源包管理。這裡沒有建置好的資源包，只支援模擬模式(ManagerBundle.SimulationNoBundle)：
    /// 資源一律從Resources讀取，沒有要下載的資源包。
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        public static AssetBundleManager Instance { get; set; }
        public static string BaseDownloadingURL { get; private set; }
        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }
        public static string[] ActiveVariants = new string[0];
        public static bool bError;

        public static bool IsSimulateAssetBundle { get { return ManagerBundle.GameBundle.SimulationNoBundle; } }
        public static bool IsGameDataNoBundle { get { return ManagerBundle.GameBundle.GameDataNoBundle; } }

        void Awake()
        {
            Instance = this;
        }

        public static void SetSourceAssetBundleURL(string inUrl)
        {
            BaseDownloadingURL = inUrl;
        }

        public static IEnumerator Initialize()
        {
            // bError is the only state Initialize changes; callers that check it see true whenever
            // the game is not set to simulate bundles.
            bError = !IsSimulateAssetBundle;
            if (bError)
            {
                Debug.LogError("No asset bundles to load from " + BaseDownloadingURL + ": only the simulation mode runs here.");
            }
            return null;
        }

        /// <summary>
        /// inBundleName is not used; inAssetName must be a path under a Resources folder, and a
        /// missing asset gives an operation whose GetAsset returns null.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string inBundleName, string inAssetName, Type inType)
        {
            return new AssetBundleLoadAssetOperation(Resources.Load(inAssetName, inType));
        }

        public static List<string> GetNoCachedAssetName(List<string> inBundleNames) { return new List<string>(); }
        public static long GetDownloadSize(string inBundleName) { return 0; }
        public static void LoadAssetBundleAll(string inBundleName) { }
        public static List<string> GetAllDownloadMap() { return new List<string>(); }
        public static long GetDownloadProgress(IEnumerable inBundleNames) { return 0; }
        public static bool IsAllDownloadDone() { return true; }
        public static bool CheckLoadedAsset(List<string> inBundleNames) { return true; }
        public static void UnloadAssetBundle(string inBundleName) { }
    }
}
