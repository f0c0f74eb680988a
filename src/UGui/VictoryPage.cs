/*
 * Plays the battle victory sequence, then lets the player continue. Show resets the view, decodes
 * the server result, builds one icon per player fighter and starts the ProcessPerform coroutine.
 * The coroutine steps through the banner, the stars, the reward points and each fighter's
 * experience animation. Each fighter's experience callback counts into ProcessPerformEnd; when all
 * have reported, the page becomes exitable and the chapter star slider is filled. OnNextStep skips
 * a running performance and, once CanExit is set, advances the victory panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ZalviMex;
using Util;
using DG.Tweening;

namespace UGui
{
    public class VictoryPage : MonoBehaviour
    {
        public Button NextStepButton;
        public RectTransform VictoryTran;
        public float FighterMovingTime = 1f;
        public float StarTime = 0.3f;
        public float StarEffectTime = 0.5f;
        public float PointsTime = 0.5f;
        public EnumIcon[] StarTrans;
        public DOTweenAnimation[] StarTween;
        public ParticleSystem[] StarVfxSpark;
        public PointsIcon CreativeIcon;
        public PointsIcon CoinIcon;
        public PointsIcon CrystalIcon;
        public Slider StarSlider;
        public EnumIcon ImageSliderStart;
        public Text CtartCount;

        public GameObject HorizontalLayoutObj;
        public VictoryFighterIcon IconObject;
        public GameObject ContinueObject;
        public GameObject FacebookObject;
        public DOTweenAnimation VictoryTween;
        public ParticleSystem VfxReward;
        public ParticleSystem VFXFirework;
        public FocusEffectUI EffectUI;
        List<VictoryFighterIcon> FighterIcon;
        List<BattleEndCharacterData> BattleEndCharData; //総合データ
        List<unitCharacter> CharList;
        /// <summary>
        /// Indices of stars earned in this battle that were not earned before; only these get the
        /// drop-in animation.
        /// </summary>
        List<int> NewStarIndexList;
        /// <summary>
        /// Number of experience callbacks received so far, compared against
        /// BattleEndCharData.Count.
        /// </summary>
        int WaitShowCount;
        bool IsWaitPerform;
        bool CanExit;
        bool[] TempStar;
        int TotalStar;

        int CreativeNum;
        int CoinNum;
        int CrystalNum;

        /// <summary>
        /// Makes UpdateStarRewardSlider run once per Show, since both the normal end and a skip
        /// call it.
        /// </summary>
        bool InitStarSlider = false;

        /// <summary>
        /// Handle of the running ProcessPerform so OnNextStep can stop it.
        /// </summary>
        Coroutine tempEnum;


        void OnDestroy()
        {
            FighterIcon = null;
            BattleEndCharData = null;
            CharList = null;
            NewStarIndexList = null;
            tempEnum = null;
        }

        public void Show(List<FighterCommander> inFighter, JSONObject inJson, bool[] inStar)
        {
            // Reset must run before Decode, because Decode appends into the lists Reset creates.
            // Icon a is paired with player fighter a, and friend fighters are hidden so only the
            // player's side is shown.
            Reset();
            Decode(inJson);
            TempStar = inStar;
            List<FighterCommander> playerList = BattleHelper.PickPlayerFighter(inFighter);
            List<FighterCommander> friendList = BattleHelper.PickFriendFighter(inFighter);
            for (int i = 0; i < friendList.Count; ++i)
            {
                friendList[i].SetRendererVisable(false);
            }
            // 产生勝利人物
            FighterIcon = HorizontalLayoutObj.GetComponentsInChildren(IconObject, playerList.Count);
            // Forces a canvas layout pass so the new icons are arranged before Setup runs.
            Canvas.ForceUpdateCanvases();
            for (int a = 0; a < FighterIcon.Count; ++a)
            {
                FighterIcon[a].Setup(playerList[a], FighterMovingTime);
            }
            UIHelper.SetActive(VfxReward, false);
            UIHelper.SetActive(VFXFirework, false);
            tempEnum = StartCoroutine(ProcessPerform());
        }

        System.Collections.IEnumerator ProcessPerform()
        {
            IsWaitPerform = true;
            // Waits for the fighters' move-in plus a small margin before the win music and banner.
            yield return new WaitForSeconds(FighterMovingTime + 0.1f);
            Obrivel.AudioSingleton.Instance.PlayBGM(InfoSP.MusicWinBattle, false, false, 0.3f);

            // 開啟戰鬥勝利ＵＩ
            UIHelper.SetActive(VfxReward, true);
            BattleVictoryPanel panel = CanvasControl.Instance.FindPanel<BattleVictoryPanel>();
            if (panel != null)
                panel.ShowBackGround(true);
            UIHelper.SetActive(VictoryTran, true);
            // The banner starts at zero scale and its tween is restarted. The coroutine waits the
            // full tween duration before moving on to the stars.
            VictoryTween.transform.localScale = Vector3.zero;
            VictoryTween.DORestart();
            yield return new WaitForSeconds(VictoryTween.duration);

            //　星星

            TotalStar = 0;
            NewStarIndexList = new List<int>();

            bool[] oldStar = ManagerTempInfo.Temp.NewBattleCache.BattleStarArray;
            int difficulty = (int)ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            // Walks only the indices both arrays share. Example: old [T,F,F] and new [T,T,F] give
            // TotalStar 2 and NewStarIndexList [1]. Star 0 is shown at once at full size, and star
            // 1 is left for the animation below.
            for (int i = 0; i < TempStar.Length && i < oldStar.Length; ++i)
            {
                if (TempStar[i])
                {
                    ++TotalStar;

                    if (!oldStar[i])
                    {
                        NewStarIndexList.Add(i);
                    }
                }

                // 把重玩前星星設定enable
                if (oldStar[i])
                {
                    RectTransform rectTrans = StarTrans[i].GetComponent<RectTransform>();
                    if (rectTrans != null)
                        rectTrans.localScale = Vector3.one;
                    UIHelper.SetActive(StarTrans[i], true);
                    UIHelper.SetEnum(StarTrans[i], difficulty);
                }
            }

            // 進度條起始星星設定
            UIHelper.SetEnum(ImageSliderStart, difficulty);

            // Each new star takes the difficulty look and, when a tween entry exists at its index,
            // scales from 3x down to 1x over StarTime. After that wait the camera shakes and the
            // star's spark plays, so stars land one after another.
            for (int i = 0; i < NewStarIndexList.Count; ++i)
            {
                int starIdx = NewStarIndexList[i];
                UIHelper.SetActive(StarTrans[starIdx], true);
                UIHelper.SetEnum(StarTrans[starIdx], (int)ManagerTempInfo.Temp.NewBattleCache.Difficulty);
               
                if (StarTween.Length > starIdx && StarTween[starIdx] != null)
                {
                    RectTransform rectTrans = StarTrans[starIdx].GetComponent<RectTransform>();
                    if (rectTrans != null)
                        rectTrans.localScale = Vector3.one * 3f;
                    rectTrans.DOScale(Vector3.one, StarTime).SetEase(Ease.OutSine);
                }
                yield return new WaitForSeconds(StarTime);
                BattleCameraHelper.ShakeCamera(new Vector2(0.5f, 0.25f), StarTime, 10);
                if (StarVfxSpark[starIdx] != null)
                    StarVfxSpark[starIdx].Play();
            }

            // 開啟積分
            UIHelper.SetActive(VFXFirework, true);
            // Counters are first shown at their reset value. Each positive reward then counts up
            // over PointsTime in the order creative, coin, crystal; a reward of zero or less adds
            // no wait.
            ShowRewardPoint();
            if (CreativeNum > 0)
            {
                CreativeIcon.SetPoint(CreativeNum, PointsTime);
                yield return new WaitForSeconds(PointsTime);
            }
            if (CoinNum > 0)
            {
                CoinIcon.SetPoint(CoinNum, PointsTime);
                yield return new WaitForSeconds(PointsTime);
            }
            if (CrystalNum > 0)
            {
                CrystalIcon.SetPoint(CrystalNum, PointsTime);
                yield return new WaitForSeconds(PointsTime);
            }

            // 開啟各角色個別專精經驗動畫
            for (int a = 0; a < FighterIcon.Count; ++a)
            {
                FighterIcon[a].ShowExp(BattleEndCharData.Find(x => x.character_id ==
                    FighterIcon[a].GetFighterID()), ProcessPerformEnd);
            }
            SetNextStepButton(true);
        }

        void ProcessPerformEnd()
        {
            // Completes only when the count reaches the number of decoded result rows, which also
            // includes rows whose character ID is not positive.
            if (++WaitShowCount >= BattleEndCharData.Count)
            {
                OnShowExpComplete();
                SetNextStepButton(true);
                UpdateStarRewardSlider();
            }
        }

        public void OnNextStep()
        {
            if (IsWaitPerform)
            {
                // Skip branch: stops the coroutine wherever it is, finishes every experience
                // animation at once and sets the counters to their final values without counting
                // up.
                if (tempEnum != null)
                {
                    StopCoroutine(tempEnum);
                }
                for (int a = 0; a < FighterIcon.Count; ++a)
                {
                    FighterIcon[a].OnFinishShowExp();
                }
                CompleteRewardPoint();
                UpdateStarRewardSlider();
            }
            else if (CanExit)
            {
                // Exit branch: disables the button first so repeat presses do nothing, tells the
                // victory panel to move on and turns off this page's effects and slider.
                SetNextStepButton(false);
                BattleVictoryPanel panel = CanvasControl.Instance.FindPanel<BattleVictoryPanel>();
                if (panel != null)
                    panel.ShowNext();
                UIAudioHelper.Play(eAudioType.Enter);
                for (int a = 0; a < FighterIcon.Count; ++a)
                {
                    FighterIcon[a].StopLvVfx();
                }
                for (int a = 0; a < StarVfxSpark.Length; ++a)
                    UIHelper.SetActive(StarVfxSpark[a], false);
                UIHelper.SetActive(VfxReward, false);
                UIHelper.SetActive(VFXFirework, false);
                UIHelper.SetActive(StarSlider, false);
            }
        }

        public void OnShowExpComplete()
        {
            // Ends the waiting state and allows exit; it is reached from ProcessPerformEnd once
            // every row has reported.
            IsWaitPerform = false;
            CanExit = true;
            Obrivel.AudioSingleton.Instance.PlayBGM(InfoSP.MusicBattleResult, false, true, 0.3f);
            UIHelper.SetActive(ContinueObject, true);
        }

        void Reset()
        {
            // Clears per-show state and hides the banner, stars, counters, slider, continue object
            // and share object. The point counts are not reset here; Decode sets them when the
            // payload is not null.
            CanExit = false;
            IsWaitPerform = false;
            InitStarSlider = false;
            SetNextStepButton(false);
            UIHelper.SetActive(VictoryTran, false);
            for (int i = 0; i < StarTrans.Length; ++i)
                UIHelper.SetActive(StarTrans[i], false);

            BattleEndCharData = new List<BattleEndCharacterData>();
            CharList = new List<unitCharacter>();
            WaitShowCount = 0;
            UIHelper.SetActive(CreativeIcon, false);
            UIHelper.SetActive(CoinIcon, false);
            UIHelper.SetActive(CrystalIcon, false);
            UIHelper.SetActive(StarSlider, false);
            UIHelper.SetActive(ContinueObject, false);
            UIHelper.SetActive(FacebookObject, false);
        }

        void SetNextStepButton(bool bActive)
        {
            // While tutorial part MainPart2 is unfinished, enabling the button also broadcasts
            // BattleVictoryPanel_Ready to the framework.
            UIHelper.SetInteractable(NextStepButton, bActive);
            TutorialManager tutorialManager = FrameworkManager.GetFramework<TutorialManager>();
            if (!tutorialManager.IsTutorialFinished(E_TutorialFlag.MainPart2) && bActive)
            {
                FrameworkManager.Instance.SendMessage("BattleVictoryPanel_Ready");
            }
        }

        void Decode(JSONObject inJson)
        {
            // A null payload returns early and leaves the point counts as they were. Each
            // characters entry adds one result row. Only rows with a positive character_id also
            // add the player's saved character to CharList, so CharList can be shorter than
            // BattleEndCharData.
            if (inJson == null)
                return;

            CreativeNum = inJson.GetIntValue("player_creative_point");
            CrystalNum = inJson.GetIntValue("starreward");
            CoinNum = inJson.GetIntValue("coin");

            if (inJson.HasField("characters"))
            {
                JSONObject jsonChara = inJson["characters"];
                for (int i = 0; i < jsonChara.Count; ++i)
                {
                    BattleEndCharacterData t = JsonHelper.JSONObjectToObject<BattleEndCharacterData>(jsonChara[i]);
                    BattleEndCharData.Add(t);
                    if (t.character_id > 0)
                        CharList.Add(ManagerSave.Player.FindCharacter(t.character_id));
                }
            }
        }

        void ShowRewardPoint()
        {
            // Shows only rewards above zero and resets them so they can count up.
            if (CreativeNum > 0)
            {
                CreativeIcon.SetActive(true);
                CreativeIcon.ResetPoint();
            }
            if (CoinNum > 0)
            {
                CoinIcon.SetActive(true);
                CoinIcon.ResetPoint();
            }
            if (CrystalNum > 0)
            {
                CrystalIcon.SetActive(true);
                CrystalIcon.ResetPoint();
            }
        }

        void CompleteRewardPoint()
        {
            // Used on skip: shows each positive reward at its final value with no count-up.
            if (CreativeNum > 0)
            {
                CreativeIcon.SetActive(true);
                CreativeIcon.SetPoint(CreativeNum);
            }
            if (CoinNum > 0)
            {
                CoinIcon.SetActive(true);
                CoinIcon.SetPoint(CoinNum);
            }
            if (CrystalNum > 0)
            {
                CrystalIcon.SetActive(true);
                CrystalIcon.SetPoint(CrystalNum);
            }
        }

        /// <summary>
        /// 取得專精解鎖列表
        /// </summary>
        public List<int> GetTalentUnlockList()
        {
            // Checks each saved character for a talent unlocked between its current level and the
            // level in its result row. The row is found through FighterIcon at the same position,
            // so CharList and FighterIcon must list the same fighters in the same order.
            List<int> unlockList = new List<int>();
            for (int a = 0; a < CharList.Count; ++a)
            {
                bool bUnlock = CharList[a].AnyTalentUnlocked(
                    CharList[a].Level,
                    BattleEndCharData.Find(x => x.character_id == FighterIcon[a].GetFighterID()).character_level
                    );
                if (bUnlock)
                {
                    unlockList.Add(CharList[a].DataID);
                }
            }
            return unlockList;
        }

        void UpdateStarRewardSlider()
        {
            if (InitStarSlider)
                return;
            InitStarSlider = true;

            eBattleDifficulty diff = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            baseEvent CurEvent = ManagerData.GameData.GetEvent(ManagerTempInfo.Temp.NewBattleCache.EventID);

            // The slider only appears for battle events in which at least one star was earned.
            if (CurEvent.Kind == E_EventKind.Battle && TotalStar > 0)
            {
                int addCount = 0;
                int charterGetCount = 0;
                int charterAllCount = 0;
                UIHelper.SetActive(StarSlider, true);

                // 找出目前星星數
                int charIndex = Util.EventHelper.GetChapterIndex(CurEvent);
                Util.EventHelper.GetStarCount(charIndex, out charterGetCount, out charterAllCount, diff);


                for (int i = 0; i < TempStar.Length; ++i)
                {
                    if (TempStar[i] && !ManagerTempInfo.Temp.NewBattleCache.BattleStarArray[i])
                        addCount++;
                }

                // The chapter total is reduced by this battle's new stars so the slider starts
                // from the value before them. Example: 7 of 12 stars with 2 new starts the slider
                // at 5/12. It then tweens to 6/12 and 7/12, each over StarEffectTime, with the
                // second delayed by one StarEffectTime, and the label goes from 5 to 7.
                charterGetCount -= addCount;

                // 避免除0
                if (charterAllCount == 0)
                    charterAllCount = 1;

                StarSlider.value = 1.0f * charterGetCount / charterAllCount;
                UIHelper.SetText(CtartCount, charterGetCount.ToString());

                // 手番動畫
                if (addCount > 0)
                {
                    // The tweens and the final label are set inside the callback passed to
                    // EffectUI.Play, which is aimed from the first star's position.
                    EffectUI.Play(StarTrans[0].transform.position, () =>
                    {
                        for (int a = 0; a < addCount; ++a)
                        {
                            float curValue = 1.0f * (charterGetCount + a + 1) / charterAllCount;
                            DOTween.To(() => StarSlider.value, x => StarSlider.value = x, curValue, StarEffectTime).SetEase(Ease.Linear).SetDelay(a * StarEffectTime);
                        }
                        UIHelper.SetText(CtartCount, (charterGetCount + addCount).ToString());
                    });

                    // FB分享
                    if (!SystemSwitchHelper.IsLock(eSystemSwitchType.FacebookShare))
                    {
                        // 3星過關，且有FB
                        BattleFlag flag = ManagerSave.Flags.GetBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty);
                        // The share object needs a full-star flag for this battle and difficulty,
                        // a finished MainPart2 tutorial and a Facebook login. It is only reached
                        // when this battle added stars.
                        if (flag.IsFullStar && FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2) &&
                            Util.FaceBookHelpe.Instance.IsFaceBookLogin() && !SystemSwitchHelper.IsLock(eSystemSwitchType.FacebookShare))
                        {
                            UIHelper.SetActive(FacebookObject, true);
                        }

                    }
                }
            }
        }

        public void OnButtonFacebookClicked()
        {
            // Turns off the firework and star sparks before sharing, then starts a battle share
            // with an empty completion callback.
            UIAudioHelper.Play(eAudioType.Enter);
            UIHelper.SetActive(VFXFirework, false);
            for (int a = 0; a < StarVfxSpark.Length; ++a)
                UIHelper.SetActive(StarVfxSpark[a], false);

            Util.FaceBookHelpe.Instance.FaceBookShare(FaceBookHelpe.ShareType.Battle, this, () => { });
        }
    }
}
