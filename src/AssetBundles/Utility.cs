/*
 * Maps the running platform to an asset bundle folder name; the Windows player and editor share
 * one name, as do the macOS pair, and every platform not listed falls to Linux.
 */
using UnityEngine;

namespace AssetBundles
{
    /// <summary> 各平台的 AssetBundle 資料夾名稱 </summary>
    public static class Utility
    {
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor: return "Windows";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor: return "OSX";
                default: return "Linux";
            }
        }
    }
}
