/*
 * Holds a ticket definition for the game data editor: cooldown and recharge settings, purchase
 * rules with a price tier table, icon, use type and expiry notification keys. It round-trips
 * through a semicolon-separated line. WriteCsvTitle names the columns, WriteCsvLine writes them,
 * and ReadCsvLine reads them back in the same order. The localized name and description travel
 * separately through the Localize methods, under keys built from Id. Clone and both SetData
 * overloads copy every field into a fresh buy table list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class baseTicket : IEditorData
{
    /// <summary>
    /// Filled with Id, so Id 12 gives "12_Name" and "12_Description". KeyName, KeyDescription and
    /// the Localize methods use these keys.
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";
    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;
    public int Id;             // 道具的ID
    public bool Cd;            // 使用後有CD TRUE是 FALSE不是
    public int CdSec;          // CD時間
    public bool Recharge;      // 使用數量有限制會補充TRUE是 FALSE不是
    public int RechargeSec;    // 補充的間隔時間
    public int MaxCount;       // 上限
    public bool CanBuy;        // 可以買
    public bool BuyLimit;      // 有購買限制
    public E_CostKind PriceType; //購買的貨幣種類
    /// <summary>
    /// Price tiers. unitTicket.NowPrice and IsOverBuyLimit read each entry's Count as a
    /// purchase-number threshold, and NowPrice needs the entries in ascending Count order.
    /// </summary>
    public List<baseTicketBuy> BuyTable = new List<baseTicketBuy>(); // 購買的對應金額
    public string IconId;      // 對應ResourceIcons.cs內的CostIconName陣列索引編號
    public bool Enable;        // 是否開啟道具
    // 使用道具類型和對應function
    public ETicketUseType UseType;
    public int LotteryId;      // 抽獎ID使用
    //開啟道具通知
    public bool UseNotification;
    public string NotificationTitleKey = string.Empty;
    public string NotificationMessageKey = string.Empty;

    //******************************************************************************************
    // Interface
    //******************************************************************************************
    #region Interface
    IEditorData IEditorData.Clone()
    {
        // Forwards to the typed Clone, so both paths return a full copy.
        return Clone();
    }
    #endregion 

    //******************************************************************************************
    // Properties
    //******************************************************************************************
    #region Properties
    public string Name { get { return LocalizeName.GetMessage(); } }
    public string KeyName { get { return string.Format(LocalizeKeyName, Id); } }
    public string Description { get { return LocalizeDescription.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, Id); } }
    #endregion 

    //******************************************************************************************
    // Methods
    //******************************************************************************************
    #region Methods
    public void SetData(baseTicket inOther)
    {
        LocalizeName = inOther.LocalizeName;
        LocalizeDescription = inOther.LocalizeDescription;
        Id = inOther.Id;
        Cd = inOther.Cd;
        CdSec = inOther.CdSec;
        Recharge = inOther.Recharge;
        RechargeSec = inOther.RechargeSec;
        MaxCount = inOther.MaxCount;
        CanBuy = inOther.CanBuy;
        BuyLimit = inOther.BuyLimit;
        PriceType = inOther.PriceType;
        // ConvertAll builds a new list of entries from the baseTicketBuy copy constructor, so
        // changing the copy's list leaves the source's list alone.
        BuyTable = inOther.BuyTable.ConvertAll(x => new baseTicketBuy(x));
        IconId = inOther.IconId;
        Enable = inOther.Enable;
        UseType = inOther.UseType;
        LotteryId = inOther.LotteryId;
        //通知道具期限到
        UseNotification = inOther.UseNotification;
        NotificationTitleKey = inOther.NotificationTitleKey;
        NotificationMessageKey = inOther.NotificationMessageKey;
    }

    public baseTicket Clone()
    {
        baseTicket retVal = new baseTicket();
        retVal.SetData(this);
        return retVal;
    }

    public string PriceName { get { return Util.OwnerKindHelper.GetCostKindName(PriceType); } }
    public int FirstBuyPrice
    {
        //玩家使用道具不可以購買的防呆
        get
        {
            // Gives 0 when the ticket can't be bought or has no tiers. Otherwise it gives the
            // first tier's price, whatever the buy count.
            if (BuyTable.Count == 0 || !CanBuy) return 0;
            return BuyTable[0].Price;
        }
    }
    public string NotificationTitle
    {
        get
        {
            // The looked-up message is used as a format string, with {0} receiving the ticket's
            // localized Name.
            return string.Format(LocalizeManager.Instance.GetMessage(NotificationTitleKey), Name);
        }
    }
    public string NotificationMessage
    {
        get
        {
            return string.Format(LocalizeManager.Instance.GetMessage(NotificationMessageKey), Name);
        }
    }
    #endregion
    
    //******************************************************************************************
    // Fucntion
    //******************************************************************************************
    #region IEditorData Fucntion
    public int DataEditorId()
    {
        return Id;
    }

    public string DataEditorName()
    {
        return LocalizeName.GetEditorMessage();
    }

    public void SetData(IEditorData inOther)
    {
        // The cast throws InvalidCastException when given another IEditorData type.
        SetData((baseTicket)inOther);
    }

    public void ReadCsvLine(string inLine)
    {
        string text = string.Empty;

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        // Id, CdSec, RechargeSec, MaxCount and PriceType use int.Parse, which throws on empty or
        // non-numeric text.
        Id = int.Parse(text);

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        // The second column holds the editor name written by WriteCsvLine. It is dropped here
        // because names come from ReadCsvLineLocalize.
        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        // Flags are true only for the exact text "1"; any other text reads as false.
        Cd = text.Equals("1");

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        CdSec = int.Parse(text);

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        Recharge = text.Equals("1");

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        RechargeSec = int.Parse(text);

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        MaxCount = int.Parse(text);

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        CanBuy = text.Equals("1");

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        BuyLimit = text.Equals("1");

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        PriceType = (E_CostKind)int.Parse(text);

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        // The buy table is stored as one JSON object wrapping the list, because JsonUtility cannot
        // read a bare list.
        ListData<baseTicketBuy> buyData = JsonUtility.FromJson<ListData<baseTicketBuy>>(text);
        BuyTable = buyData.Datas;

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        IconId = text;

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        Enable = text.Equals("1");

        //都是新加的欄位
        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        int UseTypeValue = 0;
        // The trailing columns use TryParse, so empty or bad text gives UseType 0 and LotteryId 0
        // instead of throwing.
        UseType = int.TryParse(text, out UseTypeValue) ? (ETicketUseType)UseTypeValue : 0;

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        int.TryParse(text, out LotteryId);

        //道具過期通知
        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        UseNotification = text.Equals("1");

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        NotificationTitleKey = text;

        text = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        NotificationMessageKey = text;
    }

    public string WriteCsvTitle()
    {
        string retVal = string.Empty;

        // Column order must stay in step with WriteCsvLine and ReadCsvLine.
        retVal += "Id;";
        retVal += "Name;";
        retVal += "Cd;";
        retVal += "CdSec;";
        retVal += "Recharge;";
        retVal += "RechargeSec;";
        retVal += "MaxCount;";
        retVal += "CanBuy;";
        retVal += "BuyLimit;";
        retVal += "PriceType;";
        retVal += "BuyTable;";
        retVal += "IconId;";
        retVal += "Enable;";
        //都是新加的欄位
        retVal += "UseType;";
        retVal += "LotteryId;";
        //通知道具期限到
        retVal += "UseNotification;";
        retVal += "NotificationTitleKey;";
        retVal += "NotificationMessageKey;";

        return retVal;
    }

    public string WriteCsvLine()
    {
        string retVal = string.Empty;
        retVal += string.Format("{0};", Id);
        // The editor name fills the Name column that ReadCsvLine skips.
        retVal += string.Format("{0};", LocalizeName.GetEditorMessage());
        retVal += string.Format("{0};", (Cd ? "1" : "0"));
        retVal += string.Format("{0};", CdSec);
        retVal += string.Format("{0};", (Recharge ? "1" : "0"));
        retVal += string.Format("{0};", RechargeSec);
        retVal += string.Format("{0};", MaxCount);
        retVal += string.Format("{0};", (CanBuy ? "1" : "0"));
        retVal += string.Format("{0};", (BuyLimit ? "1" : "0"));
        retVal += string.Format("{0};", (int)PriceType);
        // Uses the same list wrapper that ReadCsvLine expects.
        string buyText = JsonUtility.ToJson(new ListData<baseTicketBuy>(BuyTable));
        retVal += string.Format("{0};", buyText);
        retVal += string.Format("{0};", IconId);
        retVal += string.Format("{0};", (Enable ? "1" : "0"));
        //都是新加的欄位
        retVal += string.Format("{0};", (int)UseType);
        retVal += string.Format("{0};", LotteryId);
        //通知道具期限到
        retVal += string.Format("{0};", (UseNotification ? "1" : "0"));
        retVal += string.Format("{0};", NotificationTitleKey);
        retVal += string.Format("{0};", NotificationMessageKey);

        return retVal;
    }

    public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
    {
        // The keys are built from Id, so this must run after ReadCsvLine has set it.
        LocalizeName = inLocalizeDatas.GetMessage(KeyName);
        LocalizeDescription = inLocalizeDatas.GetMessage(KeyDescription);
    }

    public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas)
    {
        // Indexer assignment replaces any entry already stored under the same key instead of
        // throwing.
        outLocalizeDatas[KeyName] = LocalizeName;
        outLocalizeDatas[KeyDescription] = LocalizeDescription;
    }
    #endregion
}
