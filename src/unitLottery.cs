/*
 * Defines lottery configuration. baseLottery holds costs, tickets, guarantees, a date window and
 * localized texts, and owns a list of baseLotteryTable entries. Each table has a chance, gifts and
 * per-quality chances made of baseQualityChance. In each of the three data classes, the default
 * constructor runs Init to fill defaults and the copy constructor runs SetData. SetData rebuilds
 * nested lists with cloned elements, so a Clone can be edited without touching its source.
 * unitLottery has no members.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

[Serializable]
public class baseQualityChance
{
	/// <summary>
	/// Pairs one quality level with its chance. Init starts at quality 1 with chance 0.
	/// </summary>
	public int Quality;
	public int Chance;
    public baseQualityChance()
    {
        Init();
    }

    public baseQualityChance(baseQualityChance inOther)
    {
        SetData(inOther);
    }

    public void Init()
    {
        Quality = 1;
        Chance = 0;
    }

    public void SetData(baseQualityChance inOther)
    {
        Quality = inOther.Quality;
        Chance = inOther.Chance;
    }

    /// <summary>
    /// A plain field copy is enough here because both fields are ints.
    /// </summary>
    public baseQualityChance Clone()
    {
        return new baseQualityChance(this);
    }
}

[Serializable]
public class baseLotteryTable
{
    /// <summary>
    /// Init creates exactly this many quality entries.
    /// </summary>
    public const int QualityChancesCount = 7;

    public string Name;
    public int Chance;
    public List<baseGift> Gifts;
    public List<baseQualityChance> QualityChances;

    public baseLotteryTable()
    {
        Init();
    }

    public baseLotteryTable(baseLotteryTable inOther)
    {
        SetData(inOther);
    }

    public void SetData(baseLotteryTable inOther)
    {
        Name = inOther.Name;
        Chance = inOther.Chance;
        // Gifts becomes a new list holding the same elements. This requires inOther.Gifts to be
        // non-null, since List's copy constructor throws on null. A null QualityChances just gives
        // an empty list.
        Gifts = new List<baseGift>(inOther.Gifts);
        QualityChances = new List<baseQualityChance>();
        if (inOther.QualityChances != null)
        {
            foreach (baseQualityChance unit in inOther.QualityChances)
            {
                QualityChances.Add(unit.Clone());
            }
        }
    }

    public baseLotteryTable Clone()
    {
        return new baseLotteryTable(this);
    }

    public void Init()
    {
        Name = string.Empty;
        Chance = 0;
        Gifts = new List<baseGift>();
        QualityChances = new List<baseQualityChance>();
        // Each entry gets quality i + 1 and chance 0, so the list holds qualities 1 through 7 in
        // order.
        for (int i = 0; i < QualityChancesCount; i++)
        {
            baseQualityChance unit = new baseQualityChance();
            unit.Quality = i + 1;
            QualityChances.Add(unit);
        }
    }
}

[Serializable]
public class baseLottery
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";
    public const string LocalizeKeyGachaSlogan1 = "{0}_GachaSlogan1";
    public const string LocalizeKeyGachaSlogan2 = "{0}_GachaSlogan2";

    /// <summary>
    /// Init fills EquipQualityChances with qualities 1 to 3, each at chance 0.
    /// </summary>
    public const int EquipQualityChancesCount = 3;

    public int ID;
    // 抽獎表
	public List<baseLotteryTable> Tables;
    //抽獎類型
	public E_LotteryType Type;
    //開關
	public bool Enable;
    //消耗類型
	public E_CostKind CostType;             
    // 主抽獎類型
    public E_MainLotteryKind MainLotteryType;
    // 名稱
	public baseLocalMessage LocalizeName;
    // 描述
	public baseLocalMessage LocalizeDescription;
	public baseLocalMessage LocalizeGachaSlogan1;
	public baseLocalMessage LocalizeGachaSlogan2;
    // 活動時間：起始
	public string DateStart;
    // 活動時間：結束
	public string DateEnd;
	// 保證品質
	public int GuaranteeQuality;
    // 保證品質出現次數
	public int GuaranteeCount;
    // 消耗1：值
	public int OnShotCostValue;
	// 消耗2：次數
	public int MutiShotCount;
    // 消耗2：值		= 抽獎次數 * 消耗1
	public int MutiShotCostVale;
    // 獎品類型
    public E_LotteryGiftKind MainLotteryGiftKind;
    // 材料機率
    public int MaterialChance;
    // 碎片機率
    public int FragmentChances;
    // 道具機率
    public int ItemChances;
    // 票 id
    public int TicketId;
    // 一抽需要票數
    public int OneShotTicketCount;
    // 十抽需要票數
    public int MultiShotTicketCount;
    // ui 背景聚光燈 id
    public string PictureId;
	// 排序
    public int SortOrder;
    // 裝備機率規則
	public List<baseQualityChance> EquipQualityChances;

	/// <summary>
	/// Shared culture for parsing the date strings. GetEndDateString does not use it for
	/// formatting.
	/// </summary>
	public static IFormatProvider Culture = new CultureInfo("zh-TW", true);

    public baseLottery()
    {
        Init();
    }

    public baseLottery(baseLottery inOther)
    {
        SetData(inOther);
    }

    public string KeyName
    {
        get { return string.Format(LocalizeKeyName, ID); }
    }

    public string Name
    {
        get { return LocalizeName.GetMessage(); }
    }

    public string KeyDescription
    {
        get { return string.Format(LocalizeKeyDescription, ID); }
    }

    public string Description
    {
        get { return LocalizeDescription.GetMessage(); }
    }

    public string KeyGachaSlogan1
    {
        get { return string.Format(LocalizeKeyGachaSlogan1, ID); }
    }

    public string GachaSlogan1
    {
        get { return LocalizeGachaSlogan1.GetMessage(); }
    }

    public string KeyGachaSlogan2
    {
        get { return string.Format(LocalizeKeyGachaSlogan2, ID); }
    }

    public string GachaSlogan2
    {
        get { return LocalizeGachaSlogan2.GetMessage(); }
    }

    public DateTime GetDateStart()
    {
        // DateStart must match the twelve-digit year, month, day, hour and minute pattern exactly.
        // The empty default from Init makes ParseExact throw FormatException.
        return DateTime.ParseExact(DateStart, "yyyyMMddHHmm", Culture);
    }

    public DateTime GetDateEnd()
    {
        return DateTime.ParseExact(DateEnd, "yyyyMMddHHmm", Culture);
    }
		
	// 現在的日期是不是該抽獎的開放時間間隔。
	public bool IsTimeValid()
	{
        DateTime now = Util.DateTimeHelper.DateTimeNow;
        // The window is half-open: it runs from the start minute inclusive up to, but not
        // including, the end minute.
        if (now >= GetDateStart() && now < GetDateEnd())
        {
            return true;
        }
        return false;
	}
	
	// 結束了多少天
	public int GetEndDays()
	{
        // The cast truncates toward zero. So 36 hours after the end gives 1, 12 hours before it
        // gives 0, and 36 hours before it gives -1.
        return (int)(Util.DateTimeHelper.DateTimeNow - GetDateEnd()).TotalDays;
	}
	
	// 是否要在結束後報告給玩家知道。
	public bool IsShowDateEnd()
	{
		int days = GetEndDays();
		int specialEndDays = 30;
		
		// True only for 1 to 29 whole days after the end. During the first 24 hours, days is 0,
		// and from day 30 on the end is no longer reported.
		if (days > 0 && days < specialEndDays)
		{
			return true;
		}
		
		return false;
	}
	
	// 得到結束日期的字串。
	public string GetEndDateString()
	{
		// Formats with the current culture, where '/' becomes that culture's date separator.
		return GetDateEnd().ToString("yyyy/MM/dd HH:mm");
	}

    public void SetData(baseLottery inOther)
    {
        ID = inOther.ID;
        Tables = new List<baseLotteryTable>();
        if (inOther.Tables != null)
        {
            foreach (baseLotteryTable unit in inOther.Tables)
            {
                // Tables are deep-copied through each table's Clone, so editing the copy's tables
                // leaves the source untouched.
                Tables.Add(unit.Clone());
            }
        }
        Type = inOther.Type;
        Enable = inOther.Enable;
        CostType = inOther.CostType;
        MainLotteryType = inOther.MainLotteryType;
        DateStart = inOther.DateStart;
        DateEnd = inOther.DateEnd;
        GuaranteeQuality = inOther.GuaranteeQuality;
        GuaranteeCount = inOther.GuaranteeCount;
        OnShotCostValue = inOther.OnShotCostValue;
        MutiShotCount = inOther.MutiShotCount;
        MutiShotCostVale = inOther.MutiShotCostVale;
        MainLotteryGiftKind = inOther.MainLotteryGiftKind;
        MaterialChance = inOther.MaterialChance;
        FragmentChances = inOther.FragmentChances;
        ItemChances = inOther.ItemChances;
        TicketId = inOther.TicketId;
        OneShotTicketCount = inOther.OneShotTicketCount;
        MultiShotTicketCount = inOther.MultiShotTicketCount;
        PictureId = inOther.PictureId;
        SortOrder = inOther.SortOrder;


        EquipQualityChances = new List<baseQualityChance>();
        if (inOther.EquipQualityChances != null)
        {
            foreach (baseQualityChance equip in inOther.EquipQualityChances)
            {
                EquipQualityChances.Add(equip.Clone());
            }
        }

        // baseLocalMessage is a struct, so these assignments copy its key and slot fields.
        LocalizeName = inOther.LocalizeName;
        LocalizeDescription = inOther.LocalizeDescription;
        LocalizeGachaSlogan1 = inOther.LocalizeGachaSlogan1;
        LocalizeGachaSlogan2 = inOther.LocalizeGachaSlogan2;
    }

    public baseLottery Clone()
    {
        return new baseLottery(this);
    }

    public void Init()
    {
        ID = 0;
        Tables = new List<baseLotteryTable>();
        Type = E_LotteryType.BattleEndLottery;
        Enable = false;
        CostType = E_CostKind.Crystal;
        MainLotteryType = E_MainLotteryKind.Basic;
        DateStart = string.Empty;
        DateEnd = string.Empty;
        // GuaranteeQuality starts at 3 with GuaranteeCount 1. The cost defaults keep
        // MutiShotCostVale equal to 10 draws at 300 each.
        GuaranteeQuality = 3;
        GuaranteeCount = 1;
        OnShotCostValue = 300;
        MutiShotCount = 10;
        MutiShotCostVale = 3000;
        MainLotteryGiftKind = E_LotteryGiftKind.Equip;
        MaterialChance = 0;
        FragmentChances = 0;
        ItemChances = 0;
        TicketId = 0;
        OneShotTicketCount = 0;
        MultiShotTicketCount = 0;
        PictureId = string.Empty;
        SortOrder = 0;
        EquipQualityChances = new List<baseQualityChance>();
        for (int i = 0; i < EquipQualityChancesCount; i++)
        {
            baseQualityChance unit = new baseQualityChance();
            unit.Quality = i + 1;
            EquipQualityChances.Add(unit);
        }

        // 預設值為空字串
        LocalizeName = new baseLocalMessage();
        LocalizeDescription = new baseLocalMessage();
        LocalizeGachaSlogan1 = new baseLocalMessage();
        LocalizeGachaSlogan2 = new baseLocalMessage();
    }
}

public class unitLottery
{
    public unitLottery()
    {}
}
