using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Texts that float up and go; the texts are copies of TextPrefab, kept for reuse.
    /// </summary>
    public class FloatTextCache : MonoBehaviour
    {
        public Text TextPrefab;
        public Vector3 FloatMove = new Vector3(0f, 50f, 0f);
        public float Duration = 1f;

        private readonly List<Text> _texts = new List<Text>();

        public Text ShowText(string inText)
        {
            return ShowText(inText, TextPrefab.color);
        }

        public Text ShowText(string inText, Color inColor)
        {
            // Any inactive text is reused. A text goes inactive when its move finishes, so the
            // pool only grows to the number of texts floating at once.
            Text text = _texts.Find(x => !x.gameObject.activeSelf);
            if (text == null)
            {
                text = Instantiate(TextPrefab, transform, false);
                _texts.Add(text);
            }
            text.gameObject.SetActive(true);
            text.text = inText;
            text.color = inColor;
            // Reset to the origin, because a reused text was left at FloatMove.
            text.transform.localPosition = Vector3.zero;
            text.transform.DOLocalMove(FloatMove, Duration).OnComplete(() => text.gameObject.SetActive(false));
            return text;
        }

        /// <summary>
        /// A gained amount, with the icon of its kind when the text has one.
        /// </summary>
        public void ShowNumber(int inNumber, int inType)
        {
            // The "+0;-0" format gives 5 → "+5" and -3 → "-3". Zero takes the first section, so it
            // shows "+0".
            Text text = ShowText(inNumber.ToString("+0;-0"));
            UIHelper.SetEnum(text.GetComponentInChildren<EnumIcon>(), inType);
        }
    }
}
