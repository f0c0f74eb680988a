/*
 * Turns game timers into one keyed schedule of due times: the ticket cooldown, the despatch
 * finish, a placed toy's buff end and a timed reward's start. Each public entry point builds a
 * prefixed key and a due time and passes them to Send. Send stores the time under that key, or
 * drops the key when the time is not in the future. The schedule is a static in-memory dictionary
 * plus a log line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using ZalviMex.NetworkData;

/// <summary>
/// 本機推播：算出票券冷卻、派遣、玩具結束與定時獎勵開始的時間並排定通知。這台機器沒有推播服務，只記下排程。
/// </summary>
public static class NotificationHelper
{
    /// <summary>
    /// Key to due time. A key holds one time, so sending it again replaces the earlier time.
    /// </summary>
    static readonly Dictionary<string, DateTime> Scheduled = new Dictionary<string, DateTime>();

    public static void CheckTicket(unitTicket inTicket)
    {
        // An empty cd_finish becomes DateTime.MinValue, which Send treats as past, so the ticket's
        // entry is cancelled.
        Send("Ticket_" + inTicket.ticket_id, string.IsNullOrEmpty(inTicket.cd_finish) ? DateTime.MinValue : DateTimeHelper.GetDateTime(inTicket.cd_finish), inTicket.Name);
    }

    public static void SendDespatch(unitDespatch inDespatch)
    {
        // Only status 1 keeps the finish time; any other status cancels the entry.
        Send("Despatch_" + inDespatch.DataID, inDespatch.Status == 1 ? inDespatch.FinshTime : DateTime.MinValue, inDespatch.Name);
    }

    public static void SendShopItem(unitShopItem inShopItem, int inPlaceIndex)
    {
        BuffData toy = ManagerSave.Player.Buffs.GetToyBuff(inPlaceIndex);
        // The key is the slot index, not the item, so CancelShopItem with the same index clears
        // it. A missing buff or effect cancels it.
        Send("Toy_" + inPlaceIndex, toy == null || toy.buff_effect == null ? DateTime.MinValue : toy.buff_effect.EndTime, inShopItem.Name);
    }

    public static void CancelShopItem(int inPlaceIndex)
    {
        Scheduled.Remove("Toy_" + inPlaceIndex);
    }

    public static void SendAllTimerReward(List<unitActivity> inActivities)
    {
        foreach (unitActivity activity in inActivities)
        {
            if (activity.UseNotification)
                Send("TimerReward_" + activity.Id, activity.GetStartTime(), activity.NotificationTitle);
        }
    }

    /// <summary> 時間已過就取消，否則排定(同一個 key 只留最後一次) </summary>
    static void Send(string inKey, DateTime inTime, string inTitle)
    {
        // A time equal to now counts as past.
        if (inTime <= DateTimeHelper.DateTimeNow)
        {
            Scheduled.Remove(inKey);
            return;
        }
        Scheduled[inKey] = inTime;
        Debug.Log(string.Format("Notification {0} \"{1}\" at {2}", inKey, inTitle, inTime));
    }
}
