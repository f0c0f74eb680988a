/*
 * Hosts the main-battle menu page. Each Refresh, which also runs from Start, switches to the map
 * music if it is not already playing, resets the page to its chapter list and redraws it. If
 * SetLastEvent queued a target beforehand, Refresh then jumps once to that stage list. Closing
 * restores the default music, closes the panel, fires and clears the one-time close callback and
 * drops any queued jump.
 */
using System;
using ZalviMex;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace UGui
{
    public class BattleMenuNewPanel : BaseUiPanel
    {
        public System.Action CloseCallback { get; set; }
        public const string Name = "UGuiPrefabs/BattleMenuNewPanel";

        public MainBattlePage MBPage;

        private bool GotoEventStage;
        private baseEvent GotoEvent;
        private eBattleDifficulty GotoDifficulty;

        public MeshRenderer AndyRenderer;

        /// <summary>
        /// 是否執行活動中，如果為true需在活動中結束事件時執行refresh
        /// </summary>
        public bool IsExecEvent;

        /// <summary>
        /// 排版後OnAfterResorted會執行此callback
        /// </summary>
        public Action OnAfterResorted;

        void Start()
        {
            Refresh();
        }

        /// <summary>
        /// Takes the highest order used so far and returns the new highest. Example: from 5, the
        /// canvas gets 6 and the renderer gets 7 on the canvas's sorting layer, so the renderer
        /// draws above the canvas, and 7 is returned.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            PanelCanvas.sortingOrder = ++inLastOrder;

            this.AndyRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            this.AndyRenderer.sortingOrder = ++inLastOrder;

            return inLastOrder;
        }

        public void Refresh()
        {
            // BGM
            if (!Obrivel.AudioSingleton.Instance.IsSameBgm(InfoSP.MusicOpenMap))
            {
                Obrivel.AudioSingleton.Instance.PlayBGM(
                    InfoSP.MusicOpenMap, false, true, 2f
                    );
            }

            MBPage.ResetMainBattleUI();

            this.MBPage.gameObject.SetActive(true);

            this.MBPage.Refresh();

            // The jump runs after the page refresh so it replaces the chapter view. The flag is
            // cleared so later refreshes show the chapter list again.
            if (GotoEventStage)
            {
                MBPage.GoMainBattleStagePage(GotoEvent, GotoDifficulty);
                GotoEventStage = false;
            }
        }

        public void SetLastEvent(baseEvent inEvent, eBattleDifficulty inType)
        {
            GotoEventStage = true;
            GotoEvent = inEvent;
            GotoDifficulty = inType;
        }

        public void OnClosePanel()
        {
            // BGM
            Obrivel.AudioSingleton.Instance.PlayBGM(
                Obrivel.AudioSingleton.DefaultSymbol, false, true, 2f
                );
            this.ClosePanel(null);
            if(CloseCallback != null)
                CloseCallback.Invoke();
            CloseCallback = null;
            GotoEventStage = false;
        }

        protected override void AfterResorted()
        {
            if (OnAfterResorted != null)
                OnAfterResorted();
        }
    }
}
