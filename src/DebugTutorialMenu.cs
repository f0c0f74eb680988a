/*
 * Sets or deletes the PlayerPrefs flag under TutorialManager.AllTutorialByPassKey; setting writes
 * 1, clearing removes the key entirely.
 */
using UnityEngine;

/// <summary>
/// 除錯用: 略過全部教學 (TutorialManager 啟動時讀取)
/// </summary>
public static class DebugTutorialMenu
{
    public static void ByPassAll()
    {
        PlayerPrefs.SetInt(TutorialManager.AllTutorialByPassKey, 1);
    }

    public static void ClearPassAll()
    {
        PlayerPrefs.DeleteKey(TutorialManager.AllTutorialByPassKey);
    }
}
