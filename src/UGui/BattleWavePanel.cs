/*
 * Pops up a wave counter in the form current/total during battle: opening restarts every child
 * DOTween animation and fades the text in and back out, and Refresh fills the text and schedules
 * the panel to close itself after AutoCloseTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui {
    public class BattleWavePanel : BaseUiPanel {
        public const string Name = "UGuiPrefabs/BattleWavePanel";
        public const string WaveFormat = "{0}/{1}";

        public CanvasGroup TextCanvasGroup;
        public Text WaveText;
        public float TextFadeDuration;
        public float TextFadeDelay;
        public Ease TextFadeEase;
        public float AutoCloseTime = 3; // s

        /// <summary>
        /// Left empty so the back button does nothing while the banner is up.
        /// </summary>
        public override void OnBackButtonClicked() {
        }

        public override void BeforeOpen() {
            DOTweenAnimation[] animations = GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < animations.Length; i++) {
                animations[i].DORestart(false);
            }
            if (TextCanvasGroup != null) {
                // The two yoyo loops run 0 to 1 then back to 0, so the text ends hidden again.
                TextCanvasGroup.DOFade(1f, TextFadeDuration)
                    .SetDelay(TextFadeDelay)
                    .ChangeStartValue(0f)
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(TextFadeEase);
            }
        }

        public void Refresh(int inWave, int inTotal) {
            UIHelper.SetText(WaveText, string.Format(WaveFormat, inWave, inTotal));
            // Close is scheduled from Refresh rather than on open, so the timer starts when the
            // numbers are set.
            Invoke("InvokeClose", AutoCloseTime);
        }

        private void InvokeClose() {
            ClosePanel(null);
        }
    }
}
