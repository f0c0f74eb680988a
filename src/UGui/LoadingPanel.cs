/*
 * Runs the full-screen scene transition and the loading screen. Refresh cancels running
 * coroutines, stores the LoadingParam and starts ProcessRefresh. ProcessRefresh plays a paw
 * animation through ProcessTransition and fires the enter or leave callback once that animation
 * ends. It then either closes the panel (EnterScene) or hides the MapPanel and shows the loading
 * widgets that the param flags select. Callers drive the bar by calling ReSetBar first, then
 * UpdateBar for each step or with download progress, and SetFileSize for byte counts.
 */
using ZalviMex;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Util;

namespace UGui
{
    public class LoadingPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/LoadingPanel";

        public const string EnterState = "Enter";
        public const string LeaveState = "Leave";
        public const string BlackState = "Black";
        /// <summary>
        /// Animator state names passed to PawAnimator.Play for the EnterScene, LeaveScene and Black
        /// transitions.
        /// </summary>
        public const string PawEnter = "PawOut";
        public const string PawLeave = "PawIn";
        public const string PawBlack = "PawBlack";

        public Animator TransitionAnimator;

        public GameObject TransitionRoot;

        public Animator PawAnimator;

        public GameObject CutoutPaw;

        public GameObject LoadingRoot;

        public Image ImageLoadingBg;

        public GameObject TipsRoot;

        public GameObject LoadingAni;

        public Image ImageLoadBarBg;

        public Image ImageLoadBar;

        public Text TextLoadCount;

        public Text TextPercent;

        public Text TextMessage;

        public Image ImageIcon;

        public Text TextDescription;

        public Text TextFileSize;

        /// <summary>
        /// Step total for the bar; ReSetBar keeps it at 1 or more, so the divisions in UpdateBar
        /// never divide by zero.
        /// </summary>
        public int BarMax { get; protected set; }

        public int BarNow { get; protected set; }

        /// <summary>
        /// Seconds between tip changes in ProcessTipRandom.
        /// </summary>
        public float TipRandomTime = 3.0f;

        LoadingParam _param;

        public LoadingParam Param
        {
            // Creates a default LoadingParam on first use, so the callback properties below can be
            // set before Refresh; Refresh swaps in its own param, and callbacks set on the old one
            // are dropped unless the same object is passed.
            get { return _param ?? (_param = new LoadingParam()); }
            protected set { _param = value; }
        }

        public Action OnTransitionEnterDone
        {
            get { return Param.OnTransitionEnterDone; }
            set { Param.OnTransitionEnterDone = value; }
        }

        public Action OnTransitionLeaveDone
        {
            get { return Param.OnTransitionLeaveDone; }
            set { Param.OnTransitionLeaveDone = value; }
        }

        /// <summary>
        /// Chooses how UpdateBar reads its argument; only ReSetBar sets it.
        /// </summary>
        eLoadingPercent LoadingPercent;

        public const string StringMbs = "{0:.00} MB";
        public const string StringKbs = "{0:.00} KB";
        public const string StringBytes = "{0} Byte";
        /// <summary>
        /// Decimal units: 1 MB is 1,000,000 bytes and 1 KB is 1,000 bytes.
        /// </summary>
        public const long FileSizeMb = 1000000;
        public const long FileSizeKb = 1000;

        public override void AfterOtherPanelShow()
        {
            // Moves the panel to the last sibling so it draws above the other panels, then has
            // CanvasControl re-sort.
            transform.SetAsLastSibling();
            CanvasControl.Instance.ResortingPanel();
        }

