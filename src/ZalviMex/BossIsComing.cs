/*
 * Plays a boss entrance. Init loads the boss picture and name texture, hides the name renderers
 * until the texture arrives, makes the texts transparent, locks the continue button, resets the
 * image, stops the particles and hides the panel. ShowBossHud then activates the panel, stores a
 * callback and runs ProcessPerform, a timed sequence that shakes the panel, fades the texts in and
 * unlocks continue. OnClickContinue, called by the player or automatically in auto mode, runs
 * ProcessEnding, which plays thunder, hides the panel and then calls the stored callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 顯示角色出場用
/// </summary>
namespace ZalviMex
{
    public class BossIsComing : UGui.BaseUiPanel {

        public const string Name = "UGuiPrefabs/BossIsComing";

        public CS_TweenPlayer BossTween;
        public Image BossImage;
        public RectTransform BossTran;
        public TweenPosition BossMoveTween;
        public ParticleSystemRenderer BossNameRenderer;
        public ParticleSystemRenderer BossTitleRenderer;
        public ParticleSystem Thunder;
        public ParticleSystem TitleParticle;
        public Text Slogan;
        public Text TitleText;
        public Button ContinueButton;
        public GameObject Continueobject;

        /// <summary>
        /// Set by Init and compared by CheckIsSameBoss.
        /// </summary>
        private int BossID = 0;
        /// <summary>
        /// Cached in Start. ProcessPerform first uses it after a 1.2 s wait, by which time Start
        /// has run for an active object.
        /// </summary>
        private Transform MyTransform;
        private System.Action EndEvent = null;

        #region public function
        void OnDestroy()
        {
            MyTransform = null;
            EndEvent = null;
        }

        void Start()
        {
            MyTransform = transform;
        }

        /// <summary>
        /// 初始化表演
        /// </summary>
        public void Init(unitCharacter inChar, string inTalkText)
        {
            BossID = inChar.DataID;
            ManagerBundle.GameBundle.GetSpriteAsync(inChar.Picture, E_BundleKind.Characters, BossImage, true);
            BossNameRenderer.gameObject.SetActive(false);
            BossTitleRenderer.gameObject.SetActive(false);
            // The name texture arrives through a callback. If it is null, both name renderers stay
            // hidden.
            StartCoroutine(ManagerBundle.GameBundle.GetTexture(inChar.ArtName, E_BundleKind.ArtNickName, (t) =>
            {
                if (t != null)
                {
                    BossNameRenderer.material.mainTexture = BossTitleRenderer.material.mainTexture = t;
                    BossNameRenderer.gameObject.SetActive(true);
                    BossTitleRenderer.gameObject.SetActive(true);
                }
            }));

            UGui.UIHelper.SetText(Slogan, inTalkText);
            // Title and name are joined with a tab.
            UGui.UIHelper.SetText(TitleText, inChar.ArtTitle + "\t" + inChar.Name);

            // A fade to 0 over zero seconds sets alpha at once, so ProcessPerform can fade the
            // texts in from transparent.
            if (Slogan != null) Slogan.DOFade(0, 0);
            if (TitleText != null) TitleText.DOFade(0, 0);
            SetContinueButtonActive(false);
            ResetBossImagePosition();
            if (TitleParticle != null) TitleParticle.Stop();
            if (Thunder != null) Thunder.Stop();
            // Init leaves the panel hidden, and ShowBossHud reactivates the game object later.
            UGui.CanvasControl.Instance.HidePanel<BossIsComing>();
        }

        /// <summary>
        /// 播放固定幾秒的動畫
        /// </summary>
        public void ShowBossHud(System.Action inCallback)
        {
            gameObject.SetActive(true);

            SetContinueButtonActive(false);

            if (BossTween != null)
            {
                BossTween.ResetAll();
                BossTween.PlayForward();
            }

            if (TitleParticle != null)
            {
                TitleParticle.Play();
            }

            if (Thunder != null)
            {
                Thunder.Stop();
            }

            ShowContinueImage(false);

            EndEvent = inCallback;

            // Plays the boss-name sound from the pool.
            Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(InfoSP.SfxBossName, 0f, 1f);

            StartCoroutine(ProcessPerform());
        }

        /// <summary>
        /// 按繼續開始表演結尾
        /// </summary>
        public void OnClickContinue()
        {
            // Locks the button first, so auto mode or a second click cannot start another ending
            // while this one runs.
            Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(InfoSP.SfxBossBoom, 0f, 1f);

            SetContinueButtonActive(false);
            ShowContinueImage(false);
            BossPingPongTween(false);

            StartCoroutine(ProcessEnding());
        }
        #endregion

        #region private function
        /// <summary>
        /// 表演部分
        /// </summary>
        private IEnumerator ProcessPerform()
        {
            // The timeline runs 1.2 s, a shake, 0.8 s, a shake, 0.5 s, a text fade, then 0.5 s.
            // Continue therefore unlocks 3.0 s after ShowBossHud, and the continue image follows 3
            // s later.
            yield return new WaitForSeconds(1.2f);   //動畫表演完畢
            // Punches by (5,5,0) over 0.3 s with vibrato 30 and elasticity 1.
            MyTransform.DOPunchPosition(new Vector3(5, 5, 0), 0.3f, 30, 1f);
            yield return new WaitForSeconds(0.8f);
            MyTransform.DOPunchPosition(new Vector3(5, 5, 0), 0.3f, 30, 1f);
            yield return new WaitForSeconds(0.5f);
            if (Slogan != null) Slogan.DOFade(1, 0.5f).SetEase(Ease.OutQuad);
            if (TitleText != null) TitleText.DOFade(1, 0.5f).SetEase(Ease.OutQuad);
            if (TitleParticle != null) TitleParticle.Pause();
            yield return new WaitForSeconds(0.5f);
            SetContinueButtonActive(true);
            ShowContinueImage(true);
        }

        /// <summary>
        /// 結尾表演
        /// </summary>
        private IEnumerator ProcessEnding()
        {
            // The panel is hidden before the callback runs. EndEvent is then cleared, so it fires
            // once.
            if (Thunder != null) Thunder.Play();
            yield return new WaitForSeconds(1.5f);
            UGui.CanvasControl.Instance.HidePanel<BossIsComing>();
            if (EndEvent != null)
            {
                EndEvent();
                EndEvent = null;
            }
        }

        /// <summary>
        /// 設定繼續按鈕是否開啟
        /// </summary>
        private void SetContinueButtonActive(bool bActive)
        {
            UGui.UIHelper.SetInteractable(ContinueButton, bActive);
        }

        private bool IsContinueInteractable()
        {
            if (ContinueButton != null)
                return ContinueButton.interactable;

            return false;
        }
        #endregion

        #region public function

        /// <summary>
        /// 檢查是否和傳入ID相同
        /// </summary>
        public bool CheckIsSameBoss(int inID)
        {
            return BossID == inID;
        }

        public void ShowContinueImage(bool bShow)
        {
            if (Continueobject == null)
                return;

            // The delayed show is keyed by the method name, which must match LateShowContinue.
            // Hiding cancels any pending show, so it cannot appear after the ending has begun.
            if (bShow)
            {
                // Delay offset.
                Invoke("LateShowContinue", 3.0f);
            }
            else
            {
                CancelInvoke("LateShowContinue");
                Continueobject.SetActive(bShow);
            }
        }

        /// <summary>
        /// Starts the bobbing tween and shows the continue image.
        /// </summary>
        void LateShowContinue()
        {
            // 啟動按鈕小效果.
            BossPingPongTween(true);
            if (Continueobject != null)
            {
                Continueobject.SetActive(true);
            }

            // Player setting.
            if (BattleHelper.IsPlayerPrefAuto() && IsContinueInteractable())
            {
                // Auto mode continues only while the button is still interactable, so it does not
                // fire after the button has been locked.
                OnClickContinue();
            }
        }

        public void BossPingPongTween(bool bPlay)
        {
            if (BossMoveTween == null)
                return;

            // Stopping turns off the tween component, while starting calls Play.
            if (bPlay)
            {
                BossMoveTween.Play(bPlay);
            }
            else
            {
                BossMoveTween.enabled = bPlay;
            }
        }

        public void ResetBossImagePosition()
        {
            if (BossTran != null)
            {
                BossTran.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Overridden with an empty body, so the back button does nothing while this panel is open.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }
        #endregion
    }
}
