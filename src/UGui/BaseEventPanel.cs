/*
 * Hosts the boss battle and activity battle pages and routes page shows, back presses and closing
 * between them. OnPageShow starts the open-map music, hides both pages and activates the one for
 * the page index. SetLastEvent arms a one-time jump straight to an event's stage list, used on the
 * next activity page show. Closing first steps back from a stage list to the chapter list, and
 * closes the panel only when no stage list is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BaseEventPanel : BaseZalviMexPanel
    {
        public const string Name = "UGuiPrefabs/BaseEventPanel";

        public BossBattlePage BossBattlePage;
        public ActivityBattlePage ActivityBattlePage;

        protected bool GotoEventStage = false;
        protected baseEvent GotoEvent;

        public BaseEventPanel.EEventPage CurrentPage { get; protected set; }

        public System.Action CloseCallback { get; set; }

        public enum EEventPage
        {
            BossBattle,
            ActivityBattle
        }

        protected override void OnPageShow(int inPageIndex)
        {
            // The music is started only when a different track is playing, so showing another page
            // does not restart it.
            if (!Singleton<Obrivel.AudioSingleton>.Instance.IsSameBgm(ZalviMex.InfoSP.MusicOpenMap))
            {
                Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(ZalviMex.InfoSP.MusicOpenMap, false, true, 2f);
            }

            CurrentPage = (BaseEventPanel.EEventPage)inPageIndex;
            DeActiveAllPage();
            RefreshSelected();
        }

        public void Refresh()
        {
            SetDefaultPage((int)BaseEventPanel.EEventPage.ActivityBattle);
        }

        public void SetLastEvent(baseEvent inEvent)
        {
            GotoEventStage = true;
            GotoEvent = inEvent;
        }

        private void DeActiveAllPage()
        {
            UIHelper.SetActive(ActivityBattlePage, false);
            UIHelper.SetActive(BossBattlePage, false);
        }

        private void RefreshSelected()
        {
            BaseEventPanel.EEventPage gCurPage = CurrentPage;
            switch (gCurPage)
            {
                case BaseEventPanel.EEventPage.ActivityBattle:
                    UIHelper.SetActive(ActivityBattlePage, true);
                    if (GotoEventStage)
                    {
                        // The flag is cleared after use, so later shows open the chapter list.
                        ActivityBattlePage.SetCurrentPage((int)ActivityBattlePage.eActivityBattlePage.ActivityBattleStagePage);
                        ActivityBattlePage.GotoEvent = this.GotoEvent;
                        ActivityBattlePage.Refresh();
                        GotoEventStage = false;
                    }
                    else
                    {
                        ActivityBattlePage.SetCurrentPage((int)ActivityBattlePage.eActivityBattlePage.ActivityBattleCharterPage);
                        ActivityBattlePage.Refresh();
                    }
                    break;

                case BaseEventPanel.EEventPage.BossBattle:
                    UIHelper.SetActive(BossBattlePage, true);
                    BossBattlePage.Refresh();
                    break;
            }
        }

        protected override void OnPanelClose()
        {
            BaseEventPanel.EEventPage gCurPage = CurrentPage;

            switch (gCurPage)
            {
                case BaseEventPanel.EEventPage.ActivityBattle:
                    // While a stage list is active, close acts as a back step to the chapter list
                    // and the panel stays open.
                    if (UIHelper.GetActive(ActivityBattlePage.ABStageUi))
                    {
                        this.ActivityBattlePage.OnButtonActivityBattleCharterUIClose();
                        return;
                    }
                    break;
            }

            MainPanelClose();
            SystemSwitchHelper.RefreshInspectCount();
        }

        protected void MainPanelClose()
        {
            // Default music replaces the event music, then the callback runs once and is dropped
            // so a later close does not call it again.
            Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(Obrivel.AudioSingleton.DefaultSymbol, false, true, 2f);
            ClosePanel();

            if (CloseCallback != null)
                CloseCallback();

            CloseCallback = null;
            // A pending stage jump is also dropped so that reopening starts at the chapter list.
            GotoEventStage = false;
        }
    }
}
