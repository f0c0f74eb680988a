/*
 * Runs a timed tapping mini game in which each click grows and shakes a chick, flaps its wings and
 * spawns a click effect. The Values list from the parameters holds click thresholds at indexes 0
 * to 2 for Good, Great and Perfect. Reaching one exactly shows that tier's hint, and when the
 * timer ends ProcessResult grades the total count against them. GetValue then turns the grade into
 * one of four heal amounts, and the end callback fires right after the chick starts scaling away.
 */
using UnityEngine;
using UGui;
using DG.Tweening;
using UnityEngine.UI;

namespace ZalviMex
{
    public class LittleGameChick : LittleGameBase
    {
        public static string Name = "UGuiPrefabs/LittleGameUI/LittleGameChick";

        public int ClickCount;
        /// <summary>
        /// Heal amounts returned by GetValue for Bad, Good, Great and Perfect results respectively.
        /// </summary>
        public int HealBad = 10;
        public int HealGood = 20;
        public int HealGreat = 30;
        public int HealPerfect = 40;

        //雞隻晃動表現設定
        public GameObject ChickObject;     //雞隻飛出來用
        public Image ChickImage;           //雞隻表情用
        public UITweener ChickPosTween;    //雞隻進場表現用
        public RectTransform ChickTran;    //雞隻拍打Scale用
        public float ScaleSizePerClick = 50; //每點一次，雞隻逐漸變大的值
        public float ChichDisappearTime = 1.5f;

        //震動用
        public float ShakeTime = 0.2f;
        public float ShakeStrength = 10.0f;

        public Button ClickButton;
        public TweenRotation LeftWing;
        public TweenRotation RightWing;
        
        //表情圖
        //Bad： 雞隻無表情
        //Good,
        //Great,
        //Perfect： 雞隻無表情
        //結束時顯示第2個表情：代表下蛋與否
        public Image ExpressionImage; 
        public GameObject ClickVfx;
        public GameObject ChickAudio;
        public GameObject[] ChickAudioList;

        public int AudioFreq = 3;     //设置按几次间隔发出音频提示
        
        /// <summary>
        /// Kept so a new click can finish the previous shake before starting another.
        /// </summary>
        private Tween ShakeTween;     //雞隻拍打用

        private void OnDestroy()
        {
            ShakeTween = null;
        }

        public override void ClosePanel()
        {
            gameObject.SetActive(false);
        }

        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);

