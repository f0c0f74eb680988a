/*
 * Runs a fighter's victory display. Setup walks the fighter to the on-screen anchor and switches
 * it to its win animation. ShowExp then animates the experience bar level by level until the
 * gained experience is spent. Setup must run first, because ShowExp reads the fighter, its saved
 * character and its class data set there. OnFinishShowExp skips the animation and jumps to the
 * server's final level and experience. Both paths end in OnCompleteShowExp, which shows the
 * level-up text and fires the caller's callback once.
 */
using DG.Tweening;
using DG.Tweening.Core;
using ZalviMex;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class VictoryFighterIcon : MonoBehaviour
    {
        /// <summary>
        /// LabelFormat.
        /// </summary>
        public static readonly string LvFormat = "Lv .{0}";

        /// <summary>
        /// LabelFormat.
        /// </summary>
        public static readonly string ExpFormat = "(EXP +{0})";

        /// <summary>
        /// 每一等待時間
        /// </summary>
        public static readonly float WaitExpTime = 0.5f;

        public static readonly string SkillFormatKey = "BattleVictoryPanel_LearnSkill";

        public RectTransform LocateTran;
        public Text LvText;
        public Text ExpText;
        public Image ExpFrame;
        public Image ExpBar;

        public ParticleSystem LvUpLight;
        public ParticleSystem LvUpVfx;

        public CanvasGroup LevelUpCanvas;
        public Text SkillText;
        public Transform LvUpTextTran;

        Action Callback;
        ZalviMex.FighterCommander TempFighter;
        unitCharacter CharacterData;
        BattleEndCharacterData ExpData;
        /// <summary>
        /// Class data for the level currently being filled; its Exp is the experience needed to
        /// pass that level.
        /// </summary>
        baseClassList mTempClass;
        int mPlusExp; // 增加經驗量
        int mTempLevel; // 角色level
        int mTempExp; // 角色exp
        int mOriginalLv; //紀錄換level
        /// <summary>
        /// Id of the running bar tween, used to kill it when the animation is skipped.
        /// </summary>
        object tweenObj;
        Coroutine tempEnum;

        private void OnDestroy()
        {
            Callback = null;
            TempFighter = null;
            CharacterData = null;
            tweenObj = null;
            tempEnum = null;
        }

        /// <summary>
        /// 設定角色進場動畫。
        /// </summary>
        /// <param name="inFighter">角色。</param>
        /// <param name="inDuration">秒數。</param>
        public void Setup(ZalviMex.FighterCommander inFighter, float inDuration)
        {
            Reset();

            TempFighter = inFighter;

            Vector3 point = LocateTran.position;
            // Sets the depth used when converting the anchor's canvas position to a world point
            // for the fighter.
            point.z = 20;

            Vector3 locatePos = CanvasControl.Instance.CanvasPointToWorld(Camera.main, point);
            inFighter.GetTransform().DOMove(locatePos, inDuration).SetEase(Ease.InOutSine).SetAutoKill();
            inFighter.PlaySpecifyAnimation(E_Anim.Run, true);

            // Fires after the same duration as the move, so the fighter switches to its win
            // animation as it arrives.
            Invoke("OnCompleteRunning", inDuration);

            // The saved character is looked up by the fighter's DataID; if none is found,
            // mTempClass stays unset.
            CharacterData = ManagerSave.Player.FindCharacter(GetFighterID());
            if (CharacterData != null)
            {
                mTempClass = ManagerData.GameData.GetClass(CharacterData.GrowClass, TempFighter.BaseInfo.Level);
            }
        }

        /// <summary>
        /// 秀角色經驗值。
        /// </summary>
        /// <param name="inData">目前經驗，到達level，應給exp。</param>
        /// <param name="inCallback">結束時回呼。</param>
        public void ShowExp(BattleEndCharacterData inData, Action inCallback)
        {
            ExpData = inData;
            Callback = inCallback;

            SetLv(TempFighter.BaseInfo.Level);
            UIHelper.SetActive(LvText, true);

            // Gained experience is the server's total minus the saved total; for example, 1270 and
            // 1150 give 120.
            mPlusExp = inData.character_allexp - CharacterData.TotalExp;
            SetPlusExp(mPlusExp);
            UIHelper.SetActive(ExpText, true);

            UIHelper.SetActive(ExpFrame, true);
            UIHelper.SetActive(ExpBar, true);

            mTempLevel = mOriginalLv = TempFighter.BaseInfo.Level;
            mTempExp = CharacterData.Exp;
            // The fill is current experience over the level's requirement, so 150 of 200 gives
            // 0.75; a requirement of zero or less uses the raw experience, clamped to 0..1.
            float hp = mTempClass.Exp <= 0 ? mTempExp / 1f : (float)mTempExp / (float)mTempClass.Exp;
            hp = Mathf.Clamp01(hp);
            // A full bar is drawn as empty.
            UIHelper.SetFillAmount(ExpBar, hp == 1 ? 0 : hp);

            tempEnum = StartCoroutine(ProcessShowExp());
        }

        private IEnumerator ProcessShowExp()
        {
            // When no experience was gained or no saved character was found, there is nothing to
            // animate, so it completes at once.
            if (mPlusExp <= 0 || CharacterData == null)
            {
                OnCompleteShowExp();
                yield break;
            }

            yield return new WaitForSeconds(0.2f);

            // Each pass fills at most one level, and experience left over at the maximum level is
            // not shown. Example: at level 3 with a requirement of 200, 150 exp and a gain of 120,
            // the pass fills to 200 with 70 left, moves to level 4, and the next pass adds 70
            // toward level 4.
            while (mPlusExp > 0 && mTempLevel < CharacterData.MaxLevel)
            {
                // 先取得logic。
                bool bLevelUp = false;
                mTempClass = ManagerData.GameData.GetClass(CharacterData.GrowClass, mTempLevel);

                // 略過number效果，直接計算並且秀上去。
                if (mTempExp + mPlusExp >= mTempClass.Exp)
                {
                    bLevelUp = true;
                    // Only the part needed to reach the requirement is consumed; the rest carries
                    // over to the next level.
                    mPlusExp = mPlusExp - (mTempClass.Exp - mTempExp);
                    mTempExp = mTempClass.Exp;
                }
                else
                {
                    // 直接加
                    mTempExp = mTempExp + mPlusExp;
                    mPlusExp = 0;
                }

                float expRate = mTempClass.Exp <= 0 ? mTempExp / 1f : (float)mTempExp / (float)mTempClass.Exp;
                expRate = Mathf.Clamp01(expRate);

                // 做進度條。
                TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> toTweener =
                    DOTween.To(
                        () => ExpBar.fillAmount,
                        (x) => ExpBar.fillAmount = x,
                        expRate,
                        WaitExpTime
                        ).SetEase(Ease.Linear);

                // Tagged with this component as its id and stored so OnFinishShowExp can kill it.
                tweenObj = toTweener.SetId(this).id;

                // 等待動畫表演完。
                yield return new WaitForSeconds(WaitExpTime);

                // 等暫停效果播放完之後，做等級上升效果。
                if (bLevelUp)
                {
                    // After a level-up, both the bar and the experience restart from zero for the
                    // new level.
                    UIHelper.SetFillAmount(ExpBar, 0);
                    mTempExp = 0;
                    mTempLevel++;

                    PlayLvUp();

                    SetLv(mTempLevel);

                    // Waits a frame so the emptied bar is drawn before the next level's tween
                    // starts.
                    yield return new WaitForEndOfFrame();
                }
            }

            OnCompleteShowExp();
        }

        private void OnCompleteShowExp()
        {
            PlayLeanSkill();

            if (Callback != null)
            {
                Callback();
                // Cleared so the callback fires only once, even if both the coroutine and a skip
                // reach completion.
                Callback = null;
            }
        }

        public void OnFinishShowExp()
        {
            if (tempEnum != null)
            {
                // Stops the stepwise animation and its current tween before jumping to the final
                // values.
                StopCoroutine(tempEnum);
            }

            DOTween.Kill(tweenObj);

            // Needs ExpData from ShowExp. It uses the server's final level and in-level
            // experience, so 70 of 300 gives a fill of about 0.23.
            mTempClass = ManagerData.GameData.GetClass(CharacterData.GrowClass, ExpData.character_level);

            float expExp = ExpData.character_exp;
            float expRate = mTempClass.Exp <= 0 ? expExp / 1f : expExp / mTempClass.Exp;

            // 做進度條。
            DOTween.To(
                () => ExpBar.fillAmount,
                (x) => ExpBar.fillAmount = x,
                expRate,
                WaitExpTime / 3).SetEase(Ease.Linear);

            // The level-up effect plays only when the final level is above the level the fighter
            // had when the display started.
            if (ExpData.character_level > TempFighter.BaseInfo.Level)
            {
                PlayLvUp();
            }

            SetLv(ExpData.character_level);

            OnCompleteShowExp();
        }

        private void OnCompleteRunning()
        {
            if (TempFighter != null)
            {
                TempFighter.PlaySpecifyAnimation(E_Anim.Win, true, Camera.main.transform.position);
            }
        }

        public void SetLv(int inLv)
        {
            UIHelper.SetText(LvText, string.Format(LvFormat, inLv));
        }

        public void SetPlusExp(int inExp)
        {
            // Negative gains display as zero, so -5 shows "(EXP +0)".
            inExp = Mathf.Clamp(inExp, 0, inExp);
            UIHelper.SetText(ExpText, string.Format(ExpFormat, inExp));
        }

        private void PlayLvUp()
        {
            UIAudioHelper.Play(eAudioType.LevelUp);

            if (LvUpLight != null)
            {
                LvUpLight.Play();
            }

            if (LvUpVfx != null)
            {
                LvUpVfx.Play();
            }
        }

        private void PlayLeanSkill()
        {
            int newLv = ExpData.character_level;
            // Nothing is shown unless the final level is above the starting level.
            if (newLv <= mOriginalLv)
                return;

            UIHelper.SetActive(LevelUpCanvas, true);

            bool bHaveSkill = false;
            var skillList = CharacterData.TalentsLevel;
            foreach (int iSkillLv in skillList)
            {
                // A talent unlock level counts if it lies above the starting level and at or below
                // the final one. Going from 4 to 6, levels 5 and 6 count but 4 does not.
                if (mOriginalLv < iSkillLv && iSkillLv <= newLv)
                {
                    bHaveSkill = true;
                    break;
                }
            }

            if (LvUpTextTran != null)
            {
                // The text fades in from transparent while it rises 15 units from its local origin
                // over WaitExpTime.
                LevelUpCanvas.alpha = 0.0f;
                LevelUpCanvas.DOFade(1.0f, WaitExpTime).SetEase(Ease.OutQuad);
                LvUpTextTran.localPosition = Vector3.zero;
                LvUpTextTran.DOLocalMoveY(15, WaitExpTime).SetEase(Ease.Linear).SetRelative();
                UIHelper.SetText(SkillText, bHaveSkill ? LocalizeManager.Instance.GetMessage(SkillFormatKey) : string.Empty);
            }
        }

        public void StopLvVfx()
        {
            UIHelper.SetActive(LvUpLight, false);
            UIHelper.SetActive(LvUpVfx, false);
        }

        private void Reset()
        {
            UIHelper.SetActive(LvText, false);
            UIHelper.SetActive(ExpText, false);
            UIHelper.SetActive(ExpFrame, false);
            UIHelper.SetActive(ExpBar, false);

            UIHelper.SetActive(LevelUpCanvas, false);
        }

        public int GetFighterID()
        {
            if (TempFighter == null)
            {
                // Zero means no fighter has been set up yet.
                return 0;
            }
            return TempFighter.BaseInfo.DataID;
        }
    }
}
