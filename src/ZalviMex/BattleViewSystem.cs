/*
 * Turns battle events into everything the player sees: HP and anger bars, floating damage numbers,
 * buff hints, skill-name banners, the skill close-up, item flights and the speed, auto and pause
 * controls. Each fighter gets a FighterHUD stored in HudMap by AddFighterInfoHUD, and the private
 * handlers hooked on through the Register methods look that HUD up with the dictionary indexer. So
 * a fighter whose HUD was never added makes those handlers throw KeyNotFoundException. An item
 * click goes through ReceiveUseItemClick to either the mini-game path or a target check, then to a
 * coroutine that flies a trail particle, checks the targets again and applies the item or refunds
 * it. Awake caches sibling components and the leader-buff icons before Start hides the UI and
 * restores the saved speed-up and auto choices.
 */
namespace ZalviMex
{
    using DG.Tweening;
    using DG.Tweening.Core;
    using DG.Tweening.Plugins.Core.PathCore;
    using DG.Tweening.Plugins.Options;
    using Obrivel;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UGui;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 戰鬥視覺任務系統，監聽 CTB 的運作，並依照戰鬥狀態更新視覺表現
    /// </summary>
    public class BattleViewSystem : MonoBehaviour
    {
        /// <summary>
        /// ShowAlertHud toggles this object and plays or pauses every DOTweenAnimation under it;
        /// when it is null, the boss alert is skipped without error.
        /// </summary>
        public GameObject AlertHUD;                                                     // Boss 警示 UI

        /// <summary>
        /// Switched on by SkillBackground(true) during a player skill close-up and off again by
        /// SkillBackground(false) in OnSkillEnd.
        /// </summary>
        public GameObject NewSkillSpeedLine;

        /// <summary>
        /// Enabled in OnSkillLaunch and disabled in OnSkillEnd, so it stays on only for the span of
        /// a player skill close-up.
        /// </summary>
        public GameObject UIBlocker;
        /// <summary>
        /// Every fighter HUD cloned by AddFighterInfoHUD is parented here, so ShowBattleUI hides or
        /// shows all of them at once.
        /// </summary>
        public GameObject BattleUIObj;

        #region ItemUI Members
        public GameObject ItemObject;                                                   // 道具實體
        /// <summary>
        /// Flash does nothing while this is null, so screen flashes are optional.
        /// </summary>
        public UGui.FlashUI FlashUIObj;                                                 // 全螢幕閃光 UI 物件
        /// <summary>
        /// ShowItem passes its show flag straight to Play, so the same tween both brings the item
        /// bar in and sends it out.
        /// </summary>
        public UITweener ItemTween;                                                     // 角色說明 UI 物件 中的幾個 UI 的過場
        #endregion

        #region Attribute Members
        /// <summary>
        /// Toggled through UIHelper.SetEnable in ShowAttributeImage, which changes the component's
        /// enabled state rather than the GameObject's.
        /// </summary>
        public Image AttributeImage;
        #endregion

        #region Fighter Info Members
        /// <summary>
        /// Also the template that AddFighterInfoHUD clones. Start deactivates the template through
        /// ShowCharacterInfo(false), and each clone is activated on its own, so the template itself
        /// never shows.
        /// </summary>
        public GameObject CharacterInfoObj;                                             // 角色說明 UI 物件
        public float HpHeightOffset = 0.1f;                                             // 角色 Hp 與 Angry bar 在 UI 中的高度
        #endregion

        #region Setting Members
        /// <summary>
        /// SortFighterHUD moves this to the last sibling, keeping the settings panel drawn above
        /// all fighter HUDs.
        /// </summary>
        public GameObject SettingObject;
        public GameObject SettingBg;                                                    // 右上方設定 UI 物件
        /// <summary>
        /// ShowSettingUI passes its flag straight to Play, as ShowItem does with ItemTween.
        /// </summary>
        public UITweener SettingTween;                                                  // 角色說明 UI 物件 中的幾個 UI 的過場
        /// <summary>
        /// Only used outside PVP; in PVP, SetRoundText writes to PvpRound instead.
        /// </summary>
        public Text RoundText;
        /// <summary>
        /// The pause, speed and auto buttons get their listeners in Start only when assigned. In
        /// non-standalone battles the pause button stays hidden until the MainPart2 tutorial is
        /// finished.
        /// </summary>
        public Button PauseButton;
        public Button SpeedButton;
        public Button AutoButton;
        public Text SettingWaveText;
        /// <summary>
        /// Each PlaySettingButton call turns this a further -90 degrees around Z, relative to its
        /// current angle, over 0.4 seconds.
        /// </summary>
        public RectTransform GearTran;
        /// <summary>
        /// All three icons use image index 0 for the off state and 1 for the on state.
        /// </summary>
        public EnumIcon SpeedIcon;
        public EnumIcon PauseIcon;
        public EnumIcon AutoIcon;
        #endregion

        #region Drop Gift
        public GameObject DropItemObject;
        public Text DropGiftText;
        /// <summary>
        /// Restarted on every SetDripGiftCount call, including the zero count set in Start, when it
        /// is assigned.
        /// </summary>
        public DOTweenAnimation TextTween;
        #endregion

        #region Message
        /// <summary>
        /// Banner that shows a talent skill name. PlayMessageText places it at a side offset and
        /// slides it to local x 0.
        /// </summary>
        public GameObject MessageUIObj;
        public Image MessageBaseImage;
        public Text MessageText;
        public EnumIcon MessageIcon;
        public EnumOutlineColor MessageOutline;
        /// <summary>
        /// The banner's starting local x: player-side fighters start at -MessageOffset and everyone
        /// else at +MessageOffset, so with 700 the banner comes in from x -700 or x 700.
        /// </summary>
        public float MessageOffset = 700f;
        /// <summary>
        /// Cached in Start. PlayMessageText dereferences it, so banners can only play after Start
        /// has run.
        /// </summary>
        private Transform MessageUITrans;
        /// <summary>
        /// The three banner tweens are kept so the next banner can Complete them before building
        /// new ones.
        /// </summary>
        private Tweener MsgImageTween;
        private Tweener MsgTextTween;
        private Tweener MsgMoveTween;
        /// <summary>
        /// Taken from the same GameObject in Awake; most battle-state checks here (type, pause,
        /// fighters, time scale) go through it.
        /// </summary>
        private GameBattleMode MyBattleMode;
        #endregion

        /// <summary>
        /// The player's speed-up choice. RewindSkillHUD clears the global BattleHelper.IsSpeedUp,
        /// and OnSkillEnd copies this value back into it.
        /// </summary>
        private bool bSpeedUp;
        private bool bAuto;
        /// <summary>
        /// Found anywhere in the scene with FindObjectOfType in Awake, unlike the other cached
        /// components, which come from this GameObject.
        /// </summary>
        private BattleCamera MyBattleCam;
        private CTBSystem MyCTBSystem;
        /// <summary>
        /// One FighterHUD per fighter. AddFighterInfoHUD fills it with Dictionary.Add, so adding
        /// the same fighter twice throws ArgumentException.
        /// </summary>
        private Dictionary<FighterCommander, FighterHUD> HudMap = new Dictionary<FighterCommander, FighterHUD>();
        /// <summary>
        /// Used without a null check almost everywhere; only SortFighterHUD tests it first.
        /// </summary>
        public UIItemController MyItemController;
        public float ItemHintDuration = 1.5f;
        /// <summary>
        /// Set through the out parameter of GetNowSupportItem in ShowSupportUI. RemoveSupportItem
        /// passes it back to mark that support item as used, and PVP shows it one-based.
        /// </summary>
        private int NowSupportIdx;
        /// <summary>
        /// False while a support prompt is pending, which makes TrySupportItem return at once.
        /// RemoveSupportItem sets it back to true once support slot 5 is empty.
        /// </summary>
        private bool EnableSupportItem = true;
        /// <summary>
        /// Counts first-wave attempts in TrySupportItem before a prompt is forced. ShowSupportUI
        /// and RemoveSupportItem reset it.
        /// </summary>
        private int TrySupportCount;

        #region New HUD members
        /// <summary>
        /// The only trail prefab SpawnTrailParticle spawns. When it is null no trail appears, but
        /// the item coroutine still waits and applies the item.
        /// </summary>
        public GameObject TrailParticleNormal;
        public GameObject TrailParticleFire;
        public GameObject TrailParticleIce;
        public GameObject TrailParticleThunder;
        public GameObject TrailParticleEarch;
        /// <summary>
        /// Parent for pooled pop-ups, hit numbers and trails. Its z is also the depth
        /// WorldToNewUIPoint returns.
        /// </summary>
        public Canvas NewUICanvas;
        /// <summary>
        /// Used with Camera.main in WorldToNewUIPoint to turn world points into points on this UI
        /// canvas.
        /// </summary>
        public Camera NewUICamera;
        public GameObject TextHUDObject;
        /// <summary>
        /// Pooled prefab for damage numbers; Start spawns twelve of them up front.
        /// </summary>
        public GameObject HitHUDObject;
        /// <summary>
        /// Pooled prefab for buff text spawned by ShowFighterHint, which plays for BuffHintDuration
        /// seconds.
        /// </summary>
        public GameObject BuffHintHUD;
        /// <summary>
        /// Round display used instead of RoundText in PVP battles.
        /// </summary>
        public RoundHUD PvpRound;
        public float BuffHintDuration = 2f;
        #endregion

