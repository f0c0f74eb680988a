/*
 * Drives a target marker made of a visibility fade, looping tweens and a scale setting. Show fades
 * the group in or out through CanvasGroupFade. SetActive toggles the marker object and plays or
 * pauses the three DOTween animations together. SetTweenScale sets the marker's base scale and the
 * end value of its scale tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UGui;

namespace ZalviMex
{
    public class TargetSignHUD : MonoBehaviour
    {
        public GameObject TargetObject;
        public Image ImageTarget;
        public Image ImageBase;
        public Image ImageBox;
        public DOTweenAnimation ScaleTween;
        public DOTweenAnimation BaseRotateTween;
        public DOTweenAnimation BoxLoopFadeTween;
        public CanvasGroupFade GroupFade;

        private Tweener TargetFadeTween;
        private Tweener BaseFadeTween;
        private Tweener BoxFadeTween;

        public float Duration = 1.0f;

        public void Show(bool bShow)
        {
            // Without a CanvasGroupFade, Show does nothing; SetActive still works.
            if(GroupFade == null)
            {
                return;
            }

            if (bShow)
            {
                GroupFade.Show();
            }
            else
            {
                GroupFade.Hide();
            }
        }

        public void SetActive(bool bActive)
        {
            if (TargetObject != null)
            {
                TargetObject.SetActive(bActive);
            }
            // The tweens are paused rather than killed, so activating the marker again resumes
            // them.
            if (bActive)
            {
                if (ScaleTween != null)
                {
                    ScaleTween.DOPlay();
                }
                if (BaseRotateTween != null)
                {
                    BaseRotateTween.DOPlay();
                }
                if (BoxLoopFadeTween != null)
                {
                    BoxLoopFadeTween.DOPlay();
                }
            }
            else
            {
                if (ScaleTween != null)
                {
                    ScaleTween.DOPause();
                }
                if (BaseRotateTween != null)
                {
                    BaseRotateTween.DOPause();
                }
                if (BoxLoopFadeTween != null)
                {
                    BoxLoopFadeTween.DOPause();
                }
            }
        }

        public void SetTweenScale(Vector3 inScale)
        {
            if(ScaleTween != null)
            {
                ScaleTween.transform.localScale = inScale;
                // The scale tween's end value is 10% above the x component of the new scale; for
                // example, a scale of (2,2,2) gives 2.2. The y and z components are not used.
                ScaleTween.endValueFloat = (inScale * 1.1f).x;
            }
        }
    }

}
