/*
 * Drives a step-based progress panel. Refresh takes a PraiseData, shows its game count on a
 * single-level bar, and calls RefreshResult. RefreshResult works out the current step, the check
 * marks, the close-button text and the wobbling prize image. When the data allows it and the last
 * step is not reached, the close button adds one to the count with an effect, waits, redraws and
 * only then closes; otherwise it closes at once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;


namespace UGui
{
    public class PraisePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PraisePanel";

        public ZalviMex.NetworkData.PraiseData Data { get; protected set; }
        /// <summary>
        /// Thresholds compared against Data.game; the last entry is MaxValue, so the list must not
        /// be empty.
        /// </summary>
        public List<int> Steps;
        public List<Image> ImageChecks;
        public List<Image> ImagePrize;
        public List<FocusEffectUI> FocusEffects;
        public int MaxValue { get { return Steps[Steps.Count - 1]; } }

        public GlowClassBar Bar;

        public Button ButtonClose;
        public Text TextButtonClose;

        public bool AllowGood { get; protected set; }
        /// <summary>
        /// 모든 진행이 끝났을 경우 true
        /// </summary>
        public bool Finished { get; protected set; }

        /// <summary>
        /// Index of the first step whose threshold Data.game has not reached, or the last index
        /// once all are reached.
        /// </summary>
        protected int stepNow = 0;

        protected DG.Tweening.Tweener _tweener = null;


        public void Refresh(ZalviMex.NetworkData.PraiseData inData)
        {
            Data = inData;

            var levelExp = new List<int>();
            // A single level sized to the final threshold, so the bar fills once across all steps.
            levelExp.Add(MaxValue);

            Bar.Init(levelExp);
            Bar.SetAllExp(Data.game, false);
            UIHelper.SetActive(ButtonClose, true);

            RefreshResult();
        }

        protected void RefreshResult()
        {
            stepNow = 0;
            Finished = (Data.game >= MaxValue);
            // With Steps {3, 6, 10} and game 4, index 0 passes and index 1 breaks, giving stepNow
            // 1; with game 10 nothing breaks and stepNow stays at the last index, 2.
            for (int i = 0; i < Steps.Count; ++i)
            {
                stepNow = i;
                if (Data.game < Steps[i])
                    break;
            }

            // The close button adds progress only while steps remain and Data.Allow is true;
            // otherwise it gets the plain confirm label.
            AllowGood = (Finished == false && Data.Allow == true);
            UIHelper.SetText(TextButtonClose, LocalizeManager.Instance.GetMessage(AllowGood ? "PraisePanel_ButtonClose" : "Button_Confirm"));

            // 진행상황보여주기
            for (int i = 0; i < ImageChecks.Count; ++i)
                UIHelper.SetActive(ImageChecks[i], stepNow > i || Finished == true);

            UpdateTweener();
        }


        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play();

            if (AllowGood == false)
            {
                ClosePanel();
                return;
            }

            StartCoroutine(ProcessClose());
        }

        private IEnumerator ProcessClose()
        {
            // 버튼을 감춘다.
            UIHelper.SetActive(ButtonClose, false);

            //이펙트실행.
            if (Finished == false)
            {
                DoFocusEffect();
                Bar.UpdateAddExp(1, true, () => { });

                // Changes the count on the shared Data object, so the RefreshResult below sees the
                // new step.
                Data.game++;
            }

            yield return new WaitForSeconds(1f);
            RefreshResult();
            yield return new WaitForSeconds(1f);
            ClosePanel();
        }

        protected void DoFocusEffect()
        {
            for (int i = 0; i < FocusEffects.Count; ++i)
            {
                // Plays only the effect belonging to the current step, starting from the close
                // button's position.
                if (stepNow == i && Finished == false)
                {
                    FocusEffects[i].Play(ButtonClose.transform.position);
                    break;
                }
            }
        }

        protected void UpdateTweener()
        {
            // The previous endless tween is stopped so that only one prize wobbles at a time.
            if (_tweener != null)
            {
                _tweener.Pause();
                _tweener.Kill();
            }

            for (int i = 0; i < ImagePrize.Count; ++i)
            {
                if (stepNow == i && Finished == false)
                {
                    ImagePrize[i].transform.localEulerAngles = new Vector3(0f, 0f, 10f);
                    // Swings between 10 and -10 degrees every 0.5 s, looping forever until the
                    // next UpdateTweener call.
                    _tweener = ImagePrize[i].transform.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                }
                else
                    ImagePrize[i].transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
        }
    }
}