        #region 隊長技能
        /// <summary>
        /// Awake reads the leader-buff icons from its children, and SetSystemBuffsPositionToLeft
        /// shifts it 200 units left in PVP.
        /// </summary>
        public GameObject BuffContainer;
        public LeaderBuffIcon LeaderView;
        /// <summary>
        /// Built in Awake from BuffContainer's children. AddViewData can replace the whole list
        /// when it needs one more icon.
        /// </summary>
        private List<LeaderBuffIcon> Iconlist;
        #endregion

        /// <summary>
        /// 速度狀態
        /// </summary>
        public bool IsSpeedUp
        {
            // Reports the player's saved choice, not BattleHelper.IsSpeedUp, which is cleared
            // while a skill close-up rewinds.
            get { return bSpeedUp; }
        }

        #region 可用道具 Members
        public float UseItemDuration = 0.3f;                                                            // 道具飛往目標點的時間
        public DG.Tweening.Ease RotEase = DG.Tweening.Ease.InBack;                                      // 道具旋轉的 Ease
        public DG.Tweening.Ease MoveEase = DG.Tweening.Ease.InCubic;                                    // 道具移動的 Ease
        /// <summary>
        /// Each entry scales the vertical start-to-target distance for the path points at 25%, 50%
        /// and 75% of the horizontal way. With start y 0, target y 100 and the defaults, those
        /// points sit at y 90, 200 and 150, so the trail arcs above the target before it lands.
        /// </summary>
        public float[] UseItemYOffset = new float[] { 0.9f, 2f, 1.5f };                                 // 道具移動的中間之偏移值(x)
        #endregion

        /// <summary>
        /// Invoked after any successful item use, whether from the mini-game path or the coroutine
        /// path.
        /// </summary>
        public System.Action UseItemEvent;

        /// <summary>
        /// 隊長技能 UI 顯示列表
        /// </summary>
        public List<LeaderBuffIcon> BuffIconList
        {
            get { return Iconlist; }
        }

        /// <summary>
        /// Destroy process.
        /// </summary>
        private void OnDestroy()
        {
            // Releases cached references and all UseItemEvent subscribers when the component is
            // destroyed.
            MyBattleMode = null;
            MyBattleCam = null;
            MyCTBSystem = null;

            MessageUITrans = null;
            MsgImageTween = null;
            MsgTextTween = null;
            MsgMoveTween = null;

            Iconlist = null;
            UseItemEvent = null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Awake()
        {
            // GameBattleMode and CTBSystem must sit on this same GameObject, and BuffContainer
            // must be assigned. Start's call to ShowBattleUITween relies on Iconlist and both
            // components being ready.
            MyBattleMode = GetComponent<GameBattleMode>();
            MyBattleCam = FindObjectOfType<BattleCamera>();
            MyCTBSystem = GetComponent<CTBSystem>();

            Iconlist = BuffContainer.GetComponentsInChildren<LeaderBuffIcon>().ToList();
        }

        /// <summary>
        /// 執行初始化
        /// </summary>
        private void Start()
        {
            // 預先生成 Hp Hud 物件
            Vector3 hideCoord = Vector3.up * -777f;

            for (int i = 0; i < 12; i++)
            {
                // The Vector3 overload needs no HudMap entry, so the numbers can be spawned before
                // any fighter exists. The value 777 at y -777 puts them far off screen.
                PlayNewHitHud(hideCoord, 777);
            }

            // 隱藏 UI
            ShowBattleUITween(false);

            // 設置免費 UI
            PlaySettingButton(false);

            // SetSpeedUp and SetAutoSkill also write the preference back and set the BattleHelper
            // global. The icon calls after them cover the case where the saved value is false and
            // neither setter ran.
            if (BattleHelper.IsPlayerPrefSpeedUp())
            {
                SetSpeedUp(true);
            }

            if (BattleHelper.IsPlayerPrefAuto())
            {
                SetAutoSkill(true);
            }

            SetSpeedUpIcon(bSpeedUp);
            SetAutoIcon(bAuto);
            SetPauseIcon(false);

            // Shows a count of 0 and restarts the count tween.
            SetDripGiftCount(0);

            // 角色資訊 隱藏
            ShowCharacterInfo(false);

            // 訊息 隱藏
            MessageText.DOFade(0, 0);
            // Fading with a duration of 0 makes the banner text and image transparent at once.
            // PlayMessageText's yoyo fades then start from alpha 0.
            MessageBaseImage.DOFade(0, 0);
            MessageUITrans = MessageUIObj.transform;

            // 設置事件
            if (SpeedButton != null)
            {
                SpeedButton.onClick.AddListener(OnSettingSpeedClick);
            }

            if (PauseButton != null)
            {
                PauseButton.onClick.AddListener(OnSettingPauseClick);
            }

            if (AutoButton != null)
            {
                AutoButton.onClick.AddListener(OnSettingAutoClick);
            }

            // Only in battles that are not standalone, and only while the MainPart2 tutorial flag
            // is unfinished, does the pause button get hidden.
            if (MyBattleMode != null && MyBattleMode.IsStandaloneMode() == false && Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2) == false)
            {
                UIHelper.SetActive(PauseButton, false);
            }
        }

        public void AddUseItemEvent(System.Action inCallback)
        {
            // Subscribers run after every successful item use; remove them with
            // RemoveUseItemEvent.
            UseItemEvent += inCallback;
        }

        public void RemoveUseItemEvent(System.Action inCallback)
        {
            UseItemEvent -= inCallback;
        }

        public void PlayTransition(bool inLeave)
        {
            // Enter and leave share one loading panel and differ only in the parameter set passed
            // to Refresh.
            LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
            panel.Refresh(inLeave ? LoadingParam.WaveLeaveParam : LoadingParam.WaveEnterParam);
        }

        public void ShowLoseHUD(bool bShow)
        {
            if (bShow)
            {
                // ShowPanel and HidePanel are keyed by panel type, so showing and hiding need no
                // stored reference.
                CanvasControl.Instance.ShowPanel<BattleLosePanel>("UGuiPrefabs/BattleLosePanel");
            }
            else
            {
                CanvasControl.Instance.HidePanel<BattleLosePanel>();
            }
        }

        /// <summary>
        /// 顯示波次資訊
        /// </summary>
        /// <param name="isBoss">是否為 Boss 波</param>
        /// <param name="wave">當前波次</param>
        /// <param name="total">總共波次</param>
        public void ShowWave(bool isBoss, int wave, int total)
        {
            // The wave index is zero-based. Wave 0 of 3 shows "1/3" in the settings bar, and the
            // wave panel also receives wave + 1.
            SetSettingWave(wave, total);

            // 若為 Boss 波
            if (isBoss)
            {
                // Boss waves show the alert and play the warning sound instead of the wave panel.
                ShowAlertHud(true);
                Singleton<AudioSingleton>.Instance.PlayPool("SFX_UI_Bosswarning");
            }
            else
            {
                BattleWavePanel panel = CanvasControl.Instance.ShowPanel<BattleWavePanel>("UGuiPrefabs/BattleWavePanel");
                if (panel != null)
                {
                    panel.Refresh(wave + 1, total);
                }
            }
        }

        public void ShowVsUI(System.Action inCallback)
        {
            // The list named opponentSetting is filled from MyBattleMode.PlayerFighters, skipping
            // empty slots. The name, leader index and rank come from the saved local player, while
            // the PVP data comes from the battle cache.
            VsFightingPanel panel = CanvasControl.Instance.ShowPanel<VsFightingPanel>("UGuiPrefabs/VsFightingPanel");
            if (panel != null)
            {
                List<AvatarSetting> opponentSetting = new List<AvatarSetting>();
                List<FighterCommander> inFighters = MyBattleMode.PlayerFighters;
                for (int i = 0, max = inFighters.Count; i < max; i++)
                {
                    if (inFighters[i].IsEmpty) continue;

                    AvatarSetting tmpSetting = new AvatarSetting()
                    {
                        ID = inFighters[i].BaseInfo.DataID
                    };

                    opponentSetting.Add(tmpSetting);
                }

                panel.Refresh(new PvpOpponent()
                {
                    EnemyName = ManagerSave.Player.PlayerName,
                    AvatarSetting = opponentSetting,
                    EnemyLeaderIdx = ManagerSave.Player.PvpTeams.CurrentTeam.Leader,
                    Rank = ManagerSave.Player.PvpInfo.Score.score
                }, ManagerTempInfo.Temp.NewBattleCache.PvpData, inCallback);
            }
        }

        /// <summary>
        /// 顯示 boss 警示資訊
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowAlertHud(bool bShow)
        {
            if (AlertHUD == null) return;

            // Children are played when shown and paused when hidden, so the alert's animations
            // freeze rather than reset.
            AlertHUD.SetActive(bShow);

            DOTweenAnimation[] childTweens = AlertHUD.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < childTweens.Length; i++)
            {
                if (bShow)
                {
                    childTweens[i].DOPlay();
                }
                else
                {
                    childTweens[i].DOPause();
                }
            }
        }

        public void ShowBattleUI(bool bShow)
        {
            BattleUIObj.SetActive(bShow);
        }

        public void ShowBattleUITween(bool bShow)
        {
            // Hides or shows the attribute image, settings, item bar, item selection, CTB
            // highlight and leader-buff icons together. Hiding also calls OnExitIcon on every
            // leader icon.
            ShowAttributeImage(bShow);
            ShowSettingUI(bShow);
            ShowItem(bShow);
            MyItemController.DeselectItem(bShow);
            MyCTBSystem.ShowHighlight(bShow);
            ShowBuffIcon(bShow, 0.5f);

            if (!bShow && BuffIconList != null)
            {
                for (int i = 0; i < BuffIconList.Count; i++)
                {
                    BuffIconList[i].OnExitIcon();
                }
            }
        }

