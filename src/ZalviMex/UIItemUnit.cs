/*
 * One battle item slot: it shows the icon, the count and a cooldown mask, plus an optional short
 * hint, a timed message, and tap and usable effects. Every optional UI reference is null-checked
 * before use, except in HideText, which runs only after PlayText has found MessageText. The hint
 * opens after a delay, and only while hints are enabled. The usable effect shows only when the
 * item is usable and particles are allowed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ZalviMex
{
    /// <summary>
    /// 戰鬥道具欄的一格: 圖示, 數量, 冷卻遮罩, 簡易說明與點擊特效
    /// </summary>
    public class UIItemUnit : MonoBehaviour
    {
        public Image ItemImage;
        public Image BackImage;
        public Image MaskImage;         //冷卻遮罩 (fillAmount 為剩餘冷卻)
        public Image ButtonImage;
        public Text CountText;
        public GameObject SimpleHintObject;
        public Text SimpleHintText;
        public Text MessageText;
        public GameObject TapVfx;
        public GameObject UseableVfx;   //有可用目標時的提示特效

        bool bHintEnable = true;
        bool bUseable;
        bool bParticleActive = true;

        public Transform GetTransform() { return transform; }

        public void ActiveUnit(bool bActive)
        {
            gameObject.SetActive(bActive);
        }

        public void ShowItem(bool bShow)
        {
            if (ItemImage != null)
                ItemImage.enabled = bShow;
        }

        public void SetCount(int inCount)
        {
            if (CountText != null)
                CountText.text = inCount.ToString();
        }

        /// <summary>
        /// The mask shows the remaining share. With inNow 3 and inTotal 10 the fill is 1 - 0.3 =
        /// 0.7. A total of 0 or less clears the mask rather than dividing.
        /// </summary>
        public void SetCD(float inNow, float inTotal)
        {
            if (MaskImage != null)
                MaskImage.fillAmount = inTotal > 0f ? 1f - Mathf.Clamp01(inNow / inTotal) : 0f;
        }

        public void SetMaskFillAmount(float inNow, float inTotal)
        {
            // This fills the other way from SetCD: inNow 3 of 10 gives 0.3.
            if (MaskImage != null)
                MaskImage.fillAmount = Mathf.Clamp01(inNow / inTotal);
        }

        public void SetCdColor(Color inColor)
        {
            if (MaskImage != null)
                MaskImage.color = inColor;
        }

        public void SetSimpleHintText(string inText)
        {
            if (SimpleHintText != null)
                SimpleHintText.text = inText;
        }

        public void SimpleHintEnable(bool bEnable)
        {
            // Turning hints off also cancels a pending delayed open and hides the hint at once.
            bHintEnable = bEnable;
            if (!bEnable)
                ShowSimpleHint(false, 0f);
        }

        public void ShowSimpleHint(bool bShow, float inDelay)
        {
            // Cancelling first means repeated calls restart the delay rather than stacking. Invoke
            // relies on the exact method name.
            CancelInvoke("OpenSimpleHint");
            if (bShow && bHintEnable)
                Invoke("OpenSimpleHint", inDelay);
            else if (SimpleHintObject != null)
                SimpleHintObject.SetActive(false);
        }

        void OpenSimpleHint()
        {
            if (SimpleHintObject != null)
                SimpleHintObject.SetActive(true);
        }

        public bool IsSimpleHintShowing()
        {
            return SimpleHintObject != null && SimpleHintObject.activeSelf;
        }

        public void PlayText(string inText, float inTime)
        {
            if (MessageText == null)
                return;
            MessageText.text = inText;
            MessageText.gameObject.SetActive(true);
            // Restarting the timer keeps a new message up for its full inTime, so an earlier timer
            // cannot cut it short.
            CancelInvoke("HideText");
            Invoke("HideText", inTime);
        }

        void HideText()
        {
            MessageText.gameObject.SetActive(false);
        }

        public void PlayPunch()
        {
            // A DOTween punch: a 10-unit horizontal shake over 0.3 seconds that returns to the
            // start position.
            transform.DOPunchPosition(new Vector3(10f, 0f, 0f), 0.3f);
        }

        public void PlayClick(bool bDown)
        {
            transform.localScale = Vector3.one * (bDown ? 0.9f : 1f);
        }

        public void PlayTapVfx()
        {
            if (TapVfx == null)
                return;
            // Switching it off and then on re-triggers the effect even when it is already showing.
            TapVfx.SetActive(false);
            TapVfx.SetActive(true);
        }

        public void PlayUseableVfx(bool bPlay)
        {
            bUseable = bPlay;
            RefreshUseableVfx();
        }

        public void SetUseParticleActive(bool bActive)
        {
            bParticleActive = bActive;
            RefreshUseableVfx();
        }

        /// <summary>
        /// The only writer of UseableVfx, so the two setters can change their flags in any order.
        /// </summary>
        void RefreshUseableVfx()
        {
            if (UseableVfx != null)
                UseableVfx.SetActive(bUseable && bParticleActive);
        }
    }
}
