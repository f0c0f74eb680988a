/*
 * Versus panel that refreshes each assigned side with its opponent. It holds a callback until
 * NotifyCallback runs it once and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class VsFightingPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/VsFightingPanel";

        public VsFightingOpponent LeftSide;
        public VsFightingOpponent RightSide;

        private System.Action mCallback;

        private void OnDestroy()
        {
            mCallback = null;
        }

        public void Refresh(ZalviMex.PvpOpponent LeftTeam, ZalviMex.PvpOpponent RightTeam, System.Action inCallback)
        {
            mCallback = inCallback;

            // An unassigned side is skipped, so that side never receives its opponent.
            if (null != LeftSide)
            {
                LeftSide.Refresh(LeftTeam);
            }

            if (null != RightSide)
            {
                RightSide.Refresh(RightTeam);
            }
        }

        #region --Cocos2d--
        protected override void ParticleRendererResort() { }
        #endregion
        /// <summary>
        /// The back-button handler is an empty override on this panel.
        /// </summary>
        public override void OnBackButtonClicked() { }

        /// <summary>
        /// The callback is cleared after running, so a repeat call only closes the panel again.
        /// </summary>
        public void NotifyCallback()
        {
            if (null != mCallback)
            {
                mCallback();
                mCallback = null;
            }

            ClosePanel();
        }
    }
}
