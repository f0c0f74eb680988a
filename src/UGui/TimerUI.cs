/*
 * Shows a countdown to EndTime as text and refreshes it every frame. Both the format and the color
 * depend on the time left: whole days at one day or more, then hours, minutes and seconds. Colors
 * are read from ColorSetting through the index fields. At zero the text is hidden and the callback
 * runs once. Update keeps calling Refresh, so changing EndTime brings the text back.
 */
using UnityEngine; 
using UnityEngine.UI;
using System;
using ZalviMex;

namespace UGui
{
    //
    // UI-Element
    //
    public class TimerUI : MonoBehaviour
    {
		public const string TimeFormat ="{0:00}:{1:00}:{2:00}";
		/// <summary>
		/// Skips argument 0, so the same hour, minute and second arguments print as mm:ss.
		/// </summary>
		public const string TimeFormatNoHour ="{1:00}:{2:00}";
        /// <summary>
        /// Day count followed by the localized day label.
        /// </summary>
        public const string DayFormat ="{0}{1}";
        

        public DateTime EndTime { get; protected set; }

        public Text TextTimer;
        
        public ETimerKeep Keep = ETimerKeep.Hour;
        public bool UseDay;
        public bool HideHour;

        public Color ColorDay { get { return ColorSetting.Instance.GetTextColor(ColorDayIndex); } }
        [TextColorMenu("")]
        public int ColorDayIndex;
        public Color ColorHour { get { return ColorSetting.Instance.GetTextColor(ColorHourIndex); } }
        [TextColorMenu("")]
        public int ColorHourIndex;
        public Color ColorMinute { get { return ColorSetting.Instance.GetTextColor(ColorMinuteIndex); } }
        [TextColorMenu("")]
        public int ColorMinuteIndex;
        public Color ColorSecond { get { return ColorSetting.Instance.GetTextColor(ColorSecondIndex); } }
        [TextColorMenu("")]
        public int ColorSecondIndex;

        /// <summary>
        /// Used until Start replaces it with the localized label.
        /// </summary>
        string StringDay = "d";
        Action _finishedCallback;

        void Start()
        {
            StringDay = LocalizeManager.Instance.GetMessage("Label_Day");
        }

        void Update()
        {
            Refresh();
        }

        public void Refresh()
        {
            int left = GetLeftSeconds();
            if (left <= 0)
            {
                UIHelper.SetActive(TextTimer, false);
                if (_finishedCallback != null)
                {
                    _finishedCallback();
                    _finishedCallback = null;
                }
            }
            else
            {
                UIHelper.SetActive(TextTimer, true);
                // For example, 3725 seconds gives hour 1, minute 2 and second 5, which prints
                // "01:02:05".
                int hour = left / 3600;
                int minute = (left / 60) % 60;
                int second = left % 60;
                // At 86400 seconds or more only whole days show: 90000 seconds gives 1 followed by
                // the label.
                if (left >= 60 * 60 * 24)
                {
                    int day = left / 86400;
                    UIHelper.SetColor(TextTimer, ColorDay);
                    UIHelper.SetText(TextTimer, string.Format(DayFormat, day, StringDay));
                }
                else if (left >= 3600)
                {
                    UIHelper.SetColor(TextTimer, ColorHour);
                    // The hour band always uses the full format and ignores HideHour.
                    UIHelper.SetText(TextTimer,string.Format(TimeFormat, hour, minute, second));
                }
                else if (left >= 60)
                {
                    UIHelper.SetColor(TextTimer, ColorMinute);
                    // With HideHour, 125 seconds prints "02:05"; the hour is 0 in this band.
                    UIHelper.SetText(TextTimer, string.Format(HideHour ? TimeFormatNoHour : TimeFormat, hour, minute, second));
                }
                else
                {
                    UIHelper.SetColor(TextTimer, ColorSecond);
                    UIHelper.SetText(TextTimer, string.Format(HideHour ? TimeFormatNoHour : TimeFormat, hour, minute, second));
                }
            }
        }

        public int GetLeftSeconds()
        {
            return (Util.DateTimeHelper.DateTimeNow >= EndTime) ? 0 : Mathf.CeilToInt((float)(EndTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds);
        }

        public void SetCountdownSeconds(float inSecond, Action inFinishedCallback = null)
        {
            EndTime = Util.DateTimeHelper.DateTimeNow.AddSeconds(inSecond);
            _finishedCallback = inFinishedCallback;
            Refresh();
        }

        public void SetCountdownDateTime(DateTime inDateTime, Action inFinishedCallback = null)
        {
            EndTime = inDateTime;
            _finishedCallback = inFinishedCallback;
            Refresh();
        }

        public void SetCountdownDateTime(string inDateTime, Action inFinishedCallback = null)
        {
            // The string is turned into a DateTime by DateTimeHelper.GetDateTime, then used as the
            // end time.
            SetCountdownDateTime(Util.DateTimeHelper.GetDateTime(inDateTime),inFinishedCallback);
        }

    }
}
