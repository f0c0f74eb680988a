/*
 * Drives one selectable chest in a lottery or reward list. Reset returns the chest to its closed
 * state. PlayIntoBox waits, flies the preview icon into the closed box, slides the box back to its
 * recorded origin, and only then shows the price and enables the button. A click goes through
 * OnBoxClick to the callback set by SetCallback, and ShowOpen plays the reveal, swapping the
 * closed box for the open one and fading the gift back in. PlayEffect and DoScale serve lists
 * where icons appear from a point without the box animation.
 */
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GiftBox : MonoBehaviour
    {
        public Button OkButton;
        public GeneralIcon Icon;
        public StarUI GiftStar;
        public Text GiftName;
        public Text GiftCount;
        public EnumIcon GiftBg;

        public GameObject BoxClose;
        public GameObject BoxOpen;

        /// <summary>
        /// Delay in seconds before the preview icon starts flying into the box.
        /// </summary>
        public float WaitAndLook = 1;
        public float GiftFlyDuration = 1;
        public float BoxRecoveryDuration = 0.5f;
        public float BoxOpenDuration = 0.5f;

        public DOTweenAnimation OpenTween;

        public GameObject CrystalObj;
        public Text CrystalText;

        public FocusEffectUI EffectUI;

        Action<GiftBox> Callback;

        /// <summary>
        /// World position of BoxOpen, captured by Reset; the closed box slides back here after the
        /// preview flies in.
        /// </summary>
        Vector3 origiBoxPos;

        private void OnDestroy()
        {
            Callback = null;
        }

        public void Reset()
        {
            UIHelper.SetActive(BoxClose, true);
            UIHelper.SetActive(BoxOpen, false);
            ShowGift(true);
            SetCrystalActive(false);
            // A zero price makes the label show the free-draw text.
            SetCrystal(0);
            if (BoxOpen != null) { origiBoxPos = BoxOpen.transform.position; }
        }

        public void SetCallback(Action<GiftBox> inCallback)
        {
            Callback = inCallback;
        }

        public void SetGift(RewardInfo inData)
        {
            Icon.Refresh(new OwnerKindData(inData));
            // Counts of one or less show no label; a count of 5 shows "x5".
            if (inData.ChangeValue <= 1)
                UIHelper.SetText(GiftCount, string.Empty);
            else
                UIHelper.SetText(GiftCount, "x" + inData.ChangeValue);
        }

        public void ShowOpen()
        {
            SetButtonInteractive(false);

            ShowGift(false);
            SetCrystalActive(false);

            UIAudioHelper.Play(eAudioType.Chest);

            StartCoroutine(ProcessShowOpen());
        }

        private IEnumerator ProcessShowOpen()
        {
            if (BoxClose != null)
            {
                var boxTran = BoxClose.transform;
                // Scales the closed box to 0.8 and back; two yoyo loops of half BoxOpenDuration
                // each fill the wait below.
                boxTran.DOScale(0.8f, BoxOpenDuration / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad);
            }

            // A zero-length fade hides the name at once so it can fade in after the reveal.
            GiftName.DOFade(0f, 0f);

            yield return new WaitForSeconds(BoxOpenDuration);

            UIHelper.SetActive(BoxClose, false);
            UIHelper.SetActive(BoxOpen, true);
            ShowGift(true);
            ShowGiftBg(true);

            if (OpenTween != null)
            {
                // The opening tween restarts from zero scale at the local origin, so every reveal
                // plays from the same starting state.
                OpenTween.transform.localPosition = Vector3.zero;
                OpenTween.transform.localScale = Vector3.zero;
                OpenTween.DORestart();
            }

            GiftName.DOFade(1f, 0.3f).SetEase(Ease.OutSine);
        }

        public void PlayIntoBox()
        {
            SetButtonInteractive(false);
            // The background stays hidden during the preview; the reveal shows it again.
            ShowGiftBg(false);

            StartCoroutine(ProcessPlayInfoBox());
        }

        private IEnumerator ProcessPlayInfoBox()
        {
            yield return new WaitForSeconds(WaitAndLook);

            var trans = Icon.transform;
            // The icon moves to the closed box and shrinks to zero over the same duration, so it
            // vanishes as it arrives.
            trans.DOMove(BoxClose.transform.position, GiftFlyDuration).SetEase(Ease.InBack); //往下飛入
            trans.DOScale(0f, GiftFlyDuration).SetEase(Ease.InBack);

            // The extra quarter second lets the InBack ease finish before the box starts moving.
            yield return new WaitForSeconds(GiftFlyDuration + 0.25f);

            var boxTran = BoxClose.transform;
            // SetBoxPosition may have moved the closed box away; it now returns to the origin that
            // Reset recorded.
            boxTran.DOMove(origiBoxPos, BoxRecoveryDuration).SetEase(Ease.InOutCubic); // 回到原位

            yield return new WaitForSeconds(BoxRecoveryDuration);

            //show price
            yield return new WaitForSeconds(0.2f);
            // Only now can the box be clicked; with the default durations that is 1 + 1.25 + 0.5 +
            // 0.2 = 2.95 seconds after PlayIntoBox.
            SetCrystalActive(true);
            SetButtonInteractive(true);
        }

        public void SetBoxPosition(Vector3 inPos)
        {
            if (BoxClose != null)
            {
                BoxClose.transform.position = inPos;
            }
        }

        public void ShowGift(bool bShow)
        {
            UIHelper.SetActive(Icon, bShow);
        }

        public void ShowGiftBg(bool bShow)
        {
            UIHelper.SetEnable(GiftBg, bShow);
        }

        public void SetCrystalActive(bool bActive)
        {
            UIHelper.SetActive(CrystalObj, bActive);
        }

        public void SetCrystal(int Crystal)
        {
            if (Crystal <= 0)
                UIHelper.SetText(CrystalText, LocalizeManager.Instance.GetMessage("VictoryPanel_DrawFree"));
            else
            {
                // Shows the price over the current balance, so a price of 30 with 120 crystals
                // reads "30/120".
                string temp = string.Format("{0}/{1}", Crystal, ManagerSave.Player.PlayerCrystal);
                UIHelper.SetText(CrystalText, temp);
            }
        }

        private void SetButtonInteractive(bool bActive)
        {
            UIHelper.SetInteractable(OkButton, bActive);
        }

        public void OnBoxClick()
        {
            if (Callback != null)
            {
                Callback(this);
            }
        }

        public void DoScale(float inSize, float inDuration)
        {
            if (Icon != null)
            {
                Icon.transform.DOScale(inSize, inDuration).SetEase(Ease.OutBack);
            }
        }

        public void PlayEffect(Vector2 inFrom, Action inCallback)
        {
            if (EffectUI != null)
            {
                EffectUI.Play(inFrom, () =>
                {
                    // The icon returns to full size only when an effect was played; without
                    // EffectUI the callback runs and the icon keeps its current scale.
                    DoScale(1f, 0.5f);
                    if (inCallback != null) { inCallback(); }
                });
            }
            else if (inCallback != null)
            {
                inCallback();
            }
        }
    }
}
