/*
 * Fills a grid of chapter bars from a list of chapter events, one bar per event in list order;
 * ActivityBattlePage builds that list.
 */
using UnityEngine;
using UGui;
using System.Collections.Generic;

public class ActivityBattleChapterUI : MonoBehaviour {

    #region Unity Editor
    public UnityEngine.UI.GridLayoutGroup ChapterBarContainer;
    public GeneralActivityChapterBar ChapterBarPrefab;
    public List<GeneralActivityChapterBar> ChapterBars;
    public UnityEngine.UI.ScrollRect ChapterBarScrollRect;
    #endregion


    public void Refresh(List<baseEvent> CharpterEventList)
    {
        // The loop indexes ChapterBars by event position, so the returned list must hold at least
        // CharpterEventList.Count bars.
        ChapterBars = ChapterBarContainer.gameObject.GetComponentsInChildren<GeneralActivityChapterBar>(ChapterBarPrefab, CharpterEventList.Count);
        for (int i = 0; i < CharpterEventList.Count; i++)
        {
            ChapterBars[i].RefreshChapterBar(CharpterEventList[i]);
        }
    }
}
