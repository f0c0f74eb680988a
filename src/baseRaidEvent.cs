/*
 * Serializable raid event settings, with IsActive telling whether the current time falls in the
 * event's window.
 */
using System;
using Util;

[Serializable]
public class baseRaidEvent
{
    public int Id;
    public bool Enable;
    public int TicketId;        // 參加用的票券
    public string StartTime;
    public string EndTime;

    public bool IsActive
    {
        get
        {
            DateTime now = DateTimeHelper.DateTimeNow;
            // The start is inclusive and the end exclusive, and both strings are parsed again on
            // every read.
            return now >= DateTimeHelper.GetDateTime(StartTime) && now < DateTimeHelper.GetDateTime(EndTime);
        }
    }
}
