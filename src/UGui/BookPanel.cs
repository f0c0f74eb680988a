/*
 * Plays a short book animation with a message, then closes itself and runs an optional callback.
 * Show stores the callback, sets the text and snaps the book and text to their start positions
 * with zero-length tweens; the ShowAnim coroutine then slides and fades them in, plays the
 * skeleton and the mission-complete tweens after 0.2 s, and closes after bookTime more.
 * AfterClose, run by the base panel on closing, invokes the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using System;
using System.Collections;
using DG.Tweening;

namespace UGui {
    public class BookPanel : BaseUiPanel {
        public const string Name = "UGuiPrefabs/BookPanel";

        private const float bookDownTime = 0.5f;                        // s
        private const float bookTime = 2.0f;                            // s

        public Text TextMessage;
        public Transform TransformBook;
        public Transform TransformText;
        public CanvasGroup CanvasGroupBook;
        public CanvasGroup CanvasGroupText;
        public SkeletonAnimation BookSkeletion;
        public GameObject MissionCompeleteGameObject;
        /// <summary>
        /// Set on each Show, so a later Show replaces an earlier callback.
        /// </summary>
        private Action AfterCloseCallback;

        public void Show(string inText, Action inCallBack = null) {
            AfterCloseCallback = inCallBack;
            UIHelper.SetText(TextMessage, inText);
            // Zero-duration tweens place the book 38 units above and the text 380 units right of
            // their resting spots, fully transparent, so the coroutine always starts from the same
            // state.
            TransformBook.DOLocalMoveY(-167f, 0f, false).SetEase(Ease.OutQuart).SetAutoKill(true);
            CanvasGroupBook.DOFade(0f, 0f);
            TransformText.DOLocalMoveX(380f, 0f, false).SetEase(Ease.InOutQuart).SetAutoKill(true);
            CanvasGroupText.DOFade(0f, 0f);
            StartCoroutine(ShowAnim());
        }

        /// <summary>
        /// Timeline: at 0 s the book drops and fades in over 0.5 s and the text slides over 1 s; at
        /// 0.2 s the skeleton and mission-complete tweens start; the panel closes at 2.2 s.
        /// </summary>
        private IEnumerator ShowAnim() {
            TransformBook.DOLocalMoveY(-205f, bookDownTime, false).SetEase(Ease.OutQuart).SetAutoKill(true);
            CanvasGroupBook.DOFade(1f, bookDownTime).SetEase(Ease.OutQuart).SetAutoKill(true);
            TransformText.DOLocalMoveX(0f, 1f, false).SetEase(Ease.InOutQuart).SetAutoKill(true);
            CanvasGroupText.DOFade(1f, 3f).SetEase(Ease.OutQuart).SetAutoKill(true);
            yield return new WaitForSeconds(0.2f);
            BookSkeletion.PlayAnim("animation", 2f, false);
            foreach (DOTweenAnimation missionCompeleteTween in MissionCompeleteGameObject.GetComponents<DOTweenAnimation>()) {
                missionCompeleteTween.DORestart(false);
            }
            yield return new WaitForSeconds(bookTime);
            ClosePanel(null);
        }

        public override void AfterClose() {
            if (AfterCloseCallback != null) {
                AfterCloseCallback();
            }
        }
    }
}
