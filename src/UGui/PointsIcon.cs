/*
 * Shows a point value either as a counting animation through CountNumberUI or, when none is
 * assigned, as plain text. SetPoint with a duration also pulses the text, and ResetPoint returns
 * the display to zero by the same two routes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PointsIcon : MonoBehaviour
    {
        public Image PointImage;
        public Text PointText;

        public CountNumberUI CountUI;
        public float CountTime = 1f;

        public void SetActive(bool bShow)
        {
            gameObject.SetActive(bShow);
        }

        public void SetPoint(int inValue, float inDuration)
        {
            SetPoint(inValue);
            // Scales the text to 1.2 and back; two yoyo loops of half the duration take the whole
            // duration.
            PointText.transform.DOScale(1.2f, inDuration / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);
        }

        public void SetPoint(int inValue)
        {
            if (CountUI != null)
            {
                CountUI.UpdateNumber(inValue, CountTime);
            }
            else
            {
                UIHelper.SetText(PointText, inValue.ToString());
            }
        }

        public void ResetPoint()
        {
            if (CountUI != null)
            {
                CountUI.SetNumber(0);
            }
            else
            {
                UIHelper.SetText(PointText, "0");
            }
        }

        public void ShowIcon(bool bShow)
        {
            UIHelper.SetActive(PointImage, bShow);
            UIHelper.SetActive(PointText, bShow);
        }
    }
}