        /// <summary>
        /// 顯示(或是隱藏)道具
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowItem(bool bShow)
        {
            ItemTween.Play(bShow);
        }

        /// <summary>
        /// 顯示(或是隱藏)角色說明 UI 物件
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowCharacterInfo(bool bShow)
        {
            CharacterInfoObj.SetActive(bShow);
        }

        /// <summary>
        /// 顯示(或是隱藏)攻擊指令
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowAttributeImage(bool bShow)
        {
            UIHelper.SetEnable(AttributeImage, bShow);
        }

        /// <summary>
        /// 顯示(或是隱藏)右上方設定 UI 物件
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowSettingUI(bool bShow)
        {
            SettingTween.Play(bShow);
        }

        public void PlaySettingButton(bool bShow)
        {
            // The turn is relative, so calls add up: Start's call leaves the gear 90 degrees from
            // where it began.
            GearTran.DOLocalRotate(new Vector3(0, 0, -90), 0.4f, RotateMode.Fast).SetAutoKill(true).SetRelative(true);
        }

        /// <summary>
        /// 設定倍速按鈕的狀態
        /// </summary>
        /// <param name="bShow">倍速開啟/關閉</param>
        public void SetSpeedUpIcon(bool bShow)
        {
            // The speed, pause and auto icons all map true to image 1 and false to image 0.
            SpeedIcon.SetImage(bShow ? 1 : 0);
        }

        public void SetPauseIcon(bool bPause)
        {
            PauseIcon.SetImage(bPause ? 1 : 0);
        }

        public void SetAutoIcon(bool bAuto)
        {
            AutoIcon.SetImage(bAuto ? 1 : 0);
        }

        /// <summary>
        /// 更新 Round 數目
        /// </summary>
        /// <param name="inRound"></param>
        public void SetRoundText(int inRound)
        {
            // PVP rounds go to the dedicated round display. Other battle types write the clamped
            // number into RoundText.
            if (MyBattleMode.BattleType == eBattleType.PVP)
            {
                PvpRound.SetRound(inRound);
            }
            else
            {
                // The clamp keeps the text at two digits: round 120 shows "99" and round -1 shows
                // "0".
                UIHelper.SetText(RoundText, Mathf.Clamp(inRound, 0, 99).ToString());
            }
        }

        public void SettingRoundActive(bool bActive)
        {
            UIHelper.SetActive(SettingBg, bActive);
        }

        public void PvpRoundActive(bool bActive)
        {
            UIHelper.SetActive(PvpRound, bActive);
        }

        public void SetSettingWave(int inWave, int inTotal)
        {
            // Shows the zero-based wave as one-based, so inWave 2 with inTotal 5 reads "3/5".
            UIHelper.SetText(SettingWaveText, (inWave + 1).ToString() + "/" + inTotal.ToString());
        }

        public void SetDripGiftCount(int inCount)
        {
            // Restarts the count tween on every call, even when the count has not changed.
            UIHelper.SetText(DropGiftText, inCount.ToString());
            if (TextTween != null)
            {
                TextTween.DORestart();
            }
        }

        public void ShowDropGiftUI(bool bShow)
        {
            UIHelper.SetActive(DropItemObject, bShow);
        }

        /// <summary>
        /// Each Register/Unregister pair below adds or removes one private handler on a fighter.
        /// Unregister must receive the same fighter to detach it. Most handlers index HudMap, so
        /// AddFighterInfoHUD must have run for the fighter first.
        /// </summary>
        public void RegisterHitPointHudEvent(FighterCommander inFighter)
        {
            inFighter.AddHitPointEvent(OnHitPointChanged);
        }

        public void UnRegisterHitPointHudEvent(FighterCommander inFighter)
        {
            inFighter.RemoveHitPointEvent(OnHitPointChanged);
        }

        public void RegisterAngryPointEvent(FighterCommander inFighter)
        {
            inFighter.AddAngryEvent(OnAngryPointChanged);
        }

        public void UnRegisterAngryPointEvent(FighterCommander inFighter)
        {
            inFighter.RemoveAngryEvent(OnAngryPointChanged);
        }

        public void RegisterOnSkillEvent(FighterCommander inFighter)
        {
            inFighter.AddOnSkillEvent(OnSkillLaunch);
        }

        public void UnRegisterOnSkillEvent(FighterCommander inFighter)
        {
            inFighter.RemoveOnSkillEvent(OnSkillLaunch);
        }

        public void RegisterSkillEndEvent(FighterCommander inFighter)
        {
            inFighter.AddSkillEndEvent(OnSkillEnd);
        }

        public void UnRegisterSkillEndEvent(FighterCommander inFighter)
        {
            inFighter.RemoveSkillEndEvent(OnSkillEnd);
        }

        public void RegisterAddBuffEvent(FighterCommander inFighter)
        {
            inFighter.AddAddBuffEvent(OnAddBuffEvent);
        }

        public void UnRegisterAddBuffEvent(FighterCommander inFighter)
        {
            inFighter.RemoveAddBuffEvent(OnAddBuffEvent);
        }

        public void RegisterRemoveBuffEvent(FighterCommander inFighter)
        {
            inFighter.AddRemoveBuffEvent(OnRemoveBuffEvent);
        }

        public void UnRegisterRemoveBuffEvent(FighterCommander inFighter)
        {
            inFighter.RemoveRemoveBuffEvent(OnRemoveBuffEvent);
        }

        public void RegisterPropertyEvent(FighterCommander inFighter)
        {
            inFighter.AddPropertyEvent(OnPropertyEvent);
        }

        public void UnRegisterPropertyEvent(FighterCommander inFighter)
        {
            inFighter.RemovePropertyEvent(OnPropertyEvent);
        }

        public void RegisterTalentSkillEvent(FighterCommander inFighter)
        {
            inFighter.AddTalentSkillEvent(OnTalentSkill);
        }

        public void UnRegisterTalentSkillEvent(FighterCommander inFighter)
        {
            inFighter.RemoveTalentSkillEvent(OnTalentSkill);
        }

        public void RegisterBuffNotifyEvent(FighterCommander inFighter)
        {
            inFighter.AddSkillBuffEvent(OnBuffNotifyEvent);
        }

        public void UnRegisterBuffNotifyEvent(FighterCommander inFighter)
        {
            inFighter.RemoveSkillBuffEvent(OnBuffNotifyEvent);
        }

        /// <summary>
        /// 註冊進入魅惑狀態
        /// </summary>
        /// <param name="inFighter"></param>
        public void RegisterIdiotEvent(FighterCommander inFighter)
        {
            inFighter.AddIdiotEvent(OnIdiotNotify);
        }

        /// <summary>
        /// 解除魅惑狀態
        /// </summary>
        /// <param name="inFighter"></param>
        public void UnRegisterIdiotEvent(FighterCommander inFighter)
        {
            inFighter.RemoveIdiotEvent(OnIdiotNotify);
        }

        /// <summary>
        /// HitPoint Listener
        /// </summary>
        /// <param name="fighter"></param>
        /// <param name="value"></param>
        private void OnHitPointChanged(FighterCommander inFighter, int inValue, bool isCritical, bool bHeal)
        {
            // The damage share is an integer percent: 400 of 1000 max HP gives 40. A division by
            // zero happens if TempTotalHP is 0. The strong flash plays only for player fighters,
            // only for a positive inValue and only above 33 percent.
            int per = Mathf.Abs(inValue) * 100 / inFighter.TempTotalHP;
            PlayNewHitHud(inFighter, inValue, isCritical, bHeal);

            if (inValue > 0 && per > 33)
            {
                if (inFighter.IsPlayer)
                {
                    Flash(E_Flash.Strong);
                }
            }

            // Integer halving: with 1001 max HP the threshold is 500, so item hints refresh once
            // HP is 499 or less.
            if (inFighter.TempTotalHP / 2 > inFighter.Hp)
            {
                RefreshUsableItemHint();
            }

            UpdateFighterHpUI(inFighter);
        }

        public void UpdateFighterHpUI(FighterCommander inFighter)
        {
            // Throws KeyNotFoundException for a fighter that has no HUD.
            HudMap[inFighter].UpdateHP(inFighter.Hp, inFighter.TempTotalHP);
        }

        /// <summary>
        /// Can be use to spawn a NEW UI pop up number.
        /// </summary>
        /// <param name="inPos">A NEW UI pos</param>
        /// <param name="inValue">Value to be display</param>
        private void PlayNewHitHud(Vector3 inPos, int inValue)
        {
            // Positions the number directly through Play instead of anchoring it to a fighter HUD;
            // used for the pre-spawned numbers in Start.
            GameObject hitGO = ObjectPoolManager.CreatePooled(HitHUDObject, Vector3.zero, Quaternion.identity);

            if (hitGO == null) return;

            Transform instTran = hitGO.transform;
            // Reparented to the UI canvas so the pooled number renders in the new UI space.
            instTran.SetParent(NewUICanvas.transform);

            VFXHitHUD hit = hitGO.GetComponent<VFXHitHUD>();
            if (hit != null)
            {
                hit.Play(inPos, inValue); // PLay
            }
        }

