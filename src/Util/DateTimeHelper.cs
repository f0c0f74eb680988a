/*
 * Converts between clock times, epoch milliseconds and display strings, all shifted by a server
 * offset. Setting ServerTime stores its difference from the local clock, and the getters add that
 * difference to DateTime.Now or UtcNow. GetLocalTime adds eight more hours to UTC, and the date,
 * weekday and next-date helpers read it. Duration and last-login texts take their unit labels from
 * LocalizeManager.
 */
using System;
using Util;

namespace Util
{
    public class DateTimeHelper
    {
        /// <summary>
        /// In custom formats '/' and ':' become the current culture's date and time separators, so
        /// the output can differ by culture.
        /// </summary>
        public const string DateFormate = "yyyy/MM/dd";
        public const string TimeFormate = "HH:mm";
        public const string DateTimeFormate = "yyyy/MM/dd HH:mm:ss";
        public const string PresentDateTimeFormate = "yyyy/MM/dd HH:mm";

        /// <summary>
        /// Epoch origin for millisecond conversions, and the value returned for empty or unparsable
        /// input; its Kind is Unspecified.
        /// </summary>
        public static DateTime ZeroDate = new DateTime(1970, 1, 1);

        private static TimeSpan _serverDiff = new TimeSpan(0);
        public static TimeSpan ServerDiff { get { return _serverDiff; } }

        private static DateTime _serverTime;
        public static DateTime ServerTime
        {
            get { return _serverTime; }
            set
            {
                _serverTime = value;
                // The offset is measured once, at the moment of setting, and later reads add it to
                // the current clock.
                _serverDiff = _serverTime - DateTime.Now;
            }
        }

        public static DateTime DateTimeNow
        {
            get { return DateTime.Now + ServerDiff; }
        }

        public static string GetCurrentDate()
        {
            return GetLocalTime().ToString(DateFormate);
        }

        public static string GetCurrentTime()
        {
            return GetLocalTime().ToString(TimeFormate);
        }

        public static string GetCurrentDateTime()
        {
            return GetLocalTime().ToString(DateTimeFormate);
        }

        public static string GetUtcDate()
        {
            return (DateTime.UtcNow + ServerDiff).ToString(DateFormate);
        }

        public static string GetUtcTime()
        {
            return (DateTime.UtcNow + ServerDiff).ToString(TimeFormate);
        }

        public static string GetUtcDateTime()
        {
            return (DateTime.UtcNow + ServerDiff).ToString(DateTimeFormate);
        }

        public static DateTime GetDate(string inDateString)
        {
            if (string.IsNullOrEmpty(inDateString))
            {
                return ZeroDate;
            }
            // DateTime.Parse uses the current culture and throws FormatException on unrecognised
            // text; .Date drops the time of day.
            return DateTime.Parse(inDateString).Date;
        }

        public static DateTime GetDateTime(string inDateString)
        {
            if (string.IsNullOrEmpty(inDateString))
            {
                return ZeroDate;
            }
            long ms;
            // A string of digits only is read as milliseconds since ZeroDate, so "86400000" gives
            // one day after ZeroDate in device-local time. Any other string is parsed as date
            // text.
            if (long.TryParse(inDateString, out ms))
            {
                return MsToDateTime(ms);
            }
            return DateTime.Parse(inDateString);
        }

        public static DateTime TimeStringToDate(string inTimeString)
        {
            return DateTime.Parse(inTimeString);
        }

        public static DateTime GetLocalTime()
        {
            // Gives a fixed UTC+8 clock whatever the device time zone is; for example, 16:00 UTC
            // reads as 00:00 the next day.
            return (DateTime.UtcNow + ServerDiff).AddHours(8);
        }

        public static DateTime MsToDateTime(string inMs)
        {
            long ms;
            if (long.TryParse(inMs, out ms))
            {
                return MsToDateTime(ms);
            }
            return ZeroDate;
        }

