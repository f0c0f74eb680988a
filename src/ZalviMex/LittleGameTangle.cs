/*
 * Runs a rapid-tap mini game that counts clicks while the time bar runs. GameInit starts the
 * remote image's movement tween, shows the tap prompt, loads the remote sprite if it is missing
 * and plays its sound. GameStart sets IsPlaying, resets ClickCount, spawns smoke and starts the
 * time bar with GameEnd as its callback. Each OnClick during play counts a click, shakes the
 * camera and remote image, shows PlusOneString, and updates the tap image when the count reaches a
 * Values threshold exactly. GameEnd turns the count into MyResult, stops the motion, and shrinks
 * and then removes the smoke; GetValue maps MyResult to a damage field.
 */
using UnityEngine;
using DG.Tweening;
using UGui;
using UnityEngine.UI;
using Obrivel;

namespace ZalviMex
{
    public class LittleGameTangle : LittleGameBase
    {
        public static string Name = "UGuiPrefabs/LittleGameUI/LittleGameTangle";

        public int DamageBad = 10; // 輸時的傷害
        public int DamageGood = 20; // 普通時的傷害
        public int DamageGreat = 30; // 太好時的傷害
        public int DamagePerfect = 40; // 完美時的傷害
        public string RemoteAssetName = "32999";// 遠端圖片貼圖
        public float SmokeSizeMax = 1f; // 煙霧初始大小
        public float SmokeSizeMin = 0.5f; // 煙霧消失時大小
        public Transform RemoteTran;// 遠端圖片
        public Image RemoteImage;// 遠端圖片
        public Image TapImage; // 文字
        public Image TapGhostImage; // 分數提示用文字，算完數後會出現並往上淡出消失
        public UITweener RemoteTween; // 遠端圖片移動
        public float RemoteShakeStrength; // 遠端圖片晃動強度
        public float RemoteShakeTime; // 遠端圖片晃動時間
        public float DelayDestroySmokeTime = 1f; // 煙霧延長消失時間

        public GameObject SmokeEffect;// 煙霧
        public GameObject RemoteAudio;// 遠端音效
        public GameObject StartAudio;// 遊戲開始的音效

        public GameObject[] CatsDogsAudio;// 貓狗音效

        public GameObject ExtraClickEffect;
        public string PlusOneString = "+1";
        public float PlusOneDuration = 1.5f;

        /// <summary>
        /// GameStart resets this; OnClick and ProcessResult read it.
        /// </summary>
        private int ClickCount; // 玩家點擊次數

        private Tweener RemoteTweener; // 遠端的圖片晃動
        /// <summary>
        /// GameStart sets this, and DestroySmoke returns it to the pool.
        /// </summary>
        private GameObject mSmokeObj; // 煙霧的物件

        private void OnDestroy()
        {
            RemoteTweener = null;
            mSmokeObj = null;
        }

        /// <summary>
        /// 遊戲初始化
        /// </summary>
        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);
            RootPanel.BlackBGActive(false);
            RemoteTweenPlay(true);
            RootPanel.TapScalePlay(true, Vector3.one, 1f);
            RootPanel.TapFadePlay(true);
            RootPanel.SetTapImage(eLittleGameResult.Good, true);

            LoadRemoteImage();

            Singleton<AudioSingleton>.Instance.PlayPool(RemoteAudio);

