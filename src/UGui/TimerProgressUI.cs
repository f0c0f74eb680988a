/*
 * Fills an Image from the time left until EndTime and refreshes it every frame. Either set method
 * fixes the end time and the full-scale seconds, activates the object and draws at once. When time
 * runs out it runs the callback once and deactivates itself, which stops Update.
 */
using UnityEngine; 
using UnityEngine.UI;
using System;

namespace UGui
{
    //
    // UI-Element
    //
    public class TimerProgressUI : MonoBehaviour
    {
        public enum E_FillType
        {
            FillUp, Countdwon
        }
        public DateTime EndTime { get; protected set; }

        
        public Image ImageProgress;
        public E_FillType FillType = E_FillType.FillUp;

        /// <summary>
        /// Kept at 1 or more by both set methods, so the progress division never divides by zero.
        /// </summary>
        int MaxSeconds = 1;
        Action _finishedCallback;
        
        void Update()
        {
            Refresh();
        }
        
        public void Refresh()
        {
            int left = GetLeftSeconds();
            // For example, 30 seconds left of 120 gives 0.25, which FillUp turns into 0.75. More
            // time left than MaxSeconds clamps to 1.
            float progress = Mathf.Clamp((float)left / MaxSeconds, 0, 1);
            if (FillType == E_FillType.FillUp)
            {
                progress = 1 - progress;
            }
            if (ImageProgress != null)
            {
                ImageProgress.fillAmount = progress;
            }
            if (left <= 0)
            {
                if (_finishedCallback != null)
                {
                    _finishedCallback();
                    _finishedCallback = null;
                }
                // Once inactive, Update stops until a set method activates the object again.
                gameObject.SetActive(false);
            }
        }
        
        public int GetLeftSeconds()
        {
            // Rounds up, so 0.2 seconds left counts as 1, and 0 is returned only once EndTime is
            // reached.
            return (Util.DateTimeHelper.DateTimeNow >= EndTime) ? 0 : Mathf.CeilToInt((float)(EndTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds);
        }

        public void SetCountdownSeconds(float inSecond, int inMaxSeconds, Action inFinishedCallback = null)
        {
            MaxSeconds = Mathf.Clamp(inMaxSeconds, 1, int.MaxValue);
            EndTime = Util.DateTimeHelper.DateTimeNow.AddSeconds(inSecond);
            _finishedCallback = inFinishedCallback;
            gameObject.SetActive(true);
            Refresh();
        }

        public void SetCountdownDateTime(DateTime inDateTime, int inMaxSeconds, Action inFinishedCallback = null)
        {
            MaxSeconds = Mathf.Clamp(inMaxSeconds, 1, int.MaxValue);
            EndTime = inDateTime;
            _finishedCallback = inFinishedCallback;
            gameObject.SetActive(true);
            Refresh();
        }
    }
}