        /// <summary>
        /// A method to spawn Hit Pop Up Number (ps: does not support offset now).
        /// </summary>
        /// <param name="inFighter"></param>
        /// <param name="inValue"></param>
        /// <param name="bCritical"></param>
        /// <param name="bHeal"></param>
        private void PlayNewHitHud(FighterCommander inFighter, int inValue, bool bCritical = false, bool bHeal = false)
        {
            // The HudMap lookup runs before the null checks, so a fighter with no HUD throws here
            // rather than returning.
            FighterHUD hud = HudMap[inFighter];
            GameObject hitGO = ObjectPoolManager.CreatePooled(HitHUDObject, Vector3.zero, Quaternion.identity);

            if (hitGO == null || hud == null)
            {
                return;
            }

            Transform instTran = hitGO.transform;
            instTran.SetParent(NewUICanvas.transform);

            VFXHitHUD hit = hitGO.GetComponent<VFXHitHUD>();

            if (hit != null)
            {
                hit.Play(hud.GetTransform().position, inValue, bCritical, bHeal); // PLay

                // Stacks the numbers: the offset is 30 plus 40 times the number of VFXHitHUD under
                // the fighter's HUD, modulo 4. Counts 0 to 3 give +30, +70, +110 and +150, and a
                // count of 4 wraps back to +30.
                VFXHitHUD[] parentHits = HudMap[inFighter].GetComponentsInChildren<VFXHitHUD>();

                int count = parentHits.Length;
                Vector3 pos = hit.transform.localPosition;
                pos.y = pos.y + (40 * (count % 4)) + 30;
                hit.transform.localPosition = pos;
            }
            // Runs even when the pooled object has no VFXHitHUD, so the fighter HUD always
            // receives the new object's transform.
            HudMap[inFighter].SetParent(instTran);
        }

        public void PlayHitHudOops(Vector3 inPosition, string inString)
        {
            // The text plays for 1 second at the given position. ProcessUseItem uses this to show
            // "Oops!" where a failed item would have landed.
            GameObject newHudObject = ObjectPoolManager.CreatePooled(TextHUDObject, inPosition, Quaternion.identity);

            if (newHudObject != null)
            {
                newHudObject.transform.SetParent(NewUICanvas.transform);

                VFXTextHUD hud = newHudObject.GetComponent<VFXTextHUD>();

                if (hud != null)
                {
                    hud.PlayText(inString, 1, inPosition);
                }
            }
        }

        public void PlayTexHud(GameObject inObject, Transform inTran, string inString)
        {
            // Returns silently when the prefab or anchor is missing.
            if (inObject == null || inTran == null) return;

            GameObject newHudObject = ObjectPoolManager.CreatePooled(inObject, inTran.position, Quaternion.identity);

            if (newHudObject != null)
            {
                newHudObject.transform.SetParent(NewUICanvas.transform);

                VFXTextHUD hud = newHudObject.GetComponent<VFXTextHUD>();

                if (hud != null)
                {
                    hud.PlayText(inString, 1, inTran.position);
                }
            }
        }