        /// <summary>
        /// Left empty so the back button has no effect while this panel is up.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            // do nothing
        }

        public void Refresh(LoadingParam inParam)
        {
            Debug.Log("Loading Refresh " + inParam.Transition + " " + gameObject.GetInstanceID());
            // Stops a transition still in progress and the tip loop, so two Refresh calls never
            // run two transitions side by side.
            StopAllCoroutines();
            Param = inParam;
            StartCoroutine(ProcessRefresh());
        }

        protected IEnumerator ProcessRefresh()
        {
            UIHelper.SetActive(LoadingRoot, false);

            // For now the background shows only in the SignIn scene; RefreshLoading later sets it
            // from Param.ShowBackground.
            if (SceneHelper.CheckScene(E_Scene.SignIn))
            {
                UIHelper.SetActive(ImageLoadingBg, true);
            }
            else
            {
                UIHelper.SetActive(ImageLoadingBg, false);
            }

            // Black shows the loading widgets before its transition; the else branch below
            // refreshes them a second time.
            if (Param.Transition == ETransition.Black)
            {
                RefreshLoading();
            }

            // Enter and Leave wait here until the paw animation ends; Black and unknown values
            // return at once.
            yield return StartCoroutine(ProcessTransition());

            // EnterScene ends with the panel closed; every other value keeps it open as the
            // loading screen.
            if (Param.Transition == ETransition.EnterScene)
            {
                ClosePanel();
            }
            else
            {
                CanvasControl.Instance.HidePanel<MapPanel>();
                RefreshLoading();
            }
        }

        /// <summary>
        /// Lets a caller wait on the paw animator from outside.
        /// </summary>
        public IEnumerator ProcessWaitAnimatorFinished()
        {
            yield return AnimatorHelper.WaitAnimationEnd(PawAnimator);
        }

        protected IEnumerator ProcessTransition()
        {
            // The cutout is turned on for every transition and turned off again only in the
            // default case.
            UIHelper.SetActive(CutoutPaw, true);

            switch (Param.Transition)
            {
                case ETransition.EnterScene:
                    Debug.Log("Play Enter Transition " + gameObject.GetInstanceID());
                    PawAnimator.Play(PawEnter);
                    yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(PawAnimator));
                    // The callbacks run after the animation ends and before ProcessRefresh closes
                    // the panel or shows the loading widgets.
                    if (Param.OnTransitionEnterDone != null)
                    {
                        Param.OnTransitionEnterDone();
                    }
                    break;

                case ETransition.LeaveScene:
                    Debug.Log("Play Leave Transition " + gameObject.GetInstanceID());
                    PawAnimator.Play(PawLeave);
                    yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(PawAnimator));
                    if (Param.OnTransitionLeaveDone != null)
                    {
                        Param.OnTransitionLeaveDone();
                    }
                    break;

                case ETransition.Black:
                    Debug.Log("Play Black transition");
                    PawAnimator.Play(PawBlack);
                    // Black starts its clip without waiting for it.
                    break;

                default:
                    UIHelper.SetActive(CutoutPaw, false);
                    break;
            }
        }

        protected void RefreshLoading()
        {
            // Each widget follows its own flag in Param.
            UIHelper.SetActive(ImageLoadingBg, Param.ShowBackground);
            UIHelper.SetActive(TipsRoot, Param.ShowTips);
            UIHelper.SetActive(ImageLoadBarBg, Param.ShowLoadingBar);
            UIHelper.SetActive(LoadingRoot, Param.ShowLoading);
            UIHelper.SetActive(LoadingAni, Param.ShowLoadingAni);

            // The tip loop runs until Refresh stops all coroutines or the object is deactivated.
            if (Param.ShowTips)
            {
                StartCoroutine(ProcessTipRandom());
            }
        }

        public void SetDescription(string inDesc)
        {
            UIHelper.SetText(TextDescription, inDesc);
            UIHelper.SetActive(TextDescription, true);
        }

        protected IEnumerator ProcessTipRandom()
        {
            // The first tip shows at once, then a new one every TipRandomTime seconds.
            while (true)
            {
                RanddomTip();
                yield return new WaitForSeconds(TipRandomTime);
            }
        }

        public bool IsShow
        {
            get { return gameObject.activeSelf; }
        }

        public void HideTip()
        {
            UIHelper.SetActive(TipsRoot, false);
        }

        public void ShowTip()
        {
            UIHelper.SetActive(TipsRoot, true);
        }


        public void RanddomTip()
        {
            var _info = ManagerMain.GameMain.GetRandomTip();

            // A tip with no icon keeps the previous icon.
            if (_info.IconSprite != null)
            {
                UIHelper.SetSprite(ImageIcon, _info.IconSprite);
            }
            // An empty tip is only logged and is still written, which blanks the message text.
            if (string.IsNullOrEmpty(_info.Info.TipInfo))
            {
                Debug.Log("Tip is null");
            }
            UIHelper.SetText(TextMessage, _info.Info.TipInfo);
        }

        public void ShowBar()
        {
            UIHelper.SetActive(ImageLoadBarBg, true);
        }

        public void HideBar()
        {
            UIHelper.SetActive(ImageLoadBarBg, false);
            UIHelper.SetText(TextPercent, string.Empty);
        }

        public void ReSetBar(int inMax, eLoadingPercent inType = eLoadingPercent.OneByOne)
        {
            LoadingPercent = inType;
            // A total of zero or less becomes 1, so ReSetBar(0) gives a bar with one step.
            if (inMax <= 0)
            {
                inMax = 1;
            }
            BarMax = inMax;

            BarNow = 0;
            UIHelper.SetFillAmount(ImageLoadBar, 0.0f);

            SetPercent(0.0f);
            // SetLoadCount only clears the count text.
            SetLoadCount();

            // File Size
            UIHelper.SetText(TextFileSize, string.Empty);
        }

        /// <summary>
        /// Update Bar.
        /// </summary>
        /// <param name="inProgress">In progress.</param>
        public void UpdateBar(float inProgress = 0.0f)
        {
            float lPercent = 0;
            // In OneByOne mode each call moves one step and ignores inProgress; with BarMax 4,
            // four calls give 25, 50, 75 and 100 percent. A fifth call still passes the check
            // below and stays at 100 percent after clamping; later calls return early.
            if (LoadingPercent == eLoadingPercent.OneByOne)
            {
                if (BarNow > BarMax)
                    return;
                BarNow++;
                lPercent = (float)BarNow / (float)BarMax;
            }
            else
            {
                // bundle download mode   
                BarNow = Mathf.FloorToInt(inProgress);
                lPercent = inProgress / (float)BarMax;
            }

            // Keeps the fill and the label within 0 to 100 percent whatever the input.
            lPercent = Mathf.Clamp01(lPercent);

            UIHelper.SetFillAmount(ImageLoadBar, lPercent);

            SetPercent(lPercent);
            SetLoadCount();
        }

        void SetLoadCount()
        {
            UIHelper.SetText(TextLoadCount, string.Empty);
        }

        public void ShowPercent(bool bShow = true)
        {
            UIHelper.SetActive(TextPercent, bShow);
        }

        public void SetPercent(float inValue)
        {
            // Rounds down, so 0.999 shows 99% and 100% appears only at exactly 1.
            UIHelper.SetText(TextPercent, string.Format("{0}%", Mathf.FloorToInt(inValue * 100)));
        }

        /// <summary>
        /// Counts as playing when the current state's normalized time on layer 0 is above zero or a
        /// transition is under way; a missing animator counts as not playing.
        /// </summary>
        public bool IsAnimationPlaying()
        {
            // 動畫物件不存在
            if (PawAnimator == null)
            {
                return false;
            }

            // 動畫物件存在
            // 動畫時間不為零, 有在播動畫
            if (PawAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.0f)
            {
                return true;
            }

            // 動畫正在過渡中
            if (PawAnimator.IsInTransition(0))
            {
                return true;
            }

            // 動畫未播放
            return false;
        }

        public void SetFileSize(long totalSize, long currentSize)
        {
            // Writes "current / total", each part scaled on its own, so 1,500,000 of 2,000,000
            // shows "1.50 MB / 2.00 MB".
            string sCurrent = GetSizeFormat(currentSize);
            string sTotal = GetSizeFormat(totalSize);

            UIHelper.SetText(TextFileSize, string.Format("{0} / {1}", sCurrent, sTotal));
        }

        public void ShowFileSize(bool bShow = true)
        {
            UIHelper.SetActive(TextFileSize, bShow);
        }

        /// <summary>
        /// Picks the largest unit the value reaches: 1,500,000 gives "1.50 MB", 2,048 gives "2.05
        /// KB" and 999 gives "999 Byte".
        /// </summary>
        public string GetSizeFormat(long inValue)
        {
            float fValue = inValue;

            if (inValue >= FileSizeMb)
            {
                return string.Format(StringMbs, fValue / (FileSizeMb * 1.0f));
            }

            if (inValue >= FileSizeKb)
            {
                return string.Format(StringKbs, fValue / (FileSizeKb * 1.0f));
            }

            return string.Format(StringBytes, inValue);

        }
    }
}
