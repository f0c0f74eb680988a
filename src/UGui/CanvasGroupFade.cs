using UnityEngine;
using DG.Tweening;

namespace UGui
{
    /// <summary>
    /// Canvas group fade.
    /// 機能：一瞬表示
    /// </summary>
    public class CanvasGroupFade : MonoBehaviour
    {
        public CanvasGroup MyCg;
        public Ease EaseMode = Ease.OutSine;
        public float FadeDuration = 0.2f;   // タイミング
        public float AudoHideTime = 3f;		//自動的に表示した後、非表示時間	
        /// <summary>
        /// Show this instance.
        /// 表示
        /// </summary>
        public void Show()
        {
            // Cancels any pending AutoHide, so calling Show again restarts the hide timer instead
            // of stacking hides.
            CancelInvoke();
            // DOTween
            if (MyCg != null)
            {
                MyCg.DOFade(1, FadeDuration).SetEase(EaseMode);
            }
            // AutoHide is looked up by name, so renaming that method silently stops the auto hide.
            Invoke("AutoHide", AudoHideTime);
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        void AutoHide()
        {
            // DOTween
            if (MyCg != null)
            {
                MyCg.DOFade(0, FadeDuration).SetEase(EaseMode);
            }
        }
        /// <summary>
        /// Hide this instance.
        /// </summary>
        public void Hide()
        {
            // DOTween
            if (MyCg != null)
            {
                // Duration zero makes Hide immediate, unlike the timed AutoHide.
                MyCg.DOFade(0, 0).SetEase(EaseMode);
            }
        }
    }
}
