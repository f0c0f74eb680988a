/*
 * Draws a level and experience bar from a single cumulative experience total. MakeInfo walks the
 * per-level requirements in ListExp and turns the total into a level, the experience within that
 * level and that level's requirement. The Set methods jump straight to the target and reset
 * OriginInfo. The Update methods run a coroutine that interpolates the total from Info to
 * TargetInfo over FixedUpdateSec, redraws every frame and then calls the callback. OriginInfo is
 * the baseline for the level-change text and the changed-bar images. ListExp must be supplied
 * through Init before use, or every total maps to level 1.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GlowClassBar : MonoBehaviour
    {
        #region Properties

        [Header("Text物件")]
        [Tooltip("顯示當前的Level")]
        public Text TextLevel;
        [Tooltip("顯示增加的Level")]
        public Text TextLevelAdd;
        [Tooltip("顯示最大Level")]
        public Text TextMaxLevel;
        [Tooltip("/")]
        public Text LabelLevelSlash;
        [Tooltip("顯示當前等級的Exp")]
        public Text TextExp;
        [Tooltip("顯示當前Exp/最大Exp")]
        public Text TextExpMaxExp;
        public bool ExpUseComma;

        [Header("Image物件")]
        [Tooltip("底板圖片")]
        public Image ImageBarBg;
        [Tooltip("Bar圖片")]
        public Image ImageBar;
        [Tooltip("變動BarBack圖片")]
        public Image ImageBarChangedBack;
        [Tooltip("變動BarFront圖片")]
        public Image ImageBarChangedFront;

        [Header("Tweener參數")]
        [Tooltip("Tweener Sacle")]
        public Vector3 TweenerSacle;
        [Tooltip("Tweener 時間")]
        public float TweenerDuration;
        [Tooltip("Tweener 模式")]
        public Ease TweenerEase;

        [Header("初始值(觀察用無須填值)")]
        public ClassLevelInfo OriginInfo;

        [Header("現有值(觀察用無須填值)")]
        public ClassLevelInfo Info;

        [Header("目標值(觀察用無須填值)")]
        public ClassLevelInfo TargetInfo;

        [Header("Exp表(觀察用無須填值)")]
        public List<int> ListExp;

        [Header("Update參數")]
        [Tooltip("Fixed Update Sec")]
        public float FixedUpdateSec = 1;

        /// <summary>
        /// Only one animation runs at a time; StopUpdate is called before each new start.
        /// </summary>
        private Coroutine _updateCoroutine;

        private Tweener _tweenerImageBg;
        private Tweener _tweenerLevelAdd;
        private Tweener _tweenerMaxLevel;

        /// <summary>
        /// The level drawn by the previous ShowInfo call, compared with the current level to decide
        /// whether to play the pulse tweens.
        /// </summary>
        private int _lastShowLevel;

        #endregion

        #region Public Function

        public void Init(List<int> inListExp)
        {
            ListExp = inListExp;
        }

        /// <summary>
        /// The added amount is applied to Info, so a call during an animation starts from the
        /// partly animated value, not from TargetInfo.
        /// </summary>
        public void SetAddExp(int inExp, bool inShowChanged = false)
        {
            SetAllExp(Info.AllExp + inExp, inShowChanged);
        }

        public void SetAllExp(int inAllExp, bool inShowChanged = false)
        {
            StopUpdate();
            // Info and OriginInfo both become the target, so no level difference or changed bar is
            // shown after a Set.
            TargetInfo = MakeInfo(inAllExp, ListExp);
            // 直接顯示最終結果
            Info = TargetInfo;
            OriginInfo = Info;
            ShowInfo(inShowChanged);
        }

        public void UpdateAddExp(int inExp, bool inShowChanged, Action inCallback = null)
        {
            UpdateAllExp(Info.AllExp + inExp, inShowChanged, inCallback);
        }

        public void UpdateAllExp(int inAllExp, bool inShowChanged, Action inCallback = null)
        {
            // OriginInfo is left unchanged, so differences shown during and after the animation
            // are measured from the last Set.
            TargetInfo = MakeInfo(inAllExp, ListExp);
            UpdateToTargetInfo(inShowChanged, inCallback);
        }

        public void ShowInfo(bool inShowChanged = false)
        {
            // 根據情況是否要顯示目前和原來的對應比較的差異
            UIHelper.SetActive(ImageBar, true);
            UIHelper.SetActive(ImageBarChangedBack, false);
            UIHelper.SetActive(ImageBarChangedBack, false);

            float iFill = 1f;
            // The fill is ShowExp / LevelMaxExp, for example 50 of 200 gives 0.25. A LevelMaxExp
            // of 0 or less leaves a full bar.
            if (Info.LevelMaxExp > 0)
            {
                int iLvMaxExp = Mathf.Clamp(Info.LevelMaxExp, 1, int.MaxValue);
                iFill = Info.ShowExp / (float)iLvMaxExp;
            }

            if (inShowChanged)
            {
                // In changed mode the plain bar shows only while the level equals the origin's and
                // the experience has not dropped. The back image shows a gain and the front image
                // a loss, and both use the same fill.
                UIHelper.SetActive(ImageBar, Info.Level == OriginInfo.Level && Info.AllExp >= OriginInfo.AllExp);
                UIHelper.SetActive(ImageBarChangedBack, Info.AllExp > OriginInfo.AllExp);
                UIHelper.SetActive(ImageBarChangedFront, Info.AllExp < OriginInfo.AllExp);
                ImageBarChangedBack.fillAmount = iFill;
                ImageBarChangedFront.fillAmount = iFill;
            }
            else
            {
                ImageBar.fillAmount = iFill;
                UIHelper.SetActive(ImageBar, true);
                UIHelper.SetActive(ImageBarChangedBack, false);
                UIHelper.SetActive(ImageBarChangedFront, false);
            }

            RefreshText(Info, inShowChanged);

            // The pulse tweens run only in changed mode, and only when the level differs from the
            // one drawn last time.
            if (inShowChanged && Info.Level != _lastShowLevel)
            {
                _tweenerImageBg = DoTween(ImageBarBg, _tweenerImageBg, TweenerSacle, TweenerDuration, TweenerEase);
                _tweenerLevelAdd = DoTween(TextLevelAdd, _tweenerLevelAdd, TweenerSacle, TweenerDuration, TweenerEase);
                _tweenerMaxLevel = DoTween(TextLevel, _tweenerMaxLevel, TweenerSacle, TweenerDuration, TweenerEase);
            }
            _lastShowLevel = Info.Level;
        }

        public void StopUpdate()
        {
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _updateCoroutine = null;
        }

        public void UpdateToTargetInfo(bool inShowChanged, Action inCallback)
        {
            StopUpdate();
            // The handle is kept so StopUpdate can cancel this run.
            _updateCoroutine = StartCoroutine(ProcessUpdate(inShowChanged, inCallback));
        }

        /// <summary>
        /// 增加純數值用參數
        /// </summary>
        public struct UpdateParam
        {
            public int Level;
            public int FromExp;
            public int ToExp;
            public int MaxExp;
            public bool IsLevelChanged;
        }

        #endregion

        #region Protected Function

        /// <summary>
        /// 等級值資訊
        /// </summary>
        [Serializable]
        public struct ClassLevelInfo
        {
            /// <summary>
            /// Index is the zero-based position in the exp table; LevelExp is the experience left
            /// over within Level; ShowExp is LevelExp clamped to 0 to LevelMaxExp; LevelMaxExp is
            /// the requirement for that level.
            /// </summary>
            public int Index;
            public int Level;
            public int LevelExp;
            public int AllExp;
            public int ShowExp;
            public int LevelMaxExp;

            public void Reset()
            {
                Index = 0;
                Level = 1;
                LevelExp = 0;
                AllExp = 0;
                ShowExp = 0;
                LevelMaxExp = 1;
            }

            public bool IsMax(int inMaxLevel)
            {
                // Max means at or past the given level count with the level's requirement filled.
                return Level >= inMaxLevel && LevelExp >= LevelMaxExp;
            }
        }

        protected IEnumerator ProcessUpdate(bool inShowChanged, Action inCallback)
        {
            // Linear interpolation of the total over scaled Time.time, truncated to an integer.
            // For example, 100 to 400 over 1 second is 250 at 0.5 seconds. If FixedUpdateSec is 0
            // or less, the loop is skipped and the target is drawn at once.
            int iStartExp = Info.AllExp;
            int iEndExp = TargetInfo.AllExp;
            if (FixedUpdateSec > 0)
            {
                var tStartTime = Time.time;
                var tEndTime = tStartTime + FixedUpdateSec;
                while (Time.time < tEndTime)
                {
                    float iRate = Mathf.Clamp((Time.time - tStartTime) / FixedUpdateSec, 0f, 1f);
                    int idNowExp = (int)Mathf.Lerp(iStartExp, iEndExp, iRate);
                    Info = MakeInfo(idNowExp, ListExp);
                    ShowInfo(inShowChanged);
                    // Waiting for the end of the frame gives one redraw per frame.
                    yield return new WaitForEndOfFrame();
                }
            }
            // Assigning TargetInfo directly means integer truncation during the loop cannot leave
            // the bar short of the target.
            Info = TargetInfo;
            ShowInfo(inShowChanged);
            if (inCallback != null)
            {
                inCallback();
            }
        }

        /// <summary>
        /// The level difference uses the Info and OriginInfo fields, not inInfo. For example, level
        /// 5 against an origin of 3 shows "+2", and a difference of -1 shows "-1" because the plain
        /// format keeps the minus sign. The text is shown only in changed mode with a non-zero
        /// difference and is force-colored when negative.
        /// </summary>
        protected void RefreshText(ClassLevelInfo inInfo, bool inShowLevelAdd = false)
        {
            // Level
            int iDvLv = Info.Level - OriginInfo.Level;
            UIHelper.SetText(TextLevelAdd, iDvLv != 0 ? string.Format(iDvLv > 0 ? "+{0}" : "{0}", iDvLv) : string.Empty);
            UIHelper.SetActive(TextLevelAdd, inShowLevelAdd && iDvLv != 0);
            UIHelper.SetForceColor(TextLevelAdd, iDvLv < 0);
            // The level cap is the number of entries in ListExp. At max, "Max" replaces the cap
            // number and the current level and slash are hidden.
            bool isMax = inInfo.IsMax(ListExp.Count);
            UIHelper.SetText(TextLevel, string.Format("{0}", inInfo.Level));
            UIHelper.SetForceColor(TextLevel, inShowLevelAdd && inInfo.Level > OriginInfo.Level);
            UIHelper.SetActive(TextLevel, !isMax);
            UIHelper.SetActive(LabelLevelSlash, !isMax);

            UIHelper.SetText(TextMaxLevel, isMax ? "Max" : string.Format("{0}", ListExp.Count));
            UIHelper.SetForceColor(TextMaxLevel, isMax);

            // Exp
            UIHelper.SetText(TextExp, string.Format(ExpUseComma ? "{0:N0}" : "{0}", inInfo.ShowExp));
            UIHelper.SetText(TextExpMaxExp, string.Format(ExpUseComma ? "{0:N0}/{1:N0}" : "{0}/{1}", inInfo.ShowExp, inInfo.LevelMaxExp));
            // Both experience texts are hidden when the level requirement is 0 or less.
            UIHelper.SetActive(TextExp, inInfo.LevelMaxExp > 0);
            UIHelper.SetActive(TextExpMaxExp, inInfo.LevelMaxExp > 0);
        }

        protected Tweener DoTween(MonoBehaviour inObject, Tweener inTweener, Vector3 inScale, float inDuration, Ease inEase)
        {
            // Any previous tween is stopped without jumping to its end, and the scale is reset to
            // 1 before the new tween, so repeated pulses start from scale 1 instead of
            // compounding.
            if (inTweener != null)
            {
                inTweener.Pause();
                inTweener.Kill(false);
            }
            if (inObject == null)
            {
                // Returns null when the target is missing, which also drops the reference to the
                // killed tween.
                return null;
            }
            inObject.transform.localScale = new Vector3(1f, 1f, 1f);
            // Scales to inScale, then two Yoyo loops play it back to the starting scale of 1.
            return DG.Tweening.ShortcutExtensions.DOScale(inObject.transform, inScale, inDuration)
                .SetEase(inEase)
                .SetLoops(2, LoopType.Yoyo);
        }

        #endregion

        #region Customer Function

        /// <summary>
        /// Example with the table 100, 200, 300: a total of 350 subtracts 100 and then 200, then
        /// stops at level 3 with 50 of 300. A total of 900 subtracts all three and ends at level 3
        /// with 300 of 300, which IsMax(3) reports as max. An empty or null table returns the Reset
        /// values (level 1, requirement 1) with only AllExp set.
        /// </summary>
        public ClassLevelInfo MakeInfo(int inAllExp, List<int> inListExp)
        {
            var iInfo = new ClassLevelInfo();
            iInfo.Reset();
            iInfo.AllExp = inAllExp;

            if (inListExp == null || inListExp.Count == 0)
            {
                return iInfo;
            }

            iInfo.LevelExp = inAllExp;

            for (int i = 0; i < inListExp.Count; ++i)
            {
                iInfo.LevelMaxExp = inListExp[i];
                iInfo.Index = i;
                iInfo.Level = i + 1;
                if (iInfo.LevelExp >= iInfo.LevelMaxExp)
                {
                    iInfo.LevelExp -= iInfo.LevelMaxExp;
                }
                else
                {
                    break;
                }
            }

            // A negative total stays below the first requirement and is shown as 0.
            iInfo.ShowExp = Mathf.Clamp(iInfo.LevelExp, 0, iInfo.LevelMaxExp);

            return iInfo;
        }

        /// <summary>
        /// The test helpers make sure a default table exists before calling the matching Set or
        /// Update method.
        /// </summary>
        public void TestSetValue(int inTargetExp, bool inShowChanged)
        {
            TestCheckListExp();
            SetAllExp(inTargetExp, inShowChanged);
        }

        public void TestUpdateValue(int inTargetExp, bool inShowChanged)
        {
            TestCheckListExp();
            UpdateAllExp(inTargetExp, inShowChanged, null);
        }

        public void TestUpdateAddValue(int inAddExp, bool inShowChanged)
        {
            TestCheckListExp();
            UpdateAddExp(inAddExp, inShowChanged, null);
        }

        public void TestCheckListExp()
        {
            // The default table is used only when none has been supplied.
            if (ListExp == null || ListExp.Count == 0)
            {
                ListExp = new List<int>()
                {
                    100, 200, 300, 400, 500, 0
                };
            }
        }

        #endregion
    }
}
