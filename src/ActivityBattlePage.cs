/*
 * Switches the activity battle area between a list of chapters and the stage list of one chapter,
 * and opens the ranking panel. Refresh dispatches on CurrentPage. The chapter page collects the
 * first stage of each chapter that passes the event precondition check. The stage page builds an
 * ActivityBattleData for GotoEvent. ABChapterUi and ABStageUi are toggled so only one is active.
 * BaseEventPanel sets CurrentPage and GotoEvent before calling Refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using Obrivel;
using UGui;
using Util;

public class ActivityBattlePage : MonoBehaviour
{
    #region Unity Editor
    public ActivityBattleChapterUI ABChapterUi;
    public ActivityBattleStageUI ABStageUi;
    public BaseEventPanel Panel;
    #endregion

    public baseEvent GotoEvent;

    public ActivityBattlePage.eActivityBattlePage CurrentPage { get; protected set; }

    private List<baseEvent> CharpterEventList = new List<baseEvent>();

    public enum eActivityBattlePage
    {
        ActivityBattleCharterPage,
        ActivityBattleStagePage,
        ActivityBattleRankPage
    }

    /// <summary>
    /// Values above 1 are clamped, so passing 2 selects the stage page and the rank page is never
    /// set through here; negative values are not clamped.
    /// </summary>
    public void SetCurrentPage(int index)
    {
        if (index > 1) index = 1;

        CurrentPage = (eActivityBattlePage)index;
    }

    /// <summary>
    /// Puts the chapter list back on screen with its title and selects the chapter page.
    /// </summary>
    public void ResetActivityBattleUI()
    {
        Panel.MainBoardUi.SetTitle("BattleMenuPanel_ActivityBattle");
        ABChapterUi.gameObject.SetActive(true);
        ABStageUi.gameObject.SetActive(false);

        SetCurrentPage(0);
    }

    public void Refresh()
    {
        switch (CurrentPage)
        {
            case eActivityBattlePage.ActivityBattleCharterPage:
                ResetActivityBattleUI();

                // 유효한 챕터 이벤트 리스트를 뽑는다.
                CollectionChapterEventList();
                this.ABChapterUi.Refresh(CharpterEventList);
                break;

            case eActivityBattlePage.ActivityBattleStagePage:
                GotoActivityBattleStageUI(GotoEvent);
                break;

            case eActivityBattlePage.ActivityBattleRankPage:
                break;
        }
    }

    /// <summary>
    /// 유효한 챕터이벤트 리스트를 만든다.
    /// </summary>
    private void CollectionChapterEventList()
    {
        // Cleared first so repeated refreshes do not append the same chapters again.
        CharpterEventList.Clear();

        List<baseEvent> AllEvents = ManagerData.GameData.AllActivityEvents;
        for (int i = 0; i < AllEvents.Count; i++)
        {
            baseEvent gEvent = AllEvents[i];

            // ChapterIndex 가 비어있는애는 뺀다.
            if (string.IsNullOrEmpty(gEvent.CharterIndex)) continue;

            // 첩터내의 1스테이지..
            if (gEvent.nStageIndex != 1) continue;

            // 유효한 이벤트 인지..
            if (!EventHelper.CheckEventPreCondition(gEvent)) continue;

            CharpterEventList.Add(gEvent);
        }
    }

    /// <summary>
    /// 배틀 메뉴에서 사용할 데이터를 만들어 반환한다.
    /// </summary>
    private ActivityBattleData GetActivityBattleData(baseEvent inEvent)
    {
        // BattleData always uses the passed event's BattleID at Easy difficulty, even when
        // RootEvent is later replaced by the chapter's stage "1" event.
        ActivityBattleData gRet = new ActivityBattleData()
        {
            RootEvent = inEvent,
            StageEvents = new List<baseEvent>(),
            BattleData = ManagerData.GameData.GetNewBattleInfo(inEvent.BattleID, eBattleDifficulty.Easy)
        };

        // 해당하는 챕터에 딸린 스테이지들을 모두 모은다.
        List<baseEvent> AllEvents = ManagerData.GameData.AllActivityEvents;
        for (int i = 0; i < AllEvents.Count; i++)
        {
            baseEvent gEvent = AllEvents[i];

            if (!EventHelper.CheckEventPreCondition(gEvent)) continue;

            // Every event sharing the chapter index that passes the precondition is kept, in
            // AllActivityEvents order; e.g. stages 1, 2 and 3 of chapter "A" listed in that order
            // yield three StageEvents in that order.
            if (gEvent.CharterIndex != inEvent.CharterIndex) continue;

            gRet.StageEvents.Add(gEvent);

            // 루트 이벤트에 대한 처리
            if (gEvent.StageIndex == "1")
                gRet.RootEvent = gEvent;
        }

        return gRet;
    }

    public void GotoActivityBattleStageUI(baseEvent inEvent)
    {
        ABChapterUi.gameObject.SetActive(false);
        ABStageUi.gameObject.SetActive(true);
        ABStageUi.Refresh(GetActivityBattleData(inEvent));
    }

    public void OnButtonActivityBattleCharterUIClicked(GeneralActivityChapterBar inBar)
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);

        ABChapterUi.gameObject.SetActive(false);
        ABStageUi.gameObject.SetActive(true);
        // Same switch as GotoActivityBattleStageUI, but it uses the bar's first-stage event and
        // plays an entry sound.
        ABStageUi.Refresh(GetActivityBattleData(inBar.ChapterFirstStage));
    }

    public void GotoActivityBattleRankUI(baseEvent inEvent)
    {
        // The stage UI fetches ranking data before calling this, so the panel is refreshed
        // straight away from the cached lists.
        ActivityRankPanel gPanel = CanvasControl.Instance.ShowPanel<ActivityRankPanel>(ActivityRankPanel.Name);
        gPanel.Refresh(inEvent.ID);

        Panel.MainBoardUi.SetTitle("BattleMenuPanel_ActivityRank");
    }

    public void OnButtonActivityBattleCharterUIClose()
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        // Reset selects the chapter page, so Refresh then rebuilds the chapter list.
        ResetActivityBattleUI();
        Refresh();
    }
}
