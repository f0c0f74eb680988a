/*
 * Draws a progress bar by setting Mask's width to the value/max share of Bar's width, and can also
 * write the numbers into ProgressText. Setting Value or MaxValue, or calling SetProgress, redraws
 * at once, while Start draws only if nothing has done so yet. ExecuteInEditMode makes it run in
 * the editor too.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    [ExecuteInEditMode]
    public class ProgressBarUI : MonoBehaviour
    {
        public Image Background;
        public Image Mask;
        public Image Bar;
        public Text ProgressText;

        public string ProgressFormat = "{0}/{1}";
        /// <summary>
        /// When true, the value may exceed the max; the text shows the raw value but the fill stops
        /// at full.
        /// </summary>
        public bool AllowOverMaxValue = false;

        private float _defaultWidth = 0;
        private bool _initialized = false;
        private bool _showProgressText = false;


        public bool ShowProgeressText
        {
            get { return ProgressText != null && ProgressText.gameObject.activeSelf; }
            set
            {
                if (ProgressText == null)
                    return;
                ProgressText.gameObject.SetActive(value);
            }
        }

        private int _maxValue = 0;
        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                SetProgress(_value, _maxValue);
            }
        }

        private int _value = 0;
        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                SetProgress(_value, _maxValue);
            }
        }


        void Awake()
        {
            _defaultWidth = Bar.rectTransform.GetWidth();
        }

        void Start()
        {
            if (_initialized == false)
                SetProgress(_value, _maxValue);
        }

        public void SetProgress(float inValue, float inMaxValue)
        {
            // Float input is truncated toward zero, e.g. 2.9 becomes 2.
            SetProgress((int)inValue, (int)inMaxValue);
        }

        public void SetProgress(int inValue, int inMaxValue)
        {
            // Re-read on every call, so a resized Bar is picked up.
            _defaultWidth = Bar.rectTransform.GetWidth();
            _initialized = true;
            _maxValue = inMaxValue;
            // Example: value 15 with max 10 stores 10; with AllowOverMaxValue it stays 15.
            _value = (!AllowOverMaxValue) ? Mathf.Clamp(inValue, 0, _maxValue) : inValue;
            // A zero max empties the mask and leaves ProgressText unchanged.
            if (_maxValue == 0)
                Mask.rectTransform.SetWidth(0);
            else
            {
                // Example: value 3, max 12 and a Bar width of 200 give a mask width of 50.
                var _width = Mathf.Min(1f, (float)_value / (float)_maxValue) * _defaultWidth;
                Mask.rectTransform.SetWidth(_width);
                if (ProgressText != null)
                    ProgressText.text = string.Format(ProgressFormat, _value, MaxValue);
            }
        }
    }
}
