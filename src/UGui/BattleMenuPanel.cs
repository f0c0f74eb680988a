/*
 * Hosts the main battle page, keeps a 3D renderer sorted above its canvas, and can jump straight
 * to an event's stage page. Refresh shows page 0, which starts the open-map music if needed and
 * rebuilds the main battle page. A SetLastEvent call before that makes the show continue once to
 * the stage page at Easy difficulty. Closing restores the default music and fires CloseCallback
 * once.
 */
using ZalviMex;
using System;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BattleMenuPanel : BaseZalviMexPanel
    {
        public const string Name = "UGuiPrefabs/BattleMenuPanel";

        public MainBattlePage MBPage;

        private bool GotoEventStage = false;
        private baseEvent GotoEvent;

        public bool IsExecEvent;
        public BattleMenuPanel.eBattleMenuPage CurrentPage { get; protected set; }

        public System.Action CloseCallback { get; set; }

        public System.Action OnAfterResorted;

        public MeshRenderer AndyRenderer;

        public override int AddSortOrder(int inLastOrder)
        {
            int gRet = inLastOrder;
            // The canvas takes the next order and the renderer the one after on the same layer, so
            // the renderer draws over the canvas; e.g. 10 gives canvas 11, renderer 12, and
            // returns 12 for the next panel.
            PanelCanvas.sortingOrder = ++gRet;

            AndyRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            AndyRenderer.sortingOrder= ++gRet;
            return gRet;
        }

        public enum eBattleMenuPage
        {
            MainBattle,
        }

        public void Refresh()
        {
            OnPageShow(0);
        }

        protected override void OnPageShow(int inPageIndex)
        {
            if(!Singleton<Obrivel.AudioSingleton>.Instance.IsSameBgm(ZalviMex.InfoSP.MusicOpenMap))
            {
                Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(ZalviMex.InfoSP.MusicOpenMap, false, true, 2f);
            }

            CurrentPage = (BattleMenuPanel.eBattleMenuPage)inPageIndex;
            DeActiveAllPage();
            RefreshSelected();

            // 다른 이벤트에서 보스배틀로 올경우 상세창까지 바로 올 수 있다..
            if (inPageIndex == 0 && GotoEventStage)
            {
                // Runs after the normal page refresh, so the jump lands on the rebuilt page; the
                // flag is then cleared.
                CurrentPage = eBattleMenuPage.MainBattle;
                MBPage.GoMainBattleStagePage(GotoEvent, eBattleDifficulty.Easy);
                GotoEventStage = false;
            }
        }

        private void DeActiveAllPage()
        {
            this.MBPage.gameObject.SetActive(false);
        }

        public void SetLastEvent(baseEvent inEvent)
        {
            GotoEventStage = true;
            GotoEvent = inEvent;
        }

        private void RefreshSelected()
        {
            BattleMenuPanel.eBattleMenuPage gCurPage = CurrentPage;

            switch (gCurPage)
            {
                case eBattleMenuPage.MainBattle:
                    this.MBPage.ResetMainBattleUI();
                    this.MBPage.gameObject.SetActive(true);
                    this.MBPage.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Public entry to the same close path the base class calls.
        /// </summary>
        public void OnClosePanel()
        {
            OnPanelClose();
        }

        protected override void OnPanelClose()
        {
            Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(Obrivel.AudioSingleton.DefaultSymbol, false, true, 2f);
            ClosePanel();

            if (CloseCallback != null)
                CloseCallback();

            CloseCallback = null;
            GotoEventStage = false;
        }

        protected override void AfterResorted()
        {
            // Forwards the base class's re-sort notification to OnAfterResorted when one is set.
            if (OnAfterResorted != null)
            {
                OnAfterResorted();
            }
        }
    }
}