            // Clicks stay disabled until GameStart, the chick is reset to scale 1 for zero clicks,
            // and the end expression stays hidden.
            SetClickButtonInteractive(false);
            RootPanel.TapScalePlay(true, Vector3.one, 1.0f);
            RootPanel.TapFadePlay(true);
            RootPanel.SetTapImage(eLittleGameResult.Good, true);
            PlayChickPosition();
            PlayChickFaceOff(false);
            SetChickScale(0);
            RootPanel.ShowTimeBar(true, eLittleHintType.FastClick);
            Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(ChickAudio, 0f, 1f);
        }

        public override void GameStart()
        {
            SetClickButtonInteractive(true);
            // The count restarts at zero for each round as the timer starts.
            ClickCount = 0;
            RootPanel.TapScalePlay(true, Vector3.one, 1.0f);
            RootPanel.TapFadePlay(true);
            // The timer calls GameEnd directly when it runs out.
            RootPanel.PlayTimeBar(Duration, GameEnd);
        }

        public override int GetValue()
        {
            // Example: with Values 10, 20 and 30 and 25 clicks the result is Great, so this
            // returns HealGreat, 30 by default.
            if (MyResult == eLittleGameResult.Perfect)
            {
                return HealPerfect;

            }
            if (MyResult == eLittleGameResult.Great)
            {
                return HealGreat;
            }
            if (MyResult == eLittleGameResult.Good)
            {
                return HealGood;
            }
            return HealBad;

        }

        public void OnClick()
        {
            ClickCount++;
            RootPanel.PlayVfx(ClickVfx);
            SetChickScale(ClickCount);
            PlayWing();
            StartShakeChick();

            //根据设定的参数将音频随机化 
            if (ClickCount == Values[2])
            {
                RootPanel.SetTapImage(eLittleGameResult.Perfect, false);
                RootPanel.ScoreImageFade();
                RootPanel.SetGameHintMessage(eLittleHintType.PerfectClick);
            }
            else if (ClickCount == Values[1])
            {
                RootPanel.SetTapImage(eLittleGameResult.Great, false);
                RootPanel.ScoreImageFade();
                RootPanel.SetGameHintMessage(eLittleHintType.GreatClick);
            }
            else if (ClickCount == Values[0])
            {
                RootPanel.SetTapImage(eLittleGameResult.Good, false);
                RootPanel.SetGameHintMessage(eLittleHintType.GoodClick);
                RootPanel.ScoreImageFade();
                // Reaching Good also stops the tap tween, rescales the tap image over 0.3 seconds
                // and restores its rotation.
                RootPanel.TapTweenPlay(false);
                RootPanel.TapScalePlay(true, Vector3.one, 0.3f);
                RootPanel.TapRecoverRotation();
            }
            // Every AudioFreq-th click plays a random clip from the list. AudioFreq must not be
            // zero, because integer modulo by zero throws, and the empty-list check keeps
            // Random.Range from running with no clips.
            if (ClickCount % AudioFreq == 0 && ChickAudioList.Length > 0)
            {
                Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(ChickAudioList[Random.Range(0, ChickAudioList.Length)], 0f, 1f);
            }
        }

        protected override void GameEnd()
        {
            SetClickButtonInteractive(false);
            ProcessResult();
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false, eLittleHintType.None);
            // The chick shrinks to nothing over ChichDisappearTime while the end expression shows;
            // base.GameEnd then fires the callback without waiting for that animation.
            PlayChickDisappear(ChichDisappearTime);
            PlayChickFaceOff(true);
            base.GameEnd();
        }

        private void ProcessResult()
        {
            // Checked from the highest tier down with at-least comparisons, so going past a
            // threshold still counts; fewer clicks than Values[0] gives Bad.
            if (ClickCount >= Values[2])
            {
                MyResult = eLittleGameResult.Perfect;
            }
            else if (ClickCount >= Values[1])
            {
                MyResult = eLittleGameResult.Great;
            }
            else if (ClickCount >= Values[0])
            {
                MyResult = eLittleGameResult.Good;
            }
            else
            {
                MyResult = eLittleGameResult.Bad;
            }
        }

        private void SetClickButtonInteractive(bool bActive)
        {
            ClickButton.interactable = bActive;
        }

        private void PlayChickPosition()
        {
            ChickPosTween.ResetToBeginning();
            ChickPosTween.PlayForward();
        }

        private void SetChickActive(bool bActive)
        {
            ChickImage.enabled = bActive;
        }

        private void PlayChickDisappear(float duration)
        {
            ChickTran.DOScale(0f, duration).SetEase(Ease.OutCubic).SetAutoKill(true);
        }

        private void StartShakeChick()
        {
            // Completing and killing the previous shake first returns the chick to its resting
            // position, so shakes do not stack their offsets.
            StopChickShake();
            if (ChickTran == null)
            {
                return;
            }
            ShakeTween = ChickTran.DOShakePosition(ShakeTime, ShakeStrength).SetAutoKill(true);

        }

        private void StopChickShake()
        {
            // Only a tween that is still playing needs stopping; a finished one has already been
            // auto-killed.
            if (ShakeTween != null && ShakeTween.IsPlaying())
            {
                ShakeTween.Complete();
                DOTween.Kill(ShakeTween);
            }
        }

        private void PlayChickFaceOff(bool bPlay)
        {
            ExpressionImage.enabled = bPlay;
        }

        private void SetChickScale(int clickCount)
        {
            // A zero divisor is replaced by 1 so the division below cannot produce an infinite
            // scale.
            if (ScaleSizePerClick == 0)
            {
                ScaleSizePerClick = 1;
            }
            // The division is done in floats: with the default 50, 25 clicks give 0.5 and a scale
            // of 1.5 on x and y, with z kept at 1.
            float scale = clickCount / ScaleSizePerClick;
            ChickTran.localScale = new Vector3(1 + scale, 1 + scale, 1);
        }

        private void PlayWing()
        {
            // Each wing is optional, and resetting before playing restarts the flap from its start
            // on every click.
            if (LeftWing != null)
            {
                LeftWing.ResetToBeginning();
                LeftWing.PlayForward();
            }
            if (RightWing != null)
            {
                RightWing.ResetToBeginning();
                RightWing.PlayForward();
            }

        }
    }
}
