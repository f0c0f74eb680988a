/*
 * Fills the chapter list with one bar per chapter event and renames each bar by its position. It
 * then scrolls the list toward the player's progress, using the saved highest chapter, whether its
 * last stage is passed, and the game data's chapter count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UGui;

public class MainBattleChapterUI : MonoBehaviour
{
    public GridLayoutGroup ChapterBarContainer;
    public GeneralChapterBar ChapterBarPrefab;
    public List<GeneralChapterBar> ChapterBars;
    public ScrollRect ChapterBarScrollRect;
    private string _prefabName = string.Empty;

    public void Refresh(List<baseEvent> CharpterEventList)
    {
        if (string.IsNullOrEmpty(_prefabName))
        {
            _prefabName = ChapterBarPrefab.name;
        }
        
        ChapterBars = ChapterBarContainer.gameObject.GetComponentsInChildren(ChapterBarPrefab,
            CharpterEventList.Count);
        for (int i = 0; i < CharpterEventList.Count; i++)
        {
            // The loop indexes the returned bars by event position, so the container must yield at
            // least one bar per event.
            ChapterBars[i].RefreshChapterBar(CharpterEventList[i]);
            ChapterBars[i].name = _prefabName + "_" + i;
        }
        
        // 取得當前章節與最後一章
        float currentChapter = ManagerSave.Flags.GetMainBattleEventMaxChapterIndex();
        float lastChapter = ManagerData.GameData.GetMainBattleEventMaxChapterIndex();
        
        if (ManagerSave.Flags.IsPassMainBattleEventLastStage())
        {
            currentChapter += 1f;
        }
        else
        {
            currentChapter -= 1f;
        }

        // Example: with 10 chapters and saved chapter 4 whose last stage is not passed, the value
        // is 3, so the position is 1 - 3/10 = 0.7, where 1 is the top of the list.
        ChapterBarScrollRect.verticalNormalizedPosition = 1 - (currentChapter / lastChapter);
    }
}
