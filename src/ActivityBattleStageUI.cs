/*
 * Shows one chapter's stages, its cost display and picture, and starts a stage battle. Refresh
 * takes an ActivityBattleData from ActivityBattlePage. Stage bar clicks go through
 * LaunchActivityBattleEvent, which checks cost and readiness before handing the event to the
 * shared EventObj found in Awake. The rank button fetches the first page of rankings and only then
 * asks BattlePage to open the rank panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Obrivel;
using UGui;
using UnityEngine.UI;
using DG.Tweening;

public class ActivityBattleStageUI : MonoBehaviour
{
    public ActivityBattleData Data { get; protected set; }

    #region Unity Editor
    public ActivityBattlePage BattlePage;
    public GridLayoutGroup StageBarContainer;
    public GeneralActivityStageBar StageBarPrefab;
    public List<GeneralActivityStageBar> StageBars;
    public ScrollRect StageBarScrollRect;
    public Image ImagePicture;
    public BiscuitUI BiscuitUi;
    public TicketUI TicketUi;

    public Button RankButton;
    #endregion

    private EventObj ShareEventObj;

    private void Awake()
    {
        // Looked up by name once; launches are skipped while this reference is missing.
        ShareEventObj = GameObject.Find("EventManager").GetComponent<EventObj>();
    }

    public void Refresh(ActivityBattleData inData)
    {
        Data = inData;

        UIHelper.SetActive(RankButton, Data.RootEvent.bActivityRank);

        // A positive TicketId means the battle costs tickets, so the ticket widget replaces the
        // biscuit one.
        if (Data.BattleData.TicketId > 0)
        {
            UIHelper.SetActive(BiscuitUi, false);
            UIHelper.SetActive(TicketUi, true);
            TicketUi.Refresh(Data.BattleData.TicketId, 0);
        }
        else
        {
            UIHelper.SetActive(BiscuitUi, true);
            UIHelper.SetActive(TicketUi, false);
        }

        ManagerBundle.GameBundle.GetSpriteAsync(Data.RootEvent.Picture, E_BundleKind.Event, ImagePicture, true);

        if (Data.StageEvents == null)
        {
            Debug.Log("StageEvent List is null");
            return;
        }

        if (StageBarContainer == null)
        {
            Debug.Log("StageBarContianer == null");
            return;
        }

        if (StageBarPrefab == null)
        {
            Debug.Log("StageBarPrefab == null");
            return;
        }

        // The loop runs to StageBars.Count and indexes StageEvents with it, so the returned list
        // must not be longer than StageEvents.
        StageBars = StageBarContainer.gameObject.GetComponentsInChildren<GeneralActivityStageBar>(StageBarPrefab, Data.StageEvents.Count);
        for (int i = 0; i < StageBars.Count; i++)
        {
            StageBars[i].RefreshStageBar(Data.StageEvents[i]);
        }
    }

    public void OnButtonMainBattleStageUIClicked(GeneralActivityStageBar inActivityStageBar)
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);

        if (inActivityStageBar != null)
        {
            LaunchActivityBattleEvent(inActivityStageBar.StageEvent);
        }
    }

    public void LaunchActivityBattleEvent(baseEvent inEvent)
    {
        // When the cost is short, the matching purchase UI opens instead of starting the battle.
        if (!ZalviMex.BattlePrepareHelper.CheckCostEnough(inEvent.BattleID, eBattleDifficulty.Easy, false))
        {
            if (Data.BattleData.TicketId > 0)
                TicketUi.OnBuyTicketClicked();
            else
                BiscuitUi.OnButtonAddClicked();

            return;
        }

        if (!ZalviMex.BattlePrepareHelper.IsReadyForBattle(inEvent.BattleID, eBattleDifficulty.Easy))
            return;

        // 이벤트 배틀 실행
        if (ShareEventObj)
        {
            // The event object is configured before SetEventID and DynamicAction, then the battle
            // menu panel is hidden.
            ShareEventObj.DynamicEvent = true;
            ShareEventObj.EventSceneSystem = false;
            ShareEventObj.SetEventID(inEvent.ID, eBattleDifficulty.Easy);
            ShareEventObj.DynamicAction(null);
            CanvasControl.Instance.HidePanel<BattleMenuNewPanel>();
        }
    }

    public void ShowActivityInfo()
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        string gName = LocalizeManager.Instance.GetMessage("BattleMenuPanel_ActivityInfo");
        MessageBox.ShowMessage(gName, Util.EventHelper.GetActivityInfo(Data.RootEvent));
    }

    public void OnButtonActivityBattleRankUIOpen()
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);

        // Requests rankings from position 1 with the panel's page size of 9; the page switch
        // happens only if the request succeeds.
        ManagerConnect.ActivityRankingInfo.GetActivityRankingTop(Data.RootEvent.ID, 1, ActivityRankPanel.RequestSize,
            (bool inResult, bool inIsMaxCount) =>
            {
                if (inResult)
                {
                    BattlePage.GotoActivityBattleRankUI(Data.RootEvent);
                }
            });
    }
}
