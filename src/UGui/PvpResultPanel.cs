/*
 * Shows a PvP match result and plays a timed reveal of the score and rank. Refresh sets texts,
 * colours and icons from PvpResultData, hides the score parts with instant fades, and starts the
 * ProcessPerform coroutine. The coroutine's handle is kept so that skipping can stop it. Skip
 * jumps to the end state, Exit hands control back once through the stored callback, and the
 * IsCounting flag tells skip whether the rank count has already begun.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class PvpResultPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PvpResultPanel";

        /// <summary>
        /// Localization keys resolved through LocalizeManager in Refresh; WinStreak is used as a
        /// format string that takes the streak count.
        /// </summary>
        public const string WinMsg = "PvpResultPanel_Win";
        public const string WinStreak = "PvpResultPanel_WinStreak";
        public const string WinDesc = "PvpResultPanel_WinRank";

        public const string LoseStreak = "PvpResultPanel_Lose";
        public const string LoseDesc = "PvpResultPanel_LoseRank";

        public const string ExitWin = "PvpResultPanel_ExitButtonWin";
        public const string ExitLose = "PvpResultPanel_ExitButtonLose";

        public Image VictoryImage;
        public Image LoseImage;
        public Image FinalRankImage;
        public Image FinalScoreBg;
        public Outline RankTextOutline;
        public Text ResultText;
        public Text ObtainText;
        public Text ScoreText;
        public Text FinalRankText;
        public Text RankDescText;
        public Text ExitButtonText;
        public GameObject ScoreRoot;

        public EnumColor ResultEnumColor;
        public EnumColor ObtainEnumColor;
        public EnumColor ScoreEnumColor;

        public CountNumberUI FinalRank;
        public Image TriangleImage;

        public ParticleSystem VfxReward;
        public ParticleSystem VfxFirework;

        public Button ExitButton;
        public Button SkipButton;
        public Button FullExitButton;

        /// <summary>
        /// Refresh stores this, and the coroutine and skip read it, so Refresh must run before
        /// either of them.
        /// </summary>
        protected PvpResultData Data = null;
        protected Coroutine Routine;
        /// <summary>
        /// Set once the rank count has started; Refresh resets it.
        /// </summary>
        private bool IsCounting = false;

        private System.Action Callback;

        /// <summary>
        /// Reveal delays in seconds. With the defaults, a victory reaches the exit buttons after 1
        /// + 1 + 0.5 + 0.3 + 1 = 3.8 s; a loss takes 2.8 s because it skips the sparkle wait.
        /// </summary>
        public float WaitSparkleTime = 1.0f;
        public float WaitFireworkTime = 1.0f;
        public float WaitScoreTime = 0.5f;      // score 表示までの時間。
        public float WaitScoreBg = 0.3f;        // scoreBG
        public float WaitFinalRank = 1.0f;      // 最後の判定まで。
        public float ShowRankTime = 0.3f;       // 演出時間

        /// <summary>
        /// Drops the references to data, coroutine handle and callback when the panel is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Data = null;
            Routine = null;
            this.Callback = null;
        }

        public void Refresh(PvpResultData inData, System.Action inCallback)
        {
            this.Data = inData;
            this.Callback = inCallback;
            this.IsCounting = false;

            UIHelper.SetActive(VictoryImage, Data.IsVictory);
            UIHelper.SetActive(LoseImage, !Data.IsVictory);

            // A victory with Streak above 1 formats the WinStreak text with the count, e.g. Streak
            // 3; a single win uses WinMsg; every loss uses the LoseStreak text unformatted.
            UIHelper.SetText(ResultText,
                Data.IsVictory ?
                (Data.Streak > 1 ? string.Format(LocalizeManager.Instance.GetMessage(PvpResultPanel.WinStreak), Data.Streak) : LocalizeManager.Instance.GetMessage(PvpResultPanel.WinMsg))
                : LocalizeManager.Instance.GetMessage(PvpResultPanel.LoseStreak));

            UIHelper.SetText(ObtainText,
                Data.IsVictory ? LocalizeManager.Instance.GetMessage(PvpResultPanel.WinDesc) : LocalizeManager.Instance.GetMessage(PvpResultPanel.LoseDesc));

            UIHelper.SetText(ExitButtonText,
                Data.IsVictory ? LocalizeManager.Instance.GetMessage(PvpResultPanel.ExitWin) : LocalizeManager.Instance.GetMessage(PvpResultPanel.ExitLose));

            UIHelper.SetText(ScoreText, Data.Score.ToString());
            UIHelper.SetText(this.FinalRankText, string.Empty);
            UIHelper.SetActive(ScoreRoot, false);

            // Colour state 1 means victory and 0 means loss, applied to the result, obtain and
            // score texts.
            UIHelper.SetEnum(ResultEnumColor, Data.IsVictory ? 1 : 0);
            UIHelper.SetEnum(ObtainEnumColor, Data.IsVictory ? 1 : 0);
            UIHelper.SetEnum(ScoreEnumColor, Data.IsVictory ? 1 : 0);

            if (null != FinalRank)
            {
                // The counter starts at the rank held before the match; the coroutine later counts
                // it to FinalRank.
                FinalRank.SetNumber(Data.OriginalRank);
            }

            // Zero-length fades hide these parts at once so that the coroutine can fade them in.
            ShowFinalScore(false);
            ShowScoreBackground(false);
            ShowScore(false);

            UIHelper.SetActive(VfxReward, Data.IsVictory);
            UIHelper.SetActive(VfxFirework, Data.IsVictory);
            UIHelper.SetActive(ExitButton, false);
            UIHelper.SetActive(FullExitButton, false);
            UIHelper.SetActive(SkipButton, true);

            // On victory both effects are switched on above, then stopped here so they stay silent
            // until the coroutine plays them.
            if (Data.IsVictory)
            {
                VfxReward.Stop();
                VfxFirework.Stop();
            }

            if (null != TriangleImage)
            {
                // A victory flips the triangle 180 degrees about X; a loss leaves it unrotated.
                TriangleImage.transform.localEulerAngles = Data.IsVictory
                    ? new Vector3(180.0f, 0.0f, 0.0f)
                    : Vector3.zero;
            }

            Routine = StartCoroutine(ProcessPerform());
        }

        private IEnumerator ProcessPerform()
        {
            // Only a victory plays the reward effect, waits WaitSparkleTime and then starts the
            // fireworks; a loss goes straight to the firework wait.
            if (Data.IsVictory)
            {
                VfxReward.Play();

                yield return new WaitForSeconds(WaitSparkleTime);

                VfxFirework.Play();
            }

            yield return new WaitForSeconds(WaitFireworkTime);

            UIHelper.SetActive(ScoreRoot, true);

            yield return new WaitForSeconds(WaitScoreTime);

            // These three fades run together over ShowRankTime; the next wait counts from their
            // start, not from their end.
            ShowScoreBackground(true, ShowRankTime);
            ShowFinalScore(true, ShowRankTime);
            ShowScore(true, inTime: ShowRankTime);

            yield return new WaitForSeconds(WaitScoreBg);

            // 順位のカウント
            if (null != FinalRank)
            {
                // Starts counting here and sets the flag, so a later skip leaves the running count
                // alone.
                FinalRank.UpdateNumber(Data.FinalRank);
                IsCounting = true;
            }

            yield return new WaitForSeconds(WaitFinalRank);

            // The exit buttons replace skip only after the whole sequence has finished.
            UIHelper.SetActive(ExitButton, true);
            UIHelper.SetActive(FullExitButton, true);
            UIHelper.SetActive(SkipButton, false);
        }

        public void OnExitClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            UIHelper.SetActive(SkipButton, false);

            // The callback runs at most once and is cleared afterwards, so further clicks only
            // play the sound; Exit does not close the panel itself.
            if (null != Callback)
            {
                Callback();
                Callback = null;
            }
        }

        public void OnSkipClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            UIHelper.SetActive(SkipButton, false);
            // Stopping the coroutine freezes it wherever it was; every reveal step is then applied
            // at once with zero-duration fades.
            StopCoroutine(Routine);
            VfxFirework.Play();
            UIHelper.SetActive(ScoreRoot, true);

            ShowScoreBackground(true);
            ShowFinalScore(true);
            ShowScore(true);

            UIHelper.SetActive(ExitButton, true);
            UIHelper.SetActive(FullExitButton, true);

            // 順位のカウントが未開始だった場合は最終値をセット
            if(null != FinalRank && false == this.IsCounting)
            {
                FinalRank.SetNumber(Data.FinalRank);
            }            
        }

        #region -- Animation --
        /// <summary>
        /// Fades the rank image and text together between fully transparent and opaque with OutSine
        /// easing; an inTime of 0 gives no animation time.
        /// </summary>
        private void ShowFinalScore(bool bShow, float inTime = 0.0f)
        {
            float alpha = (bShow) ? 1.0f : 0.0f;

            FinalRankImage
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);

            FinalRankText
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);
        }

        private void ShowScoreBackground(bool bShow, float inTime = 0.0f)
        {
            float alpha = (bShow) ? 1.0f : 0.0f;

            FinalScoreBg
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);

            RankTextOutline
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);

            RankDescText
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);
        }

        private void ShowScore(bool bShow, float inTime = 0.0f)
        {
            // The score parts top out at 0.75 alpha rather than fully opaque.
            float alpha = (bShow) ? 0.75f : 0.0f;

            TriangleImage
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);

            ScoreText
                .DOFade(alpha, inTime)
                .SetEase(Ease.OutSine);
        }
        #endregion

        #region -- Cocos2d --
        protected override void ParticleRendererResort() { }
        #endregion

        /// <summary>
        /// Empty override, so the back-button handler does nothing on this panel.
        /// </summary>
        public override void OnBackButtonClicked() { }

        /// <summary>
        /// Result values passed to Refresh; OriginalRank and FinalRank are the rank counter's start
        /// and end.
        /// </summary>
        public class PvpResultData
        {
            public bool IsVictory = false;
            public int Streak = 0;
            public int Score = 0;
            public int OriginalRank = 0;
            public int FinalRank = 0;
        }
    }
}
