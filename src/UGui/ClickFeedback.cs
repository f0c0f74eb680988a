/*
 * Gives a pressed control a scale bounce with DOTween: pointer down shrinks the target to
 * DownScale, and pointer up or exit tweens it back to UpScale. Each pointer handler takes its
 * parameters from the shared ClickFeedbackSetting asset or from this object's own Param. DoTween
 * kills any running tween first, so only one scale animation drives the target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// 按钮反馈
    /// <para>缩放效果</para>
    /// </summary>
    public class ClickFeedback : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public GameObject TargetObject;
        /// <summary>
        /// 目标按钮
        /// </summary>
        public Button TargetButton { get; protected set; }
        /// <summary>
        /// tween实例
        /// </summary>
        public Tweener CurrentTweener;
        /// <summary>
        /// 参数
        /// </summary>
        public ClickFeedbackParam Param;
        /// <summary>
        /// 是否使用全局设置
        /// </summary>
        public bool UseGlobalSetting = true;

        /// <summary>
        /// Defaults the target to this object and looks for a Button first on this object, then in
        /// its children; with no Button found, every press animates.
        /// </summary>
        private void Start()
        {
            if (null == this.TargetObject)
            {
                this.TargetObject = this.gameObject;
            }

            if (null == this.TargetButton)
            {
                this.TargetButton = this.gameObject.GetComponent<Button>();
            }

            if (null == this.TargetButton)
            {
                this.TargetButton = this.gameObject.GetComponentInChildren<Button>();
            }
        }

        protected void DoTween(Vector3 inScale, float inDuration, Ease inEase)
        {
            if (this.CurrentTweener != null)
            {
                this.CurrentTweener.Pause();
                // Killed without completing, so the target keeps its mid-tween scale and the new
                // tween starts from there instead of snapping to the old end value.
                this.CurrentTweener.Kill(false);
            }

            if (null == this.TargetObject)
            {
                return;
            }

            this.CurrentTweener = this.TargetObject.transform.DOScale(inScale, inDuration).SetEase(inEase);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (null != this.TargetButton)
            {
                // Presses on a non-interactable button play the cancel sound instead of shrinking.
                if (!this.TargetButton.interactable)
                {
                    // 播放音效
                    UIAudioHelper.Play(eAudioType.Cancel);
                    return;
                }
            }

            var prm = this.UseGlobalSetting ? ClickFeedbackSetting.Instance.Param : this.Param;
            this.DoTween(prm.DownScale, prm.Duration, prm.EaseType);
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {                       
            var prm = this.UseGlobalSetting ? ClickFeedbackSetting.Instance.Param : this.Param;
            this.DoTween(prm.UpScale, prm.Duration, prm.EaseType);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            var prm = this.UseGlobalSetting ? ClickFeedbackSetting.Instance.Param : this.Param;
            this.DoTween(prm.UpScale, prm.Duration, prm.EaseType);
        }
    }
}
