/*
 * Bobs a target object forever. On Start it tweens the object's local position MoveYPosition units
 * upward over 0.3 seconds with OutQuad easing and yoyo looping. The target defaults to this
 * component's own GameObject.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class NotifyTween : MonoBehaviour
    {

        public GameObject TargetObject;
        public float MoveYPosition = 10.0f;
        /// <summary>
        /// Holds the running loop so a later DoTween call can kill it first.
        /// </summary>
        public Tweener CurrentTweener;

        // Use this for initialization
        void Start()
        {
            if(TargetObject == null)
            {
                TargetObject = this.gameObject;
            }
            DoTween(new Vector2(TargetObject.transform.localPosition.x, TargetObject.transform.localPosition.y + MoveYPosition), 0.3F, Ease.OutQuad);
        }

        protected void DoTween(Vector3 inMove, float inDuration, Ease inEase)
        {
            // Killing the previous tweener stops two infinite tweens from fighting over the same
            // transform.
            if(CurrentTweener != null)
            {
                CurrentTweener.Pause();
                CurrentTweener.Kill();
            }

            if(TargetObject == null) return;
            CurrentTweener = TargetObject.transform
                .DOLocalMove(inMove, inDuration)
                .SetEase(inEase)
                .SetLoops(-1, LoopType.Yoyo);
        }
    }
}
