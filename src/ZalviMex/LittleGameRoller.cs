/*
 * Runs a spin-the-wheel mini game. GameInit replays the chain and roller entry tweens, fades the
 * pieces in, resets the diamond to white, sets a random wheel angle and starts an endless spin.
 * GameStart enables the button and starts the panel's time bar with OnClick as its callback.
 * OnClick pauses the spin and starts ProcessOnClick, which slows the wheel down, rolls it back
 * slightly, turns the final angle into MyResult, tints the diamond, plays the matching effect,
 * fades everything out and calls GameEnd.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Obrivel;
using UGui;
using DG.Tweening;

namespace ZalviMex
{
    public class LittleGameRoller : LittleGameBase
    {
        public static string Name = "UGuiPrefabs/LittleGameUI/LittleGameRoller";

        /// <summary>
        /// This is the duration of one -360 degree turn in seconds, so a smaller value spins
        /// faster.
        /// </summary>
        public float StartRollingPerCycleSpeed = 0.5f; // 開始時每圈旋轉時間
        /// <summary>
        /// This is subtracted from z, so the slowdown keeps the idle spin's negative direction.
        /// </summary>
        public float FinalRollingAngle = 1000f; // 結束時旋轉角度
        public float FinalRollingTime = 2.5f; // 結束時旋轉時間
        /// <summary>
        /// This is added to z, so the rollback turns against the slowdown.
        /// </summary>
        public float RollBackAngle = 30f; // 結束時反轉角度
        public float RollBackTime = 1f; // 結束時反轉時間
        public float DisappearDuration = 0.2f; // 選項消失時間
        public float DiamondScaleTime = 0.25f; // 鑽石動畫時間

        public Button ClickButton; // 按鈕
        public Image ChainImage; // 連結圖片
        public Image RollerImage; // 輪圖圖片
        public Image ClassImage; // 屬性圖
        public Image DiamondImage; // 鑽石

        public ParticleSystem DiamondParticle; // 鑽石粒子

        public RectTransform DiamondTran;
        public RectTransform RollerTran;

        public TweenPosition ChainPosTween;
        public TweenRotation ChainRotTween;
        public TweenPosition RollerPosTween;

        public GameObject FireVfx; // 火特效
        public GameObject IceVfx; // 冰特效
        public GameObject ThunderVfx; // 雷特效
        public GameObject EarthVfx; // 土特效

        public Color FireColor; // 火色
        public Color IceColor; // 冰色
        public Color ThunderColor; // 雷色
        public Color EarthColor; // 土色

        /// <summary>
        /// StartRolling creates this once; later rounds resume it with Play instead of building a
        /// second looping tween.
        /// </summary>
        private Tween RollerStartTween; // 開始時旋轉的動畫
        
        void OnDestroy()
        {
            RollerStartTween = null;
        }

        public override void ClosePanel()
        {
            gameObject.SetActive(false);
        }

        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);
            PlayChainPosition();
            PlayChainRotation();
            PlayRollderPotition();
            ShowRoller(true, 0.2f);
            RootPanel.SetTapImageActive(false);
            PlayDiamondParticle(false);
            // With bInit set, the result argument is ignored and the diamond is simply set to
            // white.
            SetDiamondColor(eLittleGameResult.Good, true);// 鑽石初始顏色

            // The random start angle means the stop angle differs between rounds even when the
            // click timing is the same.
            SetRollerAngle(Random.Range(0f, 360f));// 輪盤隨機角度
            StartRolling();

            RootPanel.ShowTimeBar(true, eLittleHintType.SimpleClick);
        }

        public override void GameStart()
        {
            SetClickButtonInteractive(true);
            RootPanel.PlayTimeBar(Duration, OnClick);
        }

        public override int GetValue()
        {
            // The wheel result only drives visuals here; the value is always 0.
            return 0;
        }

        public void OnClick()
        {
            // Disabling the button first stops it from starting a second ProcessOnClick while this
            // one runs.
            SetClickButtonInteractive(false);
            RootPanel.PlayClickVfx();
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false, eLittleHintType.None);
            // Pausing the idle tween keeps it from writing the rotation while the slowdown tween
            // below drives it.
            StopRolling();

            StartCoroutine(ProcessOnClick());
        }

        private IEnumerator ProcessOnClick()
        {
            bool bEndRolling = false;
            bool bRollback = false;

            // The target is computed once from the angle at click time. For example, at z = 100
            // with the default 1000, the tween goes to -900 over 2.5 s with OutQuad.
            DOTween.To(() => RollerTran.eulerAngles, x => RollerTran.eulerAngles = x, new Vector3(0, 0, RollerTran.eulerAngles.z - FinalRollingAngle), FinalRollingTime)
                .SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    bRollback = true;
                });

            // Each flag is set only in its tween's OnComplete, so these frame-by-frame waits make
            // the slowdown, rollback and result steps run strictly in order.
            while (!bRollback)
            {
                yield return new WaitForEndOfFrame();
            }

            // z is read after the slowdown has finished, so the rollback target is the settled
            // angle plus RollBackAngle.
            DOTween.To(() => RollerTran.eulerAngles, x => RollerTran.eulerAngles = x, new Vector3(0, 0, RollerTran.eulerAngles.z + RollBackAngle), RollBackTime)
                .SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    bEndRolling = true;
                });

            while (!bEndRolling)
            {
                yield return new WaitForEndOfFrame();
            }

            PlayDiamondParticle(true);
            PlayDiamondScale();
            // DOScale with a two-loop yoyo lasts 2 × DiamondScaleTime, so the colour changes at
            // the peak of the 1.25 scale and the second wait covers the shrink back.
            yield return new WaitForSeconds(DiamondScaleTime);
            // localEulerAngles.z comes back in the 0–360 range, which GetResult's quarter ranges
            // rely on.
            MyResult = GetResult(RollerTran.localEulerAngles.z);
            SetDiamondColor(MyResult);
            yield return new WaitForSeconds(DiamondScaleTime);

            PlayVfx(MyResult);
            ShowRoller(false, DisappearDuration);
            yield return new WaitForSeconds(DisappearDuration);
            GameEnd();
        }

        private void SetClickButtonInteractive(bool bActive)
        {
            ClickButton.interactable = bActive;
        }

        /// <summary>
        /// All four images fade to the same alpha at once; init uses 0.2 s and the ending uses
        /// DisappearDuration.
        /// </summary>
        private void ShowRoller(bool bShow, float duration)
        {
            float alpha = bShow ? 1f : 0;

            ChainImage.DOFade(alpha, duration).SetEase(Ease.OutSine).SetAutoKill(true);
            RollerImage.DOFade(alpha, duration).SetEase(Ease.OutSine).SetAutoKill(true);
            ClassImage.DOFade(alpha, duration).SetEase(Ease.OutSine).SetAutoKill(true);
            DiamondImage.DOFade(alpha, duration).SetEase(Ease.OutSine).SetAutoKill(true);
        }

        private void PlayDiamondScale()
        {
            DiamondTran.DOScale(1.25f, DiamondScaleTime).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCirc);
        }

        private void SetDiamondColor(eLittleGameResult inType, bool bInit = false)
        {
            if (bInit) // 初始化給予顏色
            {
                DiamondImage.color = Color.white;
                return;
            }

            // BattleHelper maps the game result to an element property, and the overload below
            // turns that property into a colour.
            SetDiamondColor(BattleHelper.TransferProperty(inType));
        }

        /// <summary>
        /// Any property other than these four leaves the current colour in place.
        /// </summary>
        private void SetDiamondColor(E_Property inType)
        {
            switch (inType)
            {
                case E_Property.Thunder:
                    DiamondImage.color = ThunderColor;
                    break;
                case E_Property.Ice:
                    DiamondImage.color = IceColor;
                    break;
                case E_Property.Fire:
                    DiamondImage.color = FireColor;
                    break;
                case E_Property.Earth:
                    DiamondImage.color = EarthColor;
                    break;
            }
        }

        private void PlayDiamondParticle(bool bPlay)
        {
            if (bPlay)
            {
                DiamondParticle.Play();
            }
            else
            {
                DiamondParticle.Stop();
            }
        }

        private void PlayChainPosition()
        {
            ChainPosTween.ResetToBeginning();
            ChainPosTween.PlayForward();
        }

        private void PlayChainRotation()
        {
            ChainRotTween.ResetToBeginning();
            ChainRotTween.PlayForward();
        }

        private void PlayRollderPotition()
        {
            RollerPosTween.ResetToBeginning();
            RollerPosTween.PlayForward();
        }

        private void SetRollerAngle(float inAngle)
        {
            RollerTran.localRotation = Quaternion.Euler(0, 0, inAngle);
        }

        private void StartRolling()
        {
            if (RollerStartTween != null)
            {
                RollerStartTween.Play();
                return;
            }

            // A relative -360 with FastBeyond360 makes each loop a full turn, not a zero-length
            // rotation, and the endless Restart loops with Linear easing give a constant spin.
            RollerStartTween = RollerTran.DOLocalRotate(new Vector3(0, 0, -360), StartRollingPerCycleSpeed, RotateMode.FastBeyond360);
            RollerStartTween.SetRelative();
            RollerStartTween.SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
        }

        private void StopRolling()
        {
            if (RollerStartTween != null)
            {
                RollerStartTween.Pause();
            }
        }

        private void PlayVfx(eLittleGameResult inType)
        {
            E_Property type = BattleHelper.TransferProperty(inType);
            // Screen.width and Screen.height are ints, so the centre uses integer division; for
            // example, 1080×1920 gives (540, 960, 0).
            Vector3 pos = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            GameObject vfx = null;

            switch (type)
            {
                case E_Property.Thunder:
                    vfx = ThunderVfx;
                    break;
                case E_Property.Ice:
                    vfx = IceVfx;
                    break;
                case E_Property.Earth:
                    vfx = EarthVfx;
                    break;
                // Any property besides Thunder, Ice and Earth falls back to the fire effect.
                default:
                    vfx = FireVfx;
                    break;
            }

            RootPanel.PlayVfx(vfx, pos);
        }

        /// <summary>
        /// Splits the circle into quarters: 45° gives Bad, 135° gives Good, 200° gives Great, and
        /// 300° gives Perfect. Any angle outside the first three ranges, including 359.9, gives
        /// Perfect.
        /// </summary>
        private static eLittleGameResult GetResult(float inAngle)
        {
            eLittleGameResult result = eLittleGameResult.Bad;

            if (inAngle >= 0 && inAngle < 90)
            {
                result = eLittleGameResult.Bad;
            }
            else if (inAngle >= 90 && inAngle < 180)
            {
                result = eLittleGameResult.Good;
            }
            else if (inAngle >= 180 && inAngle < 270)
            {
                result = eLittleGameResult.Great;
            }
            else
            {
                result = eLittleGameResult.Perfect;
            }

            return result;
        }
    }
}