        public static DateTime MsToDateTime(long inMs)
        {
            // ToLocalTime treats the Unspecified ZeroDate as UTC, so the result is in the device
            // zone, not the +8 zone of GetLocalTime.
            return ZeroDate.AddMilliseconds(inMs).ToLocalTime();
        }

        public static long DateTimeToMs(DateTime inDateTime)
        {
            // Only Local values are converted to UTC first; Unspecified values are counted as UTC.
            // ZeroDate.AddSeconds(1) gives 1000.
            return (long)((inDateTime.Kind == DateTimeKind.Local ? inDateTime.ToUniversalTime() : inDateTime) - ZeroDate).TotalMilliseconds;
        }

        public static DayOfWeek TodayOfWeek
        {
            get
            {
                return GetLocalTime().DayOfWeek;
            }
        }

        public static string SecondsToTimeString(int inSeconds)
        {
            if (inSeconds < 0)
            {
                return string.Empty;
            }

            // Hours are not capped at 24: 90061 seconds gives "25:01:01".
            return string.Format("{0:00}:{1:00}:{2:00}", inSeconds / 3600, (inSeconds / 60) % 60, inSeconds % 60);
        }

        public static string SecondsToTimeStringShort(int inSeconds)
        {
            if (inSeconds <= 0)
            {
                return string.Empty;
            }

            int hour = inSeconds / 3600;
            int min = (inSeconds / 60) % 60;
            int sec = inSeconds % 60;

            // Uses three tiers. From an hour up it shows hours and minutes with localized labels,
            // so 3725 shows 01 and 02 and drops the 5 seconds. From a minute up it shows mm:ss,
            // and below that two-digit seconds.
            if (inSeconds >= 3600)
            {
                return string.Format("{0:00}" + LocalizeManager.Instance.GetMessage("Label_ShortHour")
                    + " {1:00}" + LocalizeManager.Instance.GetMessage("Label_ShortMin"), hour, min);
            }
            else if (inSeconds >= 60)
            {
                return string.Format("{0:00}:{1:00}", min, sec);
            }
            return string.Format("{0:00}", sec);
        }

        public static string SecondsToMinuteString(int inSeconds)
        {
            if (inSeconds < 0)
            {
                return string.Empty;
            }

            // Minutes are not capped: 3725 gives "62:05".
            return string.Format("{0:00}:{1:00}", inSeconds / 60, inSeconds % 60);
        }

        public static string TimeSpanToDateTimeString(TimeSpan inSpan, bool inHideSurplus = false)
        {
            if (inSpan.TotalSeconds <= 0)
            {
                return string.Empty;
            }

            string result = string.Empty;
            if (inSpan.Days > 0)
            {
                result += inSpan.Days + LocalizeManager.Instance.GetMessage("Label_Day");
            }
            if (inSpan.Hours > 0)
            {
                // With inHideSurplus, smaller units drop out as the whole span grows. Hours go
                // from two days up, minutes from one day and seconds from one hour, so 2 days 3
                // hours shows only days.
                if (inSpan.TotalSeconds < 2 * 24 * 3600 || !inHideSurplus)
                {
                    result += inSpan.Hours + LocalizeManager.Instance.GetMessage("Label_Hour");
                }
            }
            if (inSpan.Minutes > 0)
            {
                if (inSpan.TotalSeconds < 24 * 3600 || !inHideSurplus)
                {
                    result += inSpan.Minutes + LocalizeManager.Instance.GetMessage("Label_Min");
                }
            }
            if (inSpan.Seconds > 0)
            {
                if (inSpan.TotalSeconds < 3600 || !inHideSurplus)
                {
                    result += inSpan.Seconds + LocalizeManager.Instance.GetMessage("Label_Sec");
                }

            }
            return result;
        }


