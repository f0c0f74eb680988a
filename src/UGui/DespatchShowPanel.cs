/*
 * Full-screen cut scene for a despatch start or result. Refresh stops any running show, picks a
 * random street background, stores the action and close callback, and starts ProcessShow.
 * ProcessShow waits briefly, places the characters through DespatchCharactorControl, restacks the
 * sort orders, and plays the Animator state named after the action. It waits for a skip or
 * FinishAnim, shows localized result text for non-Start actions, and then closes through
 * OnButtonCloseClicked, which hands the stored callback to ClosePanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Util;

using ZalviMex;
using ZalviMex.Common;

using DG.Tweening;

namespace UGui {
    public class DespatchShowPanel : BaseUiPanel {
        /// <summary>
        /// The value names are used as Animator state names and as localization key suffixes.
        /// </summary>
        public enum DespatchType : int {
            Start = 0,
            Success,
            BigSuccess,
            Fail,
        }
        public const string Name = "UGuiPrefabs/DespatchShowPanel";
        public DespatchType Action { get; protected set; }
        public DespatchCharactorControl CharactorControl;
        public Image ImageBg;
        public ImageBackground Background;
        public float WeakTime;
        /// <summary>
        /// Seconds the result text stays up before the panel closes itself; not used for Start.
        /// </summary>
        public float AutoCloseTime;

        public Button ButtonClose;
        public Button ButtonSpeed;
        public Button ButtonSkip;
        public Canvas CutSceneCanvas;
        public FloatTextCache FloatTextCache;
        protected System.Action _closeCallback;
        protected ImageBackground[] Streets;
        private Coroutine _coroutine;


        public Animator CharacterAnimator;
        private bool _skip;


        protected override void ParticleRendererResort() { }

        void Awake() {
            // Passing true also collects backgrounds that start inactive.
            Streets = GetComponentsInChildren<ImageBackground>(true);
        }
        /// <summary>
        /// The panel canvas takes the next order, each character renderer the one after, and the
        /// cut-scene canvas sits above all of them. For example, input 10 with two characters gives
        /// canvas 11, renderers 12 and 13, cut scene 14, and returns 14.
        /// </summary>
        public override int AddSortOrder(int inLastOrder) {
            this.PanelCanvas.sortingOrder = ++inLastOrder;
            foreach (DespatchCharactorControl.DespatchCharactor character in this.CharactorControl.DespatchCharactors) {
                character.CharacterRenderer.sortingLayerID = this.PanelCanvas.sortingLayerID;
                character.CharacterRenderer.sortingOrder = ++inLastOrder;
            }
            this.CutSceneCanvas.sortingLayerID = this.PanelCanvas.sortingLayerID;
            this.CutSceneCanvas.sortingOrder = ++inLastOrder;
            return inLastOrder;
        }

        public void Refresh(List<int> inCharacterIds, DespatchType inAction, System.Action inCloseCallback) {
            // Stopping the previous show keeps two coroutines from driving the same characters and
            // close callback.
            if (this._coroutine != null){ StopCoroutine(_coroutine); }
            _coroutine = null;
            RandomStreet();
            this.Action = inAction;
            this._closeCallback = inCloseCallback;
            this._coroutine = StartCoroutine(this.ProcessShow(inCharacterIds));
        }

        /// <summary>
        /// Hides every street and stores a random one in Background; ProcessShow shows it later. A
        /// null or empty array leaves Background unchanged.
        /// </summary>
        private void RandomStreet() {
            if (Streets == null || Streets.Length == 0) return;
            var index = Random.Range(0, Streets.Length);
            for (int i = 0; i < Streets.Length; i++) {
                this.Streets[i].gameObject.SetActive(false);
            }
            Background = Streets[index];
        }

        private IEnumerator ProcessShow(List<int> inCharacterIds) {
            UIHelper.SetActive(this.ButtonSkip, false);
            UIHelper.SetActive(this.ButtonSpeed, false);
            UIHelper.SetActive(this.ButtonClose, false);
            UIHelper.SetActive(this.ImageBg, true);
            UIHelper.SetActive(Background, true);
            _skip = false;
            yield return new WaitForSeconds(0.4f);
            this.CharactorControl.Refresh(inCharacterIds);
            // Runs after the characters are rebuilt so that the renderers of newly placed objects
            // get sorting orders.
            this.AddSortOrder(base.PanelCanvas.sortingOrder);
            // The loop that follows checks once per frame until the skip button is pressed or
            // SetFinishAnim is called.
            this.CharacterAnimator.Play(this.Action.ToString());
            while (!_skip && !this.CharactorControl.FinishAnim) yield return new WaitForEndOfFrame();
            if (this.Action != DespatchType.Start) {
                // The key is built from the action, e.g. "DespatchShowPanel_Success".
                this.FloatTextCache.ShowText(LocalizeManager.Instance.GetMessage("DespatchShowPanel_" + Action.ToString()));
                yield return new WaitForSeconds(AutoCloseTime);
            }
            for (int i = 0; i < this.CharactorControl.CharacterMove.Length; i++) {
                UIHelper.SetActive(this.CharactorControl.CharacterMove[i], false);
            }
            // Closing stops this coroutine itself through the stored _coroutine handle.
            this.OnButtonCloseClicked();
        }


        public void OnButtonCloseClicked() {
            StopCoroutine(this._coroutine);
            UIHelper.SetActive(this.ButtonClose, false);
            this.ClosePanel(this._closeCallback);
        }
        public void OnButtonSpeedClicked() { }
        /// <summary>
        /// Only raises the flag that ends ProcessShow's wait loop; the rest of the show still runs.
        /// </summary>
        public void OnButtonSkipClicked() {
            this._skip = true;
            UIHelper.SetActive(this.ButtonSkip, false);
        }

    }
}
