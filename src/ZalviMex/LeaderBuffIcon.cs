/*
 * Shows the icon for one leader skill. Init loads the image, either from Resources by the data's
 * icon name or from the EnumIconManual by skill type. It hides the image and text at once, and
 * deactivates the object when no image exists. Show fades the image and text with DOTween,
 * independent of time scale. UpdateData formats the number by amount type and, when it changes,
 * plays a scale pulse and an optional VFX. ItsValue keeps the last number shown; AddData adds to
 * it and UpdateData compares against it.
 */
using DG.Tweening;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
    /// <summary>
    /// Leader Skill Icon
    /// </summary>
    public class LeaderBuffIcon : MonoBehaviour
    {
        public EnumIconManual Icon;                    //技能ICON(舊版使用)圖片
        public Image MyImage;                        //技能ICON圖片
        public Text MyText;                          //技能數值

        public ParticleSystem UpdateVfx;             //技能數值更新時的VFX

        public LeaderSkillInfoUI InfoUi;             //點擊技能ICON時會顯示的說明
        public EnumColor TextEnumColor;              //技能數值使用之 顏色(王冠) Enum
        public CanvasGroupFade HintFade;             //點擊技能ICON時會顯示的說明

        private eLeaderSkill eType;                  //技能類型
        /// <summary>
        /// False when no image was found; UpdateData then does nothing and Show refuses to show.
        /// </summary>
        private bool bEnable;                        //是否取到技能ICON圖片

        private Tweener ImageTween;                  //ICON透明度改用Tween
        private Tweener TextTween;                   //數值透明度改用Tween
        private Tweener ScaleTween;                  //數值改變時的縮放Tween

        /// <summary>
        /// Reset to 0 by Init, so a first update of 0 changes the text but skips the pulse.
        /// </summary>
        private int ItsValue;                        //記錄數值改變用值

        public eLeaderSkill SkillType { get { return eType; } }

        void OnDestroy()
        {
            ImageTween = null;
            TextTween = null;
            ScaleTween = null;
        }

        /// <summary>
        /// 初始化技能ICON用貼圖
        /// </summary>
        /// <param name="inData"></param>
        public void Init(LeaderSkillData inData)
        {
            // The icon name is appended to the path from ManagerInfo; a missing sprite leaves
            // eType unchanged and the object inactive.
            Sprite tSpr = Resources.Load<Sprite>(ManagerInfo.LeaderIconPath + inData.Icon);
            bEnable = tSpr != null;
            ItsValue = 0;

            if (bEnable)
            {
                eType = inData.eType;
                MyImage.sprite = tSpr;
                UIHelper.SetText(MyText, string.Empty);
                // The amount type's integer value selects the text's colour entry.
                UIHelper.SetEnum(TextEnumColor, (int)inData.eAmount);

                // A zero duration hides the image and text at once, so the icon starts invisible
                // even though its object is active.
                Show(false, 0f);

                if (InfoUi != null)
                {
                    InfoUi.Refresh(inData);
                }
            }

            UIHelper.SetActive(gameObject, bEnable);
        }

        /// <summary>
        /// 初始化技能ICON用貼圖(ICON是舊版使用)
        /// </summary>
        /// <param name="inType"></param>
        public void Init(eLeaderSkill inType, bool bClear = true)
        {
            // The older path uses the skill type's integer to index the manual icon set and fixes
            // the text colour at entry 1.
            bEnable = Icon.IsIconExist((int)inType);
            ItsValue = 0;

            if (bEnable)
            {
                eType = inType;
                Icon.SetImage((int)inType);
                UIHelper.SetText(MyText, string.Empty);
                UIHelper.SetEnum(TextEnumColor,1);

                Show(false, 0f);

                if (InfoUi != null)
                {
                    InfoUi.Refresh(bClear);
                }
            }

            UIHelper.SetActive(gameObject, bEnable);
        }

        /// <summary>
        /// 技能ICON顯示
        /// </summary>
        /// <param name="bShow"></param>
        /// <param name="duration"></param>
        public void Show(bool bShow, float duration)
        {
            // Hiding is allowed even without an image, so an icon can always be faded out.
            if (bShow && !bEnable)
            {
                return;
            }

            // Completing the previous fades snaps them to their end values, so the new fade starts
            // from a settled alpha rather than running alongside the old one.
            DOTween.Complete(ImageTween);
            DOTween.Complete(TextTween);

            // SetUpdate(true) makes the fades ignore Time.timeScale, so they still play while the
            // game is paused or sped up.
            float tTarget = bShow ? 1f : 0f;
            //Hide的時候，徹底消失
            ImageTween = MyImage.DOFade(tTarget, duration).SetEase(Ease.OutSine).SetAutoKill().SetUpdate(true);
            TextTween = MyText.DOFade(tTarget, duration).SetEase(Ease.OutSine).SetAutoKill().SetUpdate(true);
        }

        /// <summary>
        /// 技能數值累加用
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="inType"></param>
        public void AddData(int inValue, E_Skill_Amount inType = E_Skill_Amount.Percent)
        {
            // Adds to the running total; three calls of 5 show "+15%" with the default Percent
            // type. ItsValue already equals the new total when UpdateData compares it, so the text
            // changes without the pulse.
            ItsValue += inValue;
            UpdateData(ItsValue, inType);
        }

        /// <summary>
        /// 技能數值改變
        /// </summary>
        /// <param name="inNumber"></param>
        /// <param name="inType"></param>
        public void UpdateData(int inNumber, E_Skill_Amount inType = E_Skill_Amount.Percent, int inPara = 0)
        {
            if (!bEnable)
            {
                return;
            }

            // Text by amount type, for 15: Percent "+15%", Fraction "15/5" with inPara 5 as the
            // denominator, Second "15s" or "--s" for 0, None empty, and Unit or any other type
            // "15%".
            switch (inType)
            {
                case E_Skill_Amount.Percent:        //百分比
                    {
                        UIHelper.SetText(MyText, string.Format("+{0}%", inNumber));
                    } break;
                case E_Skill_Amount.Fraction:       //分數形式
                    {
                        UIHelper.SetText(MyText, string.Format("{0}/{1}", inNumber, inPara));
                    } break;
                case E_Skill_Amount.Second:         //秒數
                    {
                        UIHelper.SetText(MyText, string.Format("{0}s", inNumber == 0 ? "--" : inNumber.ToString()));
                    } break;
                case E_Skill_Amount.None:           //不顯示數值
                    {
                        UIHelper.SetText(MyText, string.Empty);
                    } break;
                case E_Skill_Amount.Unit:
                default:
                    {
                        UIHelper.SetText(MyText, string.Format("{0}%", inNumber));  //單位數值
                    } break;
            }

            // The text is always rewritten, but the pulse and VFX run only when the number differs
            // from the last one.
            if (inNumber == ItsValue)
            {
                return;
            }
            ItsValue = inNumber;

            //數字的放大縮小
            if (ScaleTween != null)
            {
                // The running pulse is completed and killed and the scale reset to 1, so rapid
                // updates do not grow the scale on top of a pulse already in progress.
                ScaleTween.Complete();
                DOTween.Kill(ScaleTween, false);
            }
            MyText.transform.localScale = Vector3.one;

            // Scales to 1.2 over 0.3 s, then yoyos back once, for a 0.6 s pulse.
            ScaleTween = MyText.transform.DOScale(1.2f, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);

            if (UpdateVfx != null)
            {
                UpdateVfx.Play();
            }
        }

        /// <summary>
        /// ICON被點擊時顯示說明
        /// </summary>
        public void OnEnterIcon()
        {
            // Entering activates InfoUi, while exiting only fades HintFade; the two are separate
            // fields.
            UIHelper.SetActive(InfoUi, true);
        }

        /// <summary>
        /// 離開(取消)點擊的時候隱藏說明
        /// </summary>
        public void OnExitIcon()
        {
            if (HintFade != null)
            {
                HintFade.Hide();
            }
        }

        /// <summary>
        /// Unity UI的ClickEvent
        /// </summary>
        public void OnIconClicked()
        {
            if (HintFade != null)
            {//顯示tips用panel
                HintFade.Show();
            }
        }
    }
}