        public void PlayUiVfx(GameObject inObject, Transform inTran)
        {
            if (inObject == null || inTran == null) return;

            // Spawned at the anchor's position and local angles through the visual-effect
            // singleton.
            GameObject newHudObject = Singleton<VisualEffectSingleton>.Instance.Play(inObject, inTran.position, inTran.localEulerAngles, true);

            if (newHudObject != null)
            {
                newHudObject.transform.SetParent(NewUICanvas.transform);
                // SetParent with one argument keeps the world scale, so the local scale is reset
                // to one to undo any scaling from the canvas.
                newHudObject.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// 當 Angry 改變時
        /// </summary>
        /// <param name="fighter"></param>
        /// <param name="angry"></param>
        private void OnAngryPointChanged(FighterCommander inFighter, int inCurrent, int inTotal)
        {
            // Updates the anger bar first. Then, if the leader skill that attacks twice at full
            // anger is satisfied for this fighter, shows the leader talk and the skill's effect on
            // the fighter.
            HudMap[inFighter].UpdateAP(inCurrent, inTotal);

            if (Singleton<LeaderSkillSingleton>.Instance.IsConditionOK(eLeaderSkill.AtkTwiceByFullAngry, inFighter, inFighter.IsPlayer))
            {
                ShowLeaderSkillTalk(inFighter);
                BattleHelper.PlayEffectOnFighter(inFighter, eLeaderSkill.AtkTwiceByFullAngry);
            }
        }

        /// <summary>
        /// 增加實體角色說明 UI
        /// </summary>
        /// <param name="inFighter"></param>
        public void AddFighterInfoHUD(FighterCommander inFighter)
        {
            // The clone is placed under BattleUIObj and named after the fighter. A clone with no
            // FighterHUD is left unregistered, so later lookups for that fighter throw.
            GameObject hudObj = Instantiate(CharacterInfoObj, Vector3.zero, Quaternion.identity) as GameObject;
            if (hudObj == null) return;
            hudObj.transform.SetParent(BattleUIObj.transform);
            hudObj.name = inFighter.name + " HUD";

            // assign fighter info HUD to map, so it can modify later
            FighterHUD fHUD = hudObj.GetComponent<FighterHUD>();
            if (fHUD != null)
            {
                // Initialised with its UI hidden and then made visible, so the bars stay collapsed
                // until ShowFighterInfoUI opens them.
                fHUD.Init(inFighter);
                fHUD.ShowUI(false, 0, true);
                fHUD.SetVisable(true);
                HudMap.Add(inFighter, fHUD);
                fHUD.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 更新實體角色說明 UI
        /// </summary>
        /// <param name="inFighter"></param>
        public void UpdateFighterInfoHUD(FighterCommander inFighter)
        {
            // The null test catches a HUD whose object was destroyed, through Unity's overloaded
            // equality; a fighter with no entry still throws here.
            if (HudMap[inFighter] != null)
            {
                HudMap[inFighter].Init(inFighter);
                HudMap[inFighter].ShowUI(false, 0, true);
            }
        }

        public void UpdateFighterInfoHUDPosition()
        {
            // Refreshes each fighter's bounds before the HUD redraws its property image and
            // collider size, so the sizes follow the new bounds.
            foreach (var info in HudMap)
            {
                info.Key.RefreshBound();
                info.Value.SetPropertyImage(info.Key.Property);
                info.Value.UpdateColliderSize();
            }
        }

        public void SetHudInteractive(bool bActive)
        {
            foreach (var info in HudMap)
            {
                info.Value.SetInteractive(bActive);
            }
        }

        public void SetHudInteractive(FighterCommander inFighter, bool bActive)
        {
            if (HudMap[inFighter] != null)
            {
                HudMap[inFighter].SetInteractive(bActive);
            }
        }

        public void SetHudSignSymbol(bool bActive)
        {
            foreach (var info in HudMap)
            {
                info.Value.SetSignSymbolActive(bActive);
            }
        }

        /// <summary>
        /// 將Fighter HUD的層級[依照角色的Y座標開始排序・從遊戲上較高的角色開始到較低 
        /// 層級越高現示越上層
        /// ]
        /// </summary>
        public void SortFighterHUD()
        {
            // Sorted from the highest y to the lowest. Each SetAsLastSibling puts that HUD above
            // the ones before it, so with y values 3, 1 and -2 the fighter at -2 ends on top. The
            // item bar and settings are then moved above every HUD.
            IOrderedEnumerable<KeyValuePair<FighterCommander, FighterHUD>> mapOders =
            from info in HudMap
            orderby info.Key.GetTransform().position.y descending
            select info;

            foreach (var info in mapOders)
            {
                info.Value.GetTransform().SetAsLastSibling();
            }

            if (MyItemController != null)
            {
                MyItemController.transform.SetAsLastSibling();
            }

            if (SettingObject != null)
            {
                SettingObject.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// 顯示(隱藏)所有實體角色說明 UI
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowFighterInfoUI(bool bShow, float delay = 0)
        {
            foreach (var info in HudMap)
            {
                // Dead fighters are skipped, so their HUDs keep whatever state they had when they
                // died.
                if (info.Key.IsDead) continue;

                info.Value.ShowUI(bShow, delay);
            }
        }

        public void UpdateFighterUpUI()
        {
            foreach (var info in HudMap)
            {
                if (info.Key.IsDead) continue;

                // Refreshes HP only for living fighters, through the same per-fighter call the
                // hit-point handler uses.
                UpdateFighterHpUI(info.Key);
            }
        }

        /// <summary>
        /// 顯示(隱藏)實體角色說明 UI
        /// </summary>
        /// <param name="inFighter"></param>
        /// <param name="bShow"></param>
        public void ShowFighterInfoUI(FighterCommander inFighter, bool bShow, float delay = 0)
        {
            // Dead fighters are ignored before the lookup, so this does not throw for them even if
            // their HUD is missing.
            if (inFighter.IsDead) return;

            HudMap[inFighter].ShowUI(bShow, delay);
        }

        public void ShowFighterHudVisable(FighterCommander inFighter, bool bShow)
        {
            if (inFighter.IsDead) return;
            HudMap[inFighter].SetVisable(bShow);
        }

        public void SetFighterInfoVisable(bool bShow)
        {
            foreach (var info in HudMap)
            {
                if (info.Key.IsDead) continue;

                info.Value.SetVisable(bShow);
            }
        }

        /// <summary>
        /// 隱藏之後 於角色頭上顯示想秀的角色 ex.魅惑目標(攻擊指定目標) 自己放技能時
        /// </summary>
        /// <param name="bShow"></param>
        /// <param name="inList"></param>
        public void ShowFighterRenderer(bool bShow, FighterCommander inSelf, List<FighterCommander> inList)
        {
            // Hides or shows every fighter's renderer except the skill user and the fighters in
            // inList, leaving only those on screen during a close-up.
            foreach (var info in HudMap)
            {
                FighterCommander showTarget = info.Key;

                if (showTarget == inSelf) continue;

                if (inList.Contains(showTarget)) continue;

                showTarget.SetRendererVisable(bShow);

            }
        }

        /// <summary>
        /// 當玩家使用技能時觸發
        /// </summary>
        /// <param name="inFighter"></param>
        private void OnSkillLaunch(FighterCommander inFighter)
        {
            // 記錄怪物技能 (玩家技能則於結算時記錄) 
            MyBattleMode.AddUseSkillList(inFighter.NowSkill.ID, inFighter.IsFinalTargetHaveBoss());

            // The skill use is recorded for every fighter first. The close-up then runs only for
            // player fighters, outside PVP and while speed-up is off.
            if ((!inFighter.IsPlayer) || MyBattleMode.BattleType == eBattleType.PVP || BattleHelper.IsSpeedUp) return;

            Singleton<AudioSingleton>.Instance.PlayPool(InfoSP.SfxStartSkill);

            ShowBattleUITween(false);

            UIBlocker.SetActive(true);
            // The camera follows the caster's skeleton while the transition panel plays, and the
            // panel calls RewindSkillHUD with the fighter when it finishes.
            MyBattleCam.PlayMovement(eCameraMovementType.FollowCharacter, inFighter.GetSkeletonTransform());


            // new skill transition
            ActiveSkillPanel panel = CanvasControl.Instance.ShowPanel<ActiveSkillPanel>("UGuiPrefabs/SkillTransition");
            if (panel != null)
            {
                panel.Refresh(inFighter, RewindSkillHUD);
            }

            SkillBackground(true);

            ShowFighterRenderer(false, inFighter, inFighter.FinalTargetList);
            SetFighterInfoVisable(false);
            ShowFighterInfoUI(false, 0);

            // Freezes battle time during the close-up; RewindSkillHUD sets it back to 1.
            MyBattleMode.SetTimeScale(0, false);

            SetHudInteractive(false);

            // 使用技能時把道具HINT的UI隱起來
            CanvasControl.Instance.HidePanel<SupportUI>();
        }

        /// <summary>
        /// 於跑完 forward NEW ui 技能特寫 後 才把隱起來的Element秀出來
        /// </summary>
        /// <param name="inFighter"></param>
        public void RewindSkillHUD(FighterCommander inFighter)
        {
            // Ends the frozen close-up. Speed-up stays off for the rest of the skill, and
            // OnSkillEnd restores it from bSpeedUp. The camera then switches to the movement set
            // on the current skill.
            MyBattleMode.SetTimeScale(1f, false);
            BattleHelper.IsSpeedUp = false;

            MyBattleCam.PlayMovement(inFighter.NowSkill.CamMoveType, inFighter.GetSkeletonTransform());

            // back process of AS UI
            CanvasControl.Instance.HidePanel<ActiveSkillPanel>();
        }

        /// <summary>
        /// 當技能結束時觸發
        /// </summary>
        /// <param name="inFighter"></param>
        private void OnSkillEnd(FighterCommander inFighter)
        {
            // Runs for every fighter's skill end, with no early return, so it undoes everything
            // OnSkillLaunch may have changed even when no close-up ran.
            MyBattleMode.SetTimeScale(1f, true);
            BattleHelper.IsSpeedUp = bSpeedUp;

            SetHudInteractive(true);
            ShowBattleUITween(true);

            SkillBackground(false);

            ShowFighterRenderer(true, inFighter, inFighter.FinalTargetList);
            SetFighterInfoVisable(true);
            UIBlocker.SetActive(false);

            // 只有當敵人還活著時 展現血條
            if (MyBattleMode.IsEnemyAlive())
            {
                // HP bars come back after a 0.5-second delay, and only while an enemy is still
                // alive.
                ShowFighterInfoUI(true, 0.5f);
            }
        }

        public void SkillBackground(bool bForward)
        {
            NewSkillSpeedLine.SetActive(bForward);
        }

        /// <summary>
        /// 當有特殊技能使用時觸發
        /// </summary>
        /// <param name="inFighter"></param>
        private void OnTalentSkill(FighterCommander inFighter)
        {
            // Passive fighters always get the banner. Skill attacks get it only while speed-up is
            // on or in PVP, and every other fighter is ignored.
            if (!inFighter.IsPassive && !inFighter.IsSkillAtk) return;

            if (inFighter.IsSkillAtk)
            {
                if (!BattleHelper.IsSpeedUp && MyBattleMode.BattleType != eBattleType.PVP) return;
            }

            float xOffset = (inFighter.MySide == E_Side.Player) ? -(MessageOffset) : MessageOffset;
            // The duration is divided by the current speed, so at speed 2 the banner runs in half
            // the base time.
            PlayMessageText(inFighter.NowSkill.Name, FighterCommander.ShowSkillTextDuration / BattleHelper.GetNowSpeed, xOffset);

            // Index 1 means the player side and 0 any other side. It picks both the icon image and
            // the outline color.
            int side = (inFighter.MySide == E_Side.Player) ? 1 : 0;
            SetMessageIcon(side);
        }

        private void PlayMessageText(string inText, float duration, float inOffset)
        {
            // info
            MessageTextVisable(true);
            // The banner jumps to its side offset, and MsgMoveTween then slides it to local x 0
            // over a third of the duration.
            MessageUITrans.localPosition = new Vector3(inOffset, MessageUITrans.localPosition.y, MessageUITrans.localPosition.z);

            // clean
            if (MsgImageTween != null) MsgImageTween.Complete();
            if (MsgTextTween != null) MsgTextTween.Complete();
            if (MsgMoveTween != null) MsgMoveTween.Complete();

            // init
            Color tmpTextColor = MessageText.color;
            // A yoyo tween returns to its starting value. With the text alpha zeroed first, the
            // text fades in to 1 and back out to 0.
            tmpTextColor.a = 0;
            MessageText.color = tmpTextColor;

            // Two yoyo loops double the run time: the image reaches 0.7 alpha after one duration
            // and is back at its start after two.
            MsgImageTween = MessageBaseImage.DOFade(0.7f, duration).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuart).SetAutoKill(true);
            MsgTextTween = MessageText.DOFade(1, duration).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuart).SetAutoKill(true);
            MsgMoveTween = MessageUIObj.transform.DOLocalMoveX(0, duration / 3, false).SetEase(Ease.InOutQuart).SetAutoKill(true);

            MessageText.text = inText;
        }

        private void SetMessageIcon(int inIdx)
        {
            MessageIcon.SetImage(inIdx);
            MessageOutline.SetColor(inIdx);
        }

        private void MessageTextVisable(bool inBool)
        {
            MessageUIObj.SetActive(inBool);
        }

        public void Flash(E_Flash _flash)
        {
            if (FlashUIObj != null) FlashUIObj.Flash(_flash);
        }

        /// <summary>
        /// 當增益效果增加時
        /// </summary>
        public void OnAddBuffEvent(FighterCommander inFighter, E_SkillKind_Target eType, bool bGood, int inCount)
        {
            // Any buff change refreshes the item glow, since item targets can depend on fighter
            // status.
            HudMap[inFighter].AddStatus(eType, bGood, inCount);
            RefreshUsableItemHint();
        }

        /// <summary>
        /// 當增益效果移除時
        /// </summary>
        public void OnRemoveBuffEvent(FighterCommander inFighter, E_SkillKind_Target eType, bool bGood, int inCount)
        {
            HudMap[inFighter].RemoveStatus(eType, bGood);
            RefreshUsableItemHint();
        }

        public void ClearBuffStatus(FighterCommander inFighter)
        {
            HudMap[inFighter].ClearStatus();
        }

        /// <summary>
        /// 當property改變時
        /// </summary>
        public void OnPropertyEvent(FighterCommander inFighter)
        {
            // A property change also refreshes the leader-skill view that speeds up anger by
            // property.
            HudMap[inFighter].SetPropertyImage(inFighter.Property);
            Singleton<LeaderSkillSingleton>.Instance.UpdateViewData(eLeaderSkill.AngrySpeedUpByProperty);
        }

        /// <summary>
        /// 當Buff增加時 於virtual HUD會顯示內容 
        /// </summary>
        /// <param name="inFighter">buff seek the target</param>
        /// <param name="inType">type of buff</param>
        /// <param name="inKind">kind of buff</param>
        /// <param name="inValue">value of buff</param>
        /// <param name="inAmount">display purpose</param>
        /// <param name="inRound">display purpose</param>
        public void OnBuffNotifyEvent(FighterCommander inFighter, E_SkillKind_Target inType, E_SkillKind inKind, int inValue, E_Skill_Amount inAmount, int inRound)
        {
            // Returns without showing a hint or refreshing item glow when no hint template exists
            // for the buff target type.
            string s = string.Empty;
            string messageData = ManagerData.GameData.GetSkillKindDataHint(inType);
            string value = string.Empty;

            if (string.IsNullOrEmpty(messageData))
            {
                return;
            }

            // Reductions are shown negated and everything else with a leading plus, so inValue 20
            // becomes "-20" or "+20".
            if (inKind == E_SkillKind.Reduction)
            {
                value = (-inValue).ToString();
            }
            else
            {
                value = "+" + inValue.ToString();
            }

            // The template gets the signed value, "%" for percent amounts, then the round count
            // and the localized round word. Both round parts are blank when inRound is 100 or
            // more. A 3-round 20 percent reduction fills in "-20", "%", "3" and the round word.
            s = string.Format(messageData, value, inAmount == E_Skill_Amount.Percent ? "%" : string.Empty, inRound < 100 ? inRound.ToString() : string.Empty, inRound < 100 ? LocalizeManager.Instance.GetMessage("Battle_BuffRound") : string.Empty);

            ShowFighterHint(inFighter, s);
            RefreshUsableItemHint();
        }

        /// <summary>
        /// spawn buff or message to the HUD to guide what is happening to the fighter.
        /// </summary>
        /// <param name="inFighter"></param>
        /// <param name="inMessage"></param>
        public void ShowFighterHint(FighterCommander inFighter, string inMessage)
        {
            // The hint is spawned at the fighter HUD's current position and its transform is
            // handed to the HUD through SetParent.
            Vector3 pos = HudMap[inFighter].GetTransform().position;
            GameObject newHudObject = ObjectPoolManager.CreatePooled(BuffHintHUD, pos, Quaternion.identity);

            if (newHudObject != null)
            {
                HudMap[inFighter].SetParent(newHudObject.transform);

                VFXTextHUD hud = newHudObject.GetComponent<VFXTextHUD>();

                if (hud != null)
                {
                    hud.PlayText(inMessage, BuffHintDuration, pos);

                    // Raised 30 units for each VFXTextHUD found under the fighter's HUD, so with
                    // two already there the new hint moves up 60.
                    VFXTextHUD[] parentHud = HudMap[inFighter].GetComponentsInChildren<VFXTextHUD>();

                    if (parentHud != null)
                    {
                        Vector3 hudPos = hud.transform.localPosition;
                        hudPos.y = hudPos.y + 30 * parentHud.Length;
                        hud.transform.localPosition = hudPos;
                    }
                }
            }
        }

        /// <summary>
        /// 當進入魅惑狀態時
        /// </summary>
        /// <param name="inFighter"></param>
        public void OnIdiotNotify(FighterCommander inFighter)
        {
            // Throws for a fighter with no HUD, like the other HudMap handlers.
            HudMap[inFighter].ShowLoveEmoji(true);
        }

        /// <summary>
        /// 當執行statue為 隊長技能 時 在該戰鬥傷害UI'角色'上 顯示其說話
        /// </summary>
        /// <param name="inFighter"></param>
        public void ShowLeaderSkillTalk(FighterCommander inFighter)
        {
            // Returns when the fighter is null or has no leader skill type. Otherwise the
            // side-specific skill name is shown for 1 second.
            if (inFighter == null || inFighter.LeaderData.eType == eLeaderSkill.None) return;

            string word = Singleton<LeaderSkillSingleton>.Instance.GetSkillName(inFighter.IsPlayer);
            float duration = 1f;
            ShowFighterTalk(inFighter, word, duration);
        }

        /// <summary>
        /// 顯示角色說話 UI
        /// </summary>
        /// <param name="inFighter"></param>
        /// <param name="inMsg"></param>
        /// <param name="inDuration"></param>
        public void ShowFighterTalk(FighterCommander inFighter, string inMsg, float inDuration)
        {
            // An empty or null message skips both the speech bubble and the voice.
            if (string.IsNullOrEmpty(inMsg)) return;

            HudMap[inFighter].ShowTalk(inMsg, inDuration);

            unitCharacterHelper.PlayVoice(inFighter.BaseInfo);
        }

        /// <summary>
        /// 當玩家按下倍數按鈕時
        /// </summary>
        public void OnSettingSpeedClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Toggles the player's choice; SetSpeedUp then updates the icon, the preference and
            // the global flag.
            SetSpeedUp(!bSpeedUp);
        }

        /// <summary>
        /// 當玩家按下暫停按鈕時
        /// </summary>
        public void OnSettingPauseClick()
        {
            // Each click flips the pause state. The pause panel opens only on pausing, and its
            // exit callback leaves the battle.
            MyBattleMode.IsPause = !MyBattleMode.IsPause;
            SetPauseIcon(MyBattleMode.IsPause);

            if (MyBattleMode.IsPause == true)
            {
                BattlePausePanel panel = CanvasControl.Instance.ShowPanel<BattlePausePanel>("UGuiPrefabs/BattlePausePanel");
                if (panel != null)
                {
                    panel.Refresh(OnPausePanelExit);
                }
            }
			
			// Item-ready particles are hidden while paused and shown again on resume.
			UseableParticleActive(!MyBattleMode.IsPause);
        }

        /// <summary>
        /// 當玩家按下自動按鈕時
        /// </summary>
        public void OnSettingAutoClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            SetAutoSkill(!bAuto);
        }

        /// <summary>
        /// 當玩家確認離開戰鬥時
        /// </summary>
        private void OnPausePanelExit()
        {
            MyBattleMode.Confirm_Leave();
        }

        public void SetSpeedUp(bool bSpeedUp)
        {
            // The parameter hides the field of the same name, so the field is written through
            // this.
            this.bSpeedUp = bSpeedUp;

            SetSpeedUpIcon(bSpeedUp);

            // The preference is saved, so Start restores this choice in the next battle.
            BattleHelper.SetPlayerPrefSpeedUp(bSpeedUp);
            BattleHelper.IsSpeedUp = bSpeedUp;
        }

        public void SetAutoSkill(bool inAuto)
        {
            // Mirrors SetSpeedUp: icon, saved preference and the global auto-skill flag change
            // together.
            bAuto = inAuto;

            SetAutoIcon(inAuto);
            BattleHelper.SetPlayerPrefAuto(inAuto);
            BattleHelper.IsAutoSkill = inAuto;
        }

        /// <summary>
        /// 更新道具計時器
        /// </summary>
        public void UpdateItemProgress()
        {
            // Item timers advance at the current battle speed.
            MyItemController.UpdateItemProgress(BattleHelper.GetNowSpeed);
        }

        /// <summary>
        /// 設定戰鬥道具資訊
        /// </summary>
        /// <param name="inData"></param>
        public void SetItemInfo(InitBattleItemData inData)
        {
            // The support slot starts inactive, and ReceiveUseItemClick is subscribed to the
            // controller's clicks. UseItemDuration is overridden only when GameData has a
            // "UseItemDuration" parameter; otherwise the default stays.
            MyItemController.SetItem(inData);
            MyItemController.ActiveSupportItem(false);
            MyItemController.ClickItemEvent += new DelegateClickItem(ReceiveUseItemClick);

            if (ManagerData.GameData.IsParameterValueExist("UseItemDuration"))
            {
                UseItemDuration = ManagerData.GameData.GetParameterValue("UseItemDuration", 0f);
            }
        }

        /// <summary>
        /// 接收道具按鈕被點擊
        /// </summary>
        /// <param name="idx">道具按鈕索引值</param>
        /// <param name="item">道具單元</param>
        /// <param name="skill">道具效果</param>
        private void ReceiveUseItemClick(int idx, unitItem item, baseSkill[] skills)
        {
            bool bSkillActive = false;
            int skillIdx = 0;

            // Only the first enabled AddFunction skill counts. Finding one sends the whole item to
            // the mini-game path, and the other skills are ignored.
            for (int i = 0; i < skills.Length; i++)
            {
                if (!skills[i].Enable) continue;

                if (skills[i].SkillKind == E_SkillKind.AddFunction)
                {
                    bSkillActive = true;
                    skillIdx = i;
                    break;
                }
            }

            // The BINGO leader skill is passed on, both to RemoveCount and to decide whether a
            // failed item is refunded.
            bool bBingo = Singleton<LeaderSkillSingleton>.Instance.IsConditionOK(eLeaderSkill.BINGO);

            if (bSkillActive)
            {
                HandleLittleGame(idx, skills[skillIdx], item.DataID, bBingo);
            }
            else
            {
                HandleUseItem(idx, item, skills, bBingo);
            }
        }

        private void HandleLittleGame(int idx, baseSkill inSkill, int itemID, bool bBingo = false)
        {
            // The mini-game path spends the item at once, with no target check. The use is
            // recorded with whether any enemy fighter is a boss.
            MyItemController.RemoveCount(idx, bBingo);
            MyCTBSystem.AddLittleGame(inSkill);
            MyBattleMode.AddUseItemList(itemID, BattleHelper.CheckBossExist(MyBattleMode.EnemyFighters));
            RemoveSupportItem(idx);

            if(null != UseItemEvent)
            {
                UseItemEvent();
            }
        }

        private void HandleUseItem(int idx, unitItem item, baseSkill[] skills, bool bBingo = false)
        {
            // Targets are checked before anything is spent. The first enabled skill with an OK
            // result decides where the trail flies. If none is OK, eMsgType holds the result of
            // the last enabled skill checked.
            bool bActive = false;
            eItemMessageType eMsgType = eItemMessageType.OK;
            List<FighterCommander>[] finalTarget = new List<FighterCommander>[skills.Length];
            FighterCommander selectFighter = null;

            FighterCommander attendant = MyCTBSystem.GetSelectFighter();
            Vector3 trailPos = Vector3.zero;

            for (int i = 0; i < skills.Length; i++)
            {
                if (!skills[i].Enable) continue;

                finalTarget[i] = BattleHelper.SelectItemPossibleTargets(skills[i].SkillTarget, MyBattleMode.PlayerFighters, MyBattleMode.EnemyFighters);
                finalTarget[i] = BattleHelper.ProcessItemAvaiableTarget(skills[i].SkillRange, skills[i].SkillKindTraget, skills[i].EffectKindTraget, finalTarget[i], out eMsgType, attendant);
                if (eMsgType == eItemMessageType.OK)
                {
                    bActive = true;

                    // A single target gives a trail to that fighter's skeleton, raised by the
                    // skill's spawn offset. Area or multi-target skills aim at the middle of the
                    // targeted side, or the battlefield middle for any other target type.
                    if (skills[i].SkillRange != E_Skill_Range.All && finalTarget[i].Count == 1)
                    {
                        selectFighter = finalTarget[i][0];

                        trailPos = selectFighter.GetSkeletonTransform().position;
                        trailPos.y += BattleHelper.GetSkillSpawnTypeOffset(selectFighter.BoundY, skills[i].SpawnPositionType);
                    }
                    else
                    {
                        if (skills[i].SkillTarget == E_Skill_Target.OtherSide)
                        {
                            trailPos = MyBattleMode.SpawnPositionInfo.EnemyMiddle.position;
                        }
                        else if (skills[i].SkillTarget == E_Skill_Target.OurSide)
                        {
                            trailPos = MyBattleMode.SpawnPositionInfo.PlayerMiddle.position;
                        }
                        else
                        {
                            trailPos = MyBattleMode.SpawnPositionInfo.MiddlePosition.position;
                        }
                    }
                    break;
                }
            }

            // On failure the item is not spent: the reason text and the cancel animation play
            // instead.
            if (!bActive)
            {
                ShowItemStateMessage(eMsgType, idx);
                MyItemController.PlayItemUICancel(idx);
                return;
            }

            // The item is spent before the flight. ProcessUseItem adds it back if the targets are
            // gone on arrival, unless BINGO was active.
            MyItemController.RemoveCount(idx, bBingo);
            StartCoroutine(ProcessUseItem(idx, item, skills, trailPos, selectFighter, bBingo));
        }

        private IEnumerator ProcessUseItem(int idx, unitItem item, baseSkill[] skills, Vector3 trailPos, FighterCommander singleFighter = null, bool bBingo = false)
        {
            // Particle effect
            Vector3 startPos = MyItemController.GetUIPosition(idx);
            // The trail runs from the item slot's UI position to the target's position converted
            // into the UI canvas.
            Vector3 finalPos = WorldToNewUIPoint(trailPos);

            GameObject trailObj = SpawnTrailParticle(startPos, finalPos, UseItemDuration, MyItemController.GetItemIconName(idx), item.Property);

            // WaitForSeconds uses scaled time, so the wait stretches or shrinks with the battle
            // time scale.
            yield return new WaitForSeconds(UseItemDuration);

            // check fighter alive
            bool bActive = false;
            eItemMessageType eMsgType = eItemMessageType.OK;
            List<FighterCommander>[] finalTarget = new List<FighterCommander>[skills.Length];

            for (int i = 0; i < skills.Length; i++)
            {
                if (!skills[i].Enable) continue;

                // With a single target, a death during the flight ends the check as NoTarget.
                // Otherwise the fighter is accepted by the skill target kind, or failing that by
                // the effect target kind.
                if (singleFighter != null)
                {
                    if (singleFighter.IsDead)
                    {
                        bActive = false;
                        eMsgType = eItemMessageType.NoTarget;
                        break;
                    }

                    bool bSkill = BattleHelper.IsItemHaveTarget(skills[i].SkillKindTraget, singleFighter, out eMsgType);
                    if (bSkill)
                    {
                        finalTarget[i] = new List<FighterCommander>();
                        finalTarget[i].Add(singleFighter);
                    }
                    else
                    {
                        if (skills[i].EffectKindTraget != E_SkillKind_Target.None)
                        {
                            bool bEffect = BattleHelper.IsItemHaveTarget(skills[i].EffectKindTraget, singleFighter, out eMsgType);
                            if (bEffect)
                            {
                                finalTarget[i] = new List<FighterCommander>();
                                finalTarget[i].Add(singleFighter);
                            }
                        }
                    }
                }
                else
                {
                    // Area items pick their targets again from the current fighters, this time
                    // with no attendant.
                    finalTarget[i] = BattleHelper.SelectItemPossibleTargets(skills[i].SkillTarget, MyBattleMode.PlayerFighters, MyBattleMode.EnemyFighters);
                    finalTarget[i] = BattleHelper.ProcessItemAvaiableTarget(skills[i].SkillRange, skills[i].SkillKindTraget, skills[i].EffectKindTraget, finalTarget[i], out eMsgType, null);
                }

                // One enabled skill ending OK is enough to apply the item.
                if (eMsgType == eItemMessageType.OK)
                {
                    bActive = true;
                }

                
            }

            if (bActive)
            {
                for (int i = 0; i < skills.Length; i++)
                {
                    if (!skills[i].Enable) continue;

                    // Every enabled skill is applied to its own target list, and the item use is
                    // recorded once per enabled skill with whether those targets include a boss.
                    BattleHelper.ProcessSkillEffect(skills[i], finalTarget[i], item.Property);
                    MyBattleMode.AddUseItemList(item.DataID, BattleHelper.CheckBossExist(finalTarget[i]));
                }

                if (null != UseItemEvent)
                {
                    UseItemEvent();
                }
                RemoveSupportItem(idx);
            }
            else
            {    
                // On failure the reason text and cancel animation play, the slot cooldown is set
                // with 0.95, the count is refunded unless BINGO was active, and "Oops!" shows
                // where the item would have landed.
                ShowItemStateMessage(eMsgType, idx);
                MyItemController.PlayItemUICancel(idx);
                MyItemController.SetCoolDown(idx, 0.95f);
                if(false == bBingo)
                {
                    MyItemController.AddCount(idx);
                }
                PlayHitHudOops(finalPos, "Oops!");
            }

            if (trailObj != null)
            {
                // The trail goes back to the pool whether the item worked or not.
                ObjectPoolManager.DestroyPooled(trailObj);
            }
        }

        public GameObject SpawnTrailParticle(Vector3 start, Vector3 to, float duration, string iconName, E_Property eType = E_Property.None)
        {
            if (TrailParticleNormal == null) return null;

            GameObject trailObj = Singleton<VisualEffectSingleton>.Instance.Play(TrailParticleNormal, start, Vector3.zero);

            if (trailObj != null)
            {
                // The control points sit at a quarter, half and three quarters of the x distance,
                // with y scaled by UseItemYOffset and z taken from the target. From (0,0) to
                // (100,50) with the defaults they are (25,45), (50,100) and (75,75).
                Vector3 partPos1 = new Vector3(start.x + ((to.x - start.x) * 0.25f), start.y + ((to.y - start.y) * UseItemYOffset[0]), to.z);
                Vector3 partPos2 = new Vector3(start.x + ((to.x - start.x) * 0.5f), start.y + ((to.y - start.y) * UseItemYOffset[1]), to.z);
                Vector3 partPos3 = new Vector3(start.x + ((to.x - start.x) * 0.75f), start.y + ((to.y - start.y) * UseItemYOffset[2]), to.z);

                Vector3[] path = { start, partPos1, partPos2, partPos3, to };

                Transform tran = trailObj.transform;
                // A Catmull-Rom curve passes through every point, and the path and its easing run
                // over the full duration.
                tran.DOPath(path, duration, PathType.CatmullRom, PathMode.Sidescroller2D).SetAutoKill(true).SetEase(MoveEase);

                // Targets left of the battlefield middle spin the trail by 1 degree; all others
                // spin it by -1080 degrees, three full turns.
                bool IsLeft = MyBattleMode.SpawnPositionInfo.MiddlePosition.transform.position.x > to.x;

                tran.DOBlendableRotateBy(new Vector3(0, 0, IsLeft? 1f : -1080f), duration, RotateMode.FastBeyond360).SetAutoKill(true).SetEase(RotEase);
                // After reparenting to the canvas the scale is reset to one, and the trail then
                // shrinks to half size over the flight.
                tran.parent = NewUICanvas.transform;
                tran.localScale = Vector3.one;
                tran.DOScale(0.5f, duration).SetAutoKill(true).SetEase(MoveEase);

                Image icon = trailObj.GetComponentInChildren<Image>();
                if (icon != null)
                {
                    // The item icon sprite is loaded asynchronously by name into the trail's first
                    // child Image.
                    ManagerBundle.GameBundle.GetSpriteAsync(iconName, E_BundleKind.Icon_Items, icon);
                }
            }

            return trailObj;
        }

        private Vector3 WorldToNewUIPoint(Vector3 inPos)
        {
            // Without a UI camera or canvas the world point is returned unchanged.
            if (NewUICamera == null || NewUICanvas == null)
                return inPos;

            // Projects through Camera.main to screen space, then back through the UI camera. The
            // depth is replaced with the canvas z so the result lies on the canvas plane.
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(inPos);
            Vector3 worldPoint = NewUICamera.ScreenToWorldPoint(screenPoint);

            return new Vector3(worldPoint.x, worldPoint.y, NewUICanvas.transform.position.z);
        }

        /// <summary>
        /// 顯示使用道具的提示
        /// </summary>
        /// <param name="eType">道具使用提示類型</param>
        public void ShowItemStateMessage(eItemMessageType eType, int idx)
        {
            string s = string.Empty;
            // OK produces no text. Other types look up a key made from "Battle_Item_" and the enum
            // name, and an empty lookup also shows nothing.
            if (eType != eItemMessageType.OK)
            {
                s = LocalizeManager.Instance.GetMessage("Battle_Item_" + eType.ToString());
            }

            if (!string.IsNullOrEmpty(s))
            {
                PlayItemMessageText(idx, s, ItemHintDuration);
            }
        }

        public void PlayItemMessageText(int idx, string inString, float inTime)
        {
            MyItemController.PlayItemText(idx, inString, inTime);
        }

        /// <summary>
        /// The count of item use
        /// </summary>
        /// <returns>Total item count on HUD</returns>
        public int GetUseItemTotalCount()
        {
            return MyItemController.GetTotalUseItemCount();
        }

        public void TrySupportItem()
        {
            // Returns when there is no support list, or while a support prompt is still pending.
            List<SupportItem> supItem = ManagerTempInfo.Temp.NewBattleCache.SupportList;

            if (supItem == null || supItem.Count == 0) return;

            if (!EnableSupportItem) return;

            // Only on the first wave, before any support item has been shown, is the prompt
            // delayed. Each call counts one attempt and returns unless a 33-in-100 roll succeeds.
            // With the default maximum of 5, the fifth attempt shows the prompt regardless of the
            // roll.
            if (MyBattleMode.BattleInfo.CurWave == 0 && NowSupportIdx == 0)
            {
                int triyMax = ManagerData.GameData.GetParameterInt("TrySupportItemMax", 5);
                int triyRandom = ManagerData.GameData.GetParameterInt("TrySupportItemRandom", 33);

                ++TrySupportCount;

                if (TrySupportCount < triyMax && !BattleHelper.RandomRange100(triyRandom))
                    return;
            }

            ShowSupportUI();
        }

        public void ShowSupportUI()
        {
            // Further attempts are blocked until RemoveSupportItem finds the support slot empty.
            EnableSupportItem = false;
            TrySupportCount = 0;

            SupportItem item = ManagerTempInfo.Temp.NewBattleCache.GetNowSupportItem(out NowSupportIdx);

            // With no current support item, the support slot is switched off and no panel opens.
            if (item == null)
            {
                MyItemController.ActiveSupportItem(false);
                return;
            }

            SupportUI panel = CanvasControl.Instance.ShowPanel<SupportUI>("UGuiPrefabs/SupportUI");
            
            if(panel != null)
            {
                panel.Refresh(item);

                if (MyBattleMode.BattleType == eBattleType.PVP)
                {
                    // PVP also shows which support item this is, one-based, out of the full list.
                    panel.RefreshPvpDescription(NowSupportIdx + 1, ManagerTempInfo.Temp.NewBattleCache.SupportList.Count);
                }

                Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.ItemCdToZeroBySkill, null);
            }
        }

        public void RemoveSupportItem(int idx)
        {
            // Slot 5 is treated as the support slot. Only once its count reaches 0 is the support
            // item marked used and prompting allowed again.
            if (idx == 5 && MyItemController.GetItemCount(idx) == 0)
            {
                ManagerTempInfo.Temp.NewBattleCache.UseSupportItem(NowSupportIdx);
                EnableSupportItem = true;
                TrySupportCount = 0;
            }
        }

        public void RefreshUsableItemHint()
        {
            List<UIItemUnit> itemList = MyItemController.UIItemList;

            for (int i = 0; i < itemList.Count; i++)
            {
                // Slots with no count entry are skipped. Empty slots lose their glow, and stocked
                // slots glow only while some fighter fits the item.
                if (MyItemController.ItemCountList.Count <= i)
                    continue;

                if (MyItemController.ItemCountList[i] <= 0)
                {
                    itemList[i].PlayUseableVfx(false);
                }
                else if (HaveUsableTarget(MyItemController.SkillInfoList[i]))
                {
                    itemList[i].PlayUseableVfx(true);
                }
                else
                {
                    itemList[i].PlayUseableVfx(false);
                }
            }
        }

		public void UseableParticleActive(bool bActive)
		{
			// Switches the use particle on or off for every item slot, whatever its count.
			List<UIItemUnit> itemList = MyItemController.UIItemList;
			
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].SetUseParticleActive(bActive);
			}
		}
		
        /// <summary>
        /// 是否可以使用道具
        /// </summary>
        /// <param name="inSkill"></param>
        /// <returns></returns>
        private bool HaveUsableTarget(baseSkill[] inSkill)
        {
            // Candidates come from BattleHelper.PickItemCanUseFighter over the player fighters.
            // The result is true at the first enabled skill whose skill target kind fits any
            // candidate; the effect target kind is not checked here.
            bool bHave = false;
            List<FighterCommander> selected = BattleHelper.PickItemCanUseFighter(MyBattleMode.PlayerFighters);

            for (int j = 0; j < inSkill.Length; j++)
            {
                if (!inSkill[j].Enable) continue;

                for (int i = 0; i < selected.Count; i++)
                {
                    bHave = BattleHelper.IsItemHaveTarget(inSkill[j].SkillKindTraget, selected[i]);
                    if (bHave)
                    {
                        break;
                    }
                }

                if (bHave)
                {
                    break;
                }
            }

            return bHave;
        }

        /// <summary>
        /// 初始化 隊長技能 UI，在戰鬥開始時
        /// </summary>
        public void InitLeaderView(LeaderSkillData inData)
        {
            // PVP also moves the buff icons 200 units left after the leader view is set up.
            if (LeaderView != null) LeaderView.Init(inData);

            if (MyBattleMode.BattleType == eBattleType.PVP)
            {
                SetSystemBuffsPositionToLeft();
            }
        }

        public void UpdateViewData(eLeaderSkill inType, int inValue, E_Skill_Amount inAmount = E_Skill_Amount.Percent, int inPara = 0, bool bPlayerSide = true)
        {
            // Enemy-side updates are ignored, and only the first icon already showing that skill
            // type is updated.
            if (!bPlayerSide) return;

            LeaderBuffIcon getIcon = Iconlist.Find(x => x.SkillType == inType);
            if (getIcon != null)
            {
                getIcon.UpdateData(inValue, inAmount, inPara);
            }
        }

        public void ShowBuffIcon(bool bShow, float inDuration)
        {
            if (Iconlist == null) return;

            for (int i = 0; i < Iconlist.Count; i++)
            {
                Iconlist[i].Show(bShow, inDuration);
            }
        }

        public void AddViewData(eLeaderSkill inType, int inValue, E_Skill_Amount inAmount = E_Skill_Amount.Percent)
        {
            if (Iconlist == null) return;

            // Find takes the first icon in list order that matches the type or is still empty. So
            // an empty slot listed before a same-type icon is the one that gets picked.
            LeaderBuffIcon getIcon = Iconlist.Find(x => x.SkillType == inType || x.SkillType == eLeaderSkill.None);
            if (getIcon == null)
            {
                // With no match and no empty slot, the list is rebuilt through a
                // GetComponentsInChildren overload given LeaderView and Count + 1, and its last
                // entry is set up for the type.
                Iconlist = BuffContainer.GetComponentsInChildren<LeaderBuffIcon>(LeaderView, Iconlist.Count + 1);
                getIcon = Iconlist[Iconlist.Count - 1];
                getIcon.Init(inType, true);
            }

            if (getIcon.SkillType == eLeaderSkill.None)
            {
                getIcon.Init(inType, true);
            }

            // Data is added to, not replaced on, the chosen icon, so repeated calls for the same
            // type build up.
            getIcon.AddData(inValue, inAmount);
        }

        /// <summary>
        /// for pvp work
        /// </summary>
        public void SetSystemBuffsPositionToLeft()
        {
            if (BuffContainer == null) return;

            Vector3 originalPosition = BuffContainer.transform.localPosition;
            // Each call shifts the container another 200 units left, since the offset is applied
            // to its current local position.
            originalPosition.x -= 200f;
            BuffContainer.transform.localPosition = originalPosition;
        }


        public void ResetItemCoolDown(float inRate)
        {
            List<UIItemUnit> itemList = MyItemController.UIItemList;

            for (int i = 0; i < itemList.Count; i++)
            {
                // Every slot's cooldown is set with the same rate through the item controller.
                MyItemController.SetCoolDown(i, inRate);
            }
        }

        public void SetItemCoolDownTime(float inRate, float inLower)
        {
            List<float> cdList = MyItemController.ItemCdTimeData;

            for (int i = 0; i < cdList.Count; i++)
            {
                // inRate is a percent reduction, with inLower as the floor. A cooldown of 10 at
                // rate 30 becomes 7; at rate 90 it becomes 1, which is raised to a floor of 2; at
                // rate 150 Clamp01 gives 0, so the floor applies again.
                float newCd = cdList[i] * Mathf.Clamp01(1 - (inRate / 100));
                cdList[i] = newCd < inLower ? inLower : newCd;
            }
        }

        public void SetItemCdColor(Color inColor)
        {
            List<UIItemUnit> itemList = MyItemController.UIItemList;

            for (int i = 0; i < itemList.Count; i++)
            {
                // Applies the same cooldown color to every item slot.
                itemList[i].SetCdColor(inColor);
            }
        }

        public void ShowPauseButton(bool bShow)
        {
            // Also used at Start to hide the pause button until the tutorial allows it.
            UIHelper.SetActive(PauseButton, bShow);
        }
    }
}
