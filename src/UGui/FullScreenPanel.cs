/*
 * Covers the screen with a coloured image and uncovers it again, calling an optional "fading"
 * callback once the screen is covered and a "complete" callback before the panel closes itself.
 * Play tweens the image alpha up and then back to zero in a coroutine. PlayAndyChoko fades in,
 * then runs a sprite across the screen while the background slides away. PlayTransition fades in,
 * then swaps to a material-driven pattern image whose cutoff Update sweeps from 1 to 0. Callback
 * fields, the fade target and the transition state are shared by all three paths, so a new call
 * overwrites whatever an earlier one left pending.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FullScreenPanel : BaseUiPanel
    {
        /// <summary>
        /// SetColor passes each member's integer value to UIHelper.SetEnum, so reordering members
        /// changes which BgColor entry is shown.
        /// </summary>
        public enum eFullScreenColor
        {
            Black,
            White,
            Red,
            Green,
            Blue,
            Yellow
        }

        /// <summary>
        /// The integer value is used directly as an index into PatternList, so None selects
        /// PatternList[0].
        /// </summary>
        public enum eFullScreenPattern
        {
            None = 0,
            Whirlpool,
            BlackParticle,
            TopBottom,
            LeftRightLine,
            Chrysanthemum
        }

        public const string Name = "UGuiPrefabs/FullScreenPanel";

        /// <summary>
        /// Seconds for the whole run; the background slide is fitted into its second half.
        /// </summary>
        public float AndyRunTime = 2f;
        public Ease AndyRunEase = Ease.InOutQuad;
        /// <summary>
        /// Used both as the length of the cutoff sweep in Update and as the Invoke delay before
        /// TransitionComplete.
        /// </summary>
        public float TransitionDuration = 0.5f;

        [Header("Background")]
        public Image MyImage;
        public EnumColor BgColor;

        [Header("Choko+Andy")]
        public RectTransform AndyChokoTran;
        public eFullScreenColor AndyColor;

        [Header("Transition")]
        public Image TransitionImage;
        public Material TransitionMat;
        public List<Texture> PatternList;

        /// <summary>
        /// Alpha the cover fades up to: 1 for a full cover, or 0.3 when Play is asked for half
        /// alpha.
        /// </summary>
        private float mFadeValue;
        /// <summary>
        /// Only while true does Update advance the cutoff.
        /// </summary>
        private bool bTransitiing = false;
        /// <summary>
        /// Cutoff value sent to TransitionMat, counted down from 1 to 0.
        /// </summary>
        private float mTransValue;

        private Action FadeCallback;
        private Action CompleteCallback;

        void OnDestroy()
        {
            FadeCallback = null;
            CompleteCallback = null;
        }
        // Update is called once per frame
        void Update()
        {
            if(bTransitiing == false)
            {
                return;
            }

            // Avoids dividing by zero; with the default 0.5 the value falls by twice deltaTime
            // each frame and reaches 0 after about half a second.
            var duration = TransitionDuration <= 0 ? 1.0f : TransitionDuration;

            mTransValue -= (Time.deltaTime / duration);
            // Clamping stops at 0 and keeps the shader input inside 0..1 even on a long frame.
            mTransValue = Mathf.Clamp01(mTransValue);

            SetCutoffValue(mTransValue);
        }

        public override void AfterOtherPanelShow()
        {
            // Keeps the cover above any panel opened after it.
            transform.SetAsLastSibling();
            CanvasControl.Instance.ResortingPanel();
        }

        public void Play(float duration, Action inFading = null, Action inComplete = null, eFullScreenColor inColor = eFullScreenColor.Black, bool bHalfAlpha = false)
        {
            // Starting from alpha 0 makes the tween run from transparent up to mFadeValue.
            SetAlpha(0.0f);

            mFadeValue = bHalfAlpha ? 0.3f : 1.0f;

            FadeCallback = inFading;
            CompleteCallback = inComplete;

            SetColor(inColor);
            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);

            StartCoroutine(ProcessFade(duration));
        }

        public void PlayAndyChoko(float duration, Action inFading = null, Action inComplete = null)
        {
            SetAlpha(0f);
            mFadeValue = 1.0f;

            FadeCallback = inFading;
            CompleteCallback = inComplete;

            // Puts the sprite at x = -800; the relative +1700 move in AndyChokoRun then ends it at
            // x = 900.
            ResetAndyChokoPosition();
            SetColor(AndyColor);
            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);
            StartCoroutine(ProcessAndyChoko(duration, AndyRunTime));
        }

        public void PlayTransition(float fadeDuration, eFullScreenPattern inPattern, Action inFading = null, Action inComplete = null)
        {
            SetAlpha(0f);
            mFadeValue = 1.0f;
            // Stops any sweep left over from an earlier transition before the new fade starts.
            bTransitiing = false;

            SetTransitionImage(inPattern);

            FadeCallback = inFading;
            CompleteCallback = inComplete;

            ResetBackgroundTransform();

            FadeIn(false, fadeDuration);
            // The Invoke delay equals the tween length, so TransitionFadeOut runs when the alpha
            // reaches mFadeValue. Invoke looks the method up by its name string, so renaming
            // TransitionFadeOut breaks this call silently.
            Invoke("TransitionFadeOut", fadeDuration);
            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);
        }

        void TransitionFadeOut()
        {
            NotifyFading();

            UIHelper.SetActive(MyImage, false);
            UIHelper.SetActive(TransitionImage, true);

            bTransitiing = true;
            mTransValue = 1.0f;

            // Applies the full cutoff at once so the pattern starts fully covering before the
            // first Update lowers it.
            SetCutoffValue(mTransValue);

            // This timer runs separately from the Update sweep; both depend on TransitionDuration,
            // so they end together only when it is above 0.
            Invoke("TransitionComplete", TransitionDuration);
        }

        void TransitionComplete()
        {
            bTransitiing = false;
            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);

            NotifyComplete();
            // Callbacks run before the panel closes.
            ClosePanel(null);
        }

        IEnumerator ProcessFade(float duration)
        {
            FadeIn(false, duration);
            yield return new WaitForSeconds(duration);

            NotifyFading();

            // Passing true makes FadeIn tween the alpha to 0, which uncovers the screen.
            FadeIn(true, duration);

            yield return new WaitForSeconds(duration);

            NotifyComplete();
            ClosePanel(null);
        }

        IEnumerator ProcessAndyChoko(float duration, float andyRun)
        {
            FadeIn(false, duration);
            yield return new WaitForSeconds(duration);

            NotifyFading();
            ShowAndyChoko(true);
            AndyChokoRun(andyRun, AndyRunEase);
            // Delay and duration are each half the run, so with AndyRunTime 2 the background holds
            // for 1 s and then slides to x = 1140 over the next second.
            MoveBackground(1140f, andyRun / 2f, andyRun / 2f);

            yield return new WaitForSeconds(andyRun);

            ShowAndyChoko(false);
            NotifyComplete();
            ClosePanel(null);
            // Returns the background to the centre after closing, so the next use does not start
            // shifted.
            ResetBackgroundTransform();
        }

        public void SetColor(eFullScreenColor inColor)
        {
            UIHelper.SetEnum(BgColor, (int)inColor);
        }

        public void SetAlpha(float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back.
            var c = this.MyImage.color;
            c.a = alpha;
            MyImage.color = c;
        }

        void SetTransitionImage(eFullScreenPattern inType)
        {
            int typeIndex = (int)inType;

            // A pattern index past the end of the list leaves the material's previous texture in
            // place.
            if (PatternList == null || PatternList.Count <= typeIndex)
                return;

            if(TransitionMat != null)
            {
                TransitionMat.SetTexture(AttriPattern, PatternList[typeIndex]);
            }
        }

        void SetCutoffValue(float inValue)
        {
            if (TransitionMat != null)
            {
                TransitionMat.SetFloat(AttriCutoff, inValue);
            }
        }

        /// <summary>
        /// Shader property names read by TransitionMat.
        /// </summary>
        public static string AttriCutoff = "_Cutoff";
        public static string AttriColor = "_Color";
        public static string AttriPattern = "_TransitionTex";

        void FadeIn(bool fadeIn, float duration, Ease inEase = Ease.Linear)
        {
            // A negative duration becomes 0.
            duration = Mathf.Max(duration, 0);
            // When fadeIn is true the tween goes to alpha 0; when it is false it goes to
            // mFadeValue. The ease defaults to linear.
            DOTween.ToAlpha(
                () => MyImage.color,
                x => MyImage.color = x,
                fadeIn ? 0f : mFadeValue,
                duration).SetEase(inEase);
        }

        void AndyChokoRun(float duration, Ease inEase)
        {
            if (AndyChokoTran != null)
            {
                // SetRelative turns 1700 into an offset from the current x instead of an absolute
                // target.
                AndyChokoTran.DOLocalMoveX(1700f, duration).SetRelative().SetEase(inEase);
            }
        }

        void ShowAndyChoko(bool bShow)
        {
            UIHelper.SetActive(AndyChokoTran, bShow);
        }

        private void ResetAndyChokoPosition()
        {
            if (AndyChokoTran == null)
                return;

            var tmpVec = AndyChokoTran.localPosition;
            tmpVec.x = -800f;
            AndyChokoTran.localPosition = tmpVec;
        }

        public override void OnBackButtonClicked()
        {
            // 當前訊息需要強制顯示，不開放關閉按鍵.
        }

        private void ResetBackgroundTransform()
        {
            if (MyImage == null)
                return;

            // Only the position is reset.
            MyImage.transform.localPosition = Vector3.zero;
        }

        private void MoveBackground(float moveOffect, float duration, float delay)
        {
            if (MyImage == null)
                return;

            MyImage.transform.DOLocalMoveX(moveOffect, duration).SetEase(Ease.Linear).SetDelay(delay);
        }

        private void NotifyFading()
        {
            if(FadeCallback != null)
            {
                FadeCallback();
                // Cleared after the call so that a second NotifyFading within the same play does
                // nothing.
                FadeCallback = null;
            }
        }

        private void NotifyComplete()
        {
            if (CompleteCallback != null)
            {
                CompleteCallback();
                // Cleared for the same reason as FadeCallback.
                CompleteCallback = null;
            }
        }
    }
}
