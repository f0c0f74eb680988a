/*
 * Describes a reward set for an event, split into tables that each hold gifts and a StartPoint to
 * EndPoint range. Localization keys come from the owner ID and the table's position, so ReIndex
 * must run after Tables is filled or reordered to write those values into each table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalviMex;


[Serializable]
public class baseEventRewardTable
{
    /// <summary>
    /// The {1:00} part pads the table number to two digits: RewardId 7 and TableId 3 give
    /// "7_03_TableName".
    /// </summary>
    public const string LocalizeKeyName = "{0}_{1:00}_TableName";
    public const string LocalizeKeyMailTitle = "{0}_{1:00}_TableMailTitle";
    public const string LocalizeKeyMailMsg = "{0}_{1:00}_TableMailMsg";

    //Client Localize
    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeMailTitle;
    public baseLocalMessage LocalizeMailMsg;

    // Server Table
    public int RewardId;
    public int TableId;

    public List<baseGift> Gifts;
    public int StartPoint;
    public int EndPoint;

    public string KeyName { get { return string.Format(LocalizeKeyName, RewardId, TableId); } }
    public string Name { get { return LocalizeName.GetMessage(); } }

    public string KeyMailTitle { get { return string.Format(LocalizeKeyMailTitle, RewardId, TableId); } }
    public string MailTitle { get { return LocalizeMailTitle.GetMessage(); } }

    public string KeyMailMsg { get { return string.Format(LocalizeKeyMailMsg, RewardId, TableId); } }
    public string MailMsg { get { return LocalizeMailMsg.GetMessage(); } }

    /// <summary>
    /// Only gifts and the point range are reset here; RewardId and TableId come from ReIndex.
    /// </summary>
    public void Init()
    {
        Gifts = new List<baseGift>();
        StartPoint = 0;
        EndPoint = 0;
    }
}

[Serializable]
public class baseEventReward
{   
    /// <summary>
    /// ID 7 gives the key "7_Name".
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";

    //Client Localize
    public baseLocalMessage LocalizeName;

    // Server Table
    public int ID;
    public int EventID;
    public E_EventRewardEventType EventType;
    public E_EventRewardType Type;

    public List<baseEventRewardTable> Tables;
    public bool Enable;

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName.GetMessage(); } }

    public void Init()
    {
        ID = 0;
        EventID = 0;
        EventType = E_EventRewardEventType.Battle;
        Type = E_EventRewardType.Point;
        Tables = new List<baseEventRewardTable>();
        LocalizeName = new baseLocalMessage();
    }

    /// <summary>
    /// Table의 Index값을 Table의 멤버 변수로서 가지고 있을 수 있도록 다시 설정해준다.
    /// </summary>
    public void ReIndex()
    {
        if (Tables == null) 
            return;

        for (int i=0; i<Tables.Count; ++i)
        {
            // Tables holds class instances, so writing through t changes the table in the list.
            var t = Tables[i];
            t.RewardId = ID;
            // TableId is the list position, so index 0 becomes key number "00".
            t.TableId = i;
        }
    }
}