            RootPanel.ShowTimeBar(true, eLittleHintType.FastClick);
        }

        /// <summary>
        /// 遊戲開始
        /// </summary>
        public override void GameStart()
        {
            // OnClick ignores clicks before this is set and after GameEnd clears it, so only
            // clicks inside the timed window count.
            IsPlaying = true;
            ClickCount = 0;

            RootPanel.TapScalePlay(false, Vector3.one, 0f);
            RootPanel.TapTweenPlay(true);
            
            // 產生煙霧
            Vector3 vfxPosition = Camera.main.ScreenToWorldPoint(new Vector3(0.5f, 0.5f));
            vfxPosition.z = 0f;

            mSmokeObj = Singleton<VisualEffectSingleton>.Instance.Play(SmokeEffect, vfxPosition, Vector3.zero);

            if (mSmokeObj != null)
            {
                mSmokeObj.transform.localScale = (Vector3.one )* (SmokeSizeMax);
            }

            if(StartAudio != null)
            {
                Singleton<AudioSingleton>.Instance.PlayPool(StartAudio);
            }

            // When the time bar calls GameEnd, the round ends without a final click.
            RootPanel.PlayTimeBar(Duration, GameEnd);
        }

        /// <summary>
        /// 遊戲結束
        /// </summary>
        protected override void GameEnd()
        {
            IsPlaying = false;
            // MyResult is set before base.GameEnd is called at the end of this method.
            ProcessResult();
            StopRemoteShake();
            RemoteTweenPlay(false);
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false, eLittleHintType.None);

            // The method is invoked by its name string, so renaming DestroySmoke stops this call
            // silently. The shrink below lasts 0.1 s less than this delay, so with the default of
            // 1 the smoke shrinks for 0.9 s and is pooled at 1 s.
            Invoke("DestroySmoke", DelayDestroySmokeTime);

            if (mSmokeObj != null)
            {
                mSmokeObj.transform.DOScale(SmokeSizeMin, DelayDestroySmokeTime - 0.1f).
                    SetAutoKill(true).SetEase(Ease.OutSine);
            }

            base.GameEnd();
        }

        private void DestroySmoke()
        {
            ObjectPoolManager.DestroyPooled(mSmokeObj);
        }

        /// <summary>
        /// 關閉Panel
        /// </summary>
        public override void ClosePanel()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The damage fields decide the value, not Values.
        /// </summary>
        public override int GetValue()
        {
            if (MyResult == eLittleGameResult.Perfect)
            {
                return DamagePerfect;
            }
            else if (MyResult == eLittleGameResult.Great)
            {
                return DamageGreat;
            }
            else if (MyResult == eLittleGameResult.Good)
            {
                return DamageGood;
            }
            else
            {
                return DamageBad;
            }
        }

        /// <summary>
        /// 遠端圖片播放與暫停移動
        /// </summary>
        private void RemoteTweenPlay(bool bPlay)
        {
            if (RemoteTween != null)
            {
                RemoteTween.Play(bPlay);
            }
        }

        /// <summary>
        /// 玩家點擊
        /// </summary>
        public void OnClick()
        {
            if (!IsPlaying)
            {
                return;
            }

            ClickCount++;

            BattleCameraHelper.ShakeCamera(new Vector2(0.3f, 0.1f), 0.2f, 10);
            ShakeRemoteImage();
            RootPanel.PlayClickVfx();

            GameObject vfx = RootPanel.PlayVfx(ExtraClickEffect);

            if(vfx != null)
            {
                VFXTextHUD hud = vfx.GetComponent<VFXTextHUD>();
                if(hud != null)
                {
                    hud.PlayText(PlusOneString, PlusOneDuration, vfx.transform.position);
                }
            }

            // Equality checks make each message fire once, on the click that reaches its
            // threshold. With Values {10, 20, 30}, click 10 shows Good, click 20 shows Great,
            // click 30 shows Perfect, and click 31 shows nothing new. Only the Good branch stops
            // the tap tween and rescales it.
            if(ClickCount == Values[2])
            {
                RootPanel.SetTapImage(eLittleGameResult.Perfect);
                RootPanel.ScoreImageFade();
                RootPanel.SetGameHintMessage(eLittleHintType.PerfectClick);
            }
            else if(ClickCount == Values[1])
            {
                RootPanel.SetTapImage(eLittleGameResult.Great);
                RootPanel.ScoreImageFade();
                RootPanel.SetGameHintMessage(eLittleHintType.GreatClick);
            }
            else if(ClickCount == Values[0])
            {
                RootPanel.SetTapImage(eLittleGameResult.Good);
                RootPanel.SetGameHintMessage(eLittleHintType.GoodClick);
                RootPanel.ScoreImageFade();
                RootPanel.TapTweenPlay(false);
                RootPanel.TapScalePlay(true, Vector3.one, 0.3f);
                RootPanel.TapRecoverRotation();
            }
        }

        private void ShakeRemoteImage()
        {
            // Finishing and killing the previous shake first means rapid clicks restart the shake
            // instead of stacking offsets.
            StopRemoteShake();

            if (RemoteTran == null)
            {
                return;
            }
            RemoteTweener = RemoteTran.DOShakePosition(RemoteShakeTime, RemoteShakeStrength).SetAutoKill(true);
        }

        private void StopRemoteShake()
        {
            if (RemoteTweener != null && RemoteTweener.IsPlaying())
            {
                RemoteTweener.Complete();
                DOTween.Kill(RemoteTweener);
            }
        }
        
        /// <summary>
        /// Thresholds are checked from Values[2] down with &gt;=. With {10, 20, 30}, 25 clicks give
        /// Great and 9 give Bad.
        /// </summary>
        private void ProcessResult()
        {
            if (ClickCount >= Values[2])
            {
                MyResult = eLittleGameResult.Perfect;
            }
            else if (ClickCount >= Values[1])
            {
                MyResult = eLittleGameResult.Great;
            }
            else if(ClickCount >= Values[0])
            {
                MyResult = eLittleGameResult.Good;
            }
            else
            {
                MyResult = eLittleGameResult.Bad;
            }
        }

        private void LoadRemoteImage()
        {
            if(RemoteImage != null && RemoteImage.sprite != null)
            {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(RemoteAssetName, E_BundleKind.Items, RemoteImage);
        }
    }
}