        public static string SecondsToDateTimeString(int inSeconds, bool inHideSurplus = false)
        {
            if (inSeconds <= 0)
            {
                return string.Empty;
            }

            // Splits the total by successive subtraction: 90061 gives 1 day, 1 hour, 1 minute and
            // 1 second.
            int n = inSeconds;

            int nDay = n / (3600 * 24);
            n -= nDay * 3600 * 24;
            int nHour = n / 3600;
            n -= nHour * 3600;
            int nMinute = n / 60;
            n -= nMinute * 60;

            string result = string.Empty;
            if (nDay > 0)
            {
                result += nDay + LocalizeManager.Instance.GetMessage("Label_Day");
            }
            if (nHour > 0)
            {
                // Same hiding rule as TimeSpanToDateTimeString, tested against the total seconds.
                if (inSeconds < 2 * 24 * 3600 || !inHideSurplus)
                {
                    result += nHour + LocalizeManager.Instance.GetMessage("Label_Hour");
                }
            }
            if (nMinute > 0)
            {
                if (inSeconds < 24 * 3600 || !inHideSurplus)
                {
                    result += nMinute + LocalizeManager.Instance.GetMessage("Label_Min");
                }
            }
            if (n > 0)
            {
                if (inSeconds < 3600 || !inHideSurplus)
                {
                    result += n + LocalizeManager.Instance.GetMessage("Label_Sec");
                }

            }
            return result;
        }

        public static DateTime GetNextDayOfWeek(DateTime inFromDate, DayOfWeek inDayOfWeek)
        {
            DateTime now = GetLocalTime();
            int from = (int)inFromDate.DayOfWeek;
            int to = (int)inDayOfWeek;
            // The same weekday counts only if inFromDate is not already past GetLocalTime;
            // otherwise a week is added. For example, Friday (5) to Monday (1) makes to 8, which
            // adds 3 days. The time of day is kept.
            if (to < from || (to == from && now > inFromDate))
            {
                to += 7;
            }
            return inFromDate.AddDays(to - from);
        }

        public static DateTime GetNextMonthDayOne(DateTime inFromDate)
        {
            DateTime now = GetLocalTime();
            int from = inFromDate.Day;
            int to = 1;
            // Any day but the 1st moves by the month's length minus the current day. The 10th of a
            // 30-day month adds 21 days, landing on day 1 of the next month.
            if (to < from || (to == from && now > inFromDate))
            {
                to += DateTime.DaysInMonth(inFromDate.Year, inFromDate.Month);
            }
            return inFromDate.AddDays(to - from);
        }

        /// <summary>
        /// 將登入時間轉為文字
        /// </summary>
        /// <param name="inTime"></param>
        /// <returns></returns>
        public static string GetLoginTimeText(string inTime)
        {
            DateTime readTime = DateTime.Now;
            // Parses in the current culture and throws on bad text. The span is measured against
            // the unadjusted device clock, not the server offset.
            DateTime loginTime = Convert.ToDateTime(inTime);
            TimeSpan span = readTime - loginTime;
            return GetLoginTimeText(span);
        }

        public static string GetLoginTimeText(TimeSpan inSpan)
        {
            double days = inSpan.TotalDays;
            // A negative span, from a time in the future, skips the month test and lands in the
            // under-a-minute text.
            if (days > 30)
            {
                return LocalizeManager.Instance.GetMessage("Label_LoginTimeMonth");
            }

            if (inSpan.TotalSeconds < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeNow"));
            }

            if (inSpan.TotalMinutes < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeMinute"), (int)inSpan.TotalMinutes);
            }

            if (days < 1)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeHour"), (int)inSpan.TotalHours);
            }
            return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeDay"), (int)days);
        }

        public static string GetFriendLoginTimeText(string inTime)
        {
            DateTime readTime = DateTime.Now;
            DateTime loginTime = Convert.ToDateTime(inTime);
            TimeSpan span = readTime - loginTime;

            double days = span.TotalDays;
            // Same tiers as GetLoginTimeText, except that the catch-all text starts after three
            // days rather than 30.
            if (days > 3)
            {
                return LocalizeManager.Instance.GetMessage("Label_LoginTime3Day");
            }

            if (span.TotalSeconds < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeNow"));
            }

            if (span.TotalMinutes < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeMinute"), (int)span.TotalMinutes);
            }

            if (days < 1)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeHour"), (int)span.TotalHours);
            }
            return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeDay"), (int)days);
        }
    }
}
