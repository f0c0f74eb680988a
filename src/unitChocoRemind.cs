/*
 * Holds reminder entries loaded from JSON, each with an id, an event kind, check and count values
 * and a list of localized messages. baseChocoRemind.Init(JSONObject) resets the entry, then builds
 * one baseChocoRemindMessage per element of the "list" array, stamping each with the entry's ID as
 * ChocoRemindId and its array index as MessageId. Those two numbers form each message's
 * localization key. ReIndex restamps them after the list is edited, and SetData copies another
 * entry by cloning its messages under this entry's ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex;
using ZalviMex.NetworkData;
using Localize;

[Serializable]
public class baseChocoRemindMessage
{
    /// <summary>
    /// Example: ChocoRemindId 7 and MessageId 2 give the key "7_2_RemindMessage"; neither number is
    /// padded.
    /// </summary>
    public const string LocalizeKeyRemindMessage = "{0}_{1}_RemindMessage";

    /// <summary>
    /// 本地多語系訊息
    /// </summary>
    public baseLocalMessage LocalizeRemindMessage;
    /// <summary>
    /// 這一筆的提示編號
    /// </summary>
    public int ChocoRemindId;
    /// <summary>
    /// 訊息對應的Id
    /// </summary>
    public int MessageId;

    public baseChocoRemindMessage() { }

    /// <summary>
    /// 留言的多國語文Key，由{ChocoRemindId}_{MessageId}組成。
    /// </summary>
    public string KeyRemindMessage {
        get {
            return string.Format(LocalizeKeyRemindMessage, ChocoRemindId, MessageId);
        }
    }

    /// <summary>
    /// 留言內容。
    /// </summary>
    public string RemindMessage {
        get {
            return LocalizeRemindMessage.GetMessage();
        }
    }

    public void SetData(baseChocoRemindMessage inRemind)
    {
        ChocoRemindId = inRemind.ChocoRemindId;
        MessageId = inRemind.MessageId;
        LocalizeRemindMessage = inRemind.LocalizeRemindMessage;
    }

    /// <summary>
    /// Copies the id pair and the localized message field into a fresh instance through SetData, so
    /// a caller can change the copy's ids without changing the source's.
    /// </summary>
    public baseChocoRemindMessage Clone()
    {
        baseChocoRemindMessage result = new baseChocoRemindMessage();
        result.SetData(this);
        return result;
    }
}

[Serializable]
public class baseChocoRemind
{
    /// <summary>
    /// 這筆的索引
    /// </summary>
    public int ID;
    /// <summary>
    /// 這一等的類型
    /// </summary>
    public E_ChocoRemindKind Event;
    /// <summary>
    /// 是不是已經閱讀
    /// </summary>
    public int Chick;
    /// <summary>
    /// 用來記錄順訓一次比較進去的時候，要進行哪一則訊息
    /// </summary>
    public int Count;
    /// <summary>
    /// 提示訊息是不是此點用
    /// </summary>
    public bool Enable;
    /// <summary>
    /// 提示訊息
    /// </summary>
    public List<baseChocoRemindMessage> RemindMsgs = new List<baseChocoRemindMessage>();

    public baseChocoRemind() { }

    /// <summary>
    /// 重排這一筆ID的列表
    /// </summary>
    public void ReIndex()
    {
        if (RemindMsgs == null)
            return;

        for (int i = 0; i < RemindMsgs.Count; ++i)
        {
            var item = RemindMsgs[i];
            item.ChocoRemindId = ID;
            item.MessageId = i;
            RemindMsgs[i] = item;
        }
    }

    public void Init()
    {
        ID = 0;
        RemindMsgs = new List<baseChocoRemindMessage>();
        Event = E_ChocoRemindKind.NewMail;
        Chick = 0;
        Count = 0;
    }

    /// <summary>
    /// A null source resets to Init's defaults instead of throwing. Each message is cloned and its
    /// ChocoRemindId set to the copied ID while its MessageId is kept, so the keys stay in step
    /// with this entry.
    /// </summary>
    public void SetData(baseChocoRemind inOther)
    {
        if (inOther == null)
        {
            Init();
            return;
        }

        ID = inOther.ID;
        Event = inOther.Event;
        Chick = inOther.Chick;
        Count = inOther.Count;
        RemindMsgs = new List<baseChocoRemindMessage>();

        foreach (var item in inOther.RemindMsgs)
        {
            var tempC = item.Clone();
            tempC.ChocoRemindId = ID;
            RemindMsgs.Add(tempC);
        }
    }

    /// <summary>
    /// Calls Init() first for a fresh message list, then reads "ID" before the messages so every
    /// message can be stamped with it; the third element of "list" gets MessageId 2.
    /// </summary>
    public void Init(JSONObject _json)
    {
        Init();
        ID = _json["ID"].IntNum;
        RemindMsgs.Clear();

        for (int i = 0; i < _json["list"].Count; i++)
        {
            var newMsg = new baseChocoRemindMessage();
            newMsg.ChocoRemindId = ID;
            newMsg.MessageId = i;
            newMsg.LocalizeRemindMessage = default(baseLocalMessage);
            newMsg.LocalizeRemindMessage.Init(_json["list"][i]);

            RemindMsgs.Add(newMsg);
        }

        // The integer under "event" is cast straight to the enum, so a number with no matching
        // member is stored as is.
        Event = (E_ChocoRemindKind)_json["event"].IntNum;
        Chick = _json["check"].IntNum;
        Count = _json["count"].IntNum;
    }
}

public class unitChocoRemind
{
    public unitChocoRemind()
    { }
}
