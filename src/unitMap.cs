/*
 * Holds one map's editor data, with the name and location as localized messages and everything
 * else as plain fields. It moves this data between objects, a semicolon-separated text line and a
 * localization dictionary. ReadCsvLine and WriteCsvLine use the same seven-field order, but the
 * name column is written from Msg0 and skipped on reading. Names and locations travel instead
 * through ReadCsvLineLocalize and WriteCsvLineLocalize, keyed by Id. Clone and the IEditorData
 * members let generic editor code copy and identify maps. unitMap has no members.
 */
using System;

[Serializable]
public class baseMap : IEditorData
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyLocation = "{0}_Location";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeLocation;
    public int Id;                      // 關卡 Id
    public int EventId;                 // 乙太寶珠活動 3 月附件乙太寶珠獎勵活動 Id
    public int EventLotteryCountMin;    // 在這圖中，一次的連戰中可以取得幾率抽獎在其值以上的連戰次數下限。(含)
    public int EventLotteryCountMax;    // 在這圖中，一次的連戰中可以取得幾率抽獎在其值以上的連戰次數上限。(含)
    public string MapMusic = string.Empty;
    public bool Enable = false;         // 開關 - (攻略制作用)目前關卡功能禁用

    public baseMap()
    {
    }

    IEditorData IEditorData.Clone()
    {
        return this.Clone();
    }

    public string KeyName
    {
        get { return string.Format(LocalizeKeyName, this.Id); }
    }

    public string Name
    {
        get { return LocalizeName.GetMessage(); }
    }

    public string KeyLocation
    {
        get { return string.Format(LocalizeKeyLocation, this.Id); }
    }

    public string Location
    {
        get { return LocalizeLocation.GetMessage(); }
    }

    public void SetData(baseMap inOther)
    {
        // The localized messages are structs and copy by value, so the target gets its own key and
        // slots.
        this.LocalizeName = inOther.LocalizeName;
        this.LocalizeLocation = inOther.LocalizeLocation;
        this.Id = inOther.Id;
        this.EventId = inOther.EventId;
        this.EventLotteryCountMin = inOther.EventLotteryCountMin;
        this.EventLotteryCountMax = inOther.EventLotteryCountMax;
        this.MapMusic = inOther.MapMusic;
        this.Enable = inOther.Enable;
    }

    public baseMap Clone()
    {
        baseMap newObj = new baseMap();
        newObj.SetData(this);
        return newObj;
    }

    public int DataEditorId()
    {
        return this.Id;
    }

    public string DataEditorName()
    {
        // Shows the Msg0 text, or an empty string when it is null.
        return this.LocalizeName.GetEditorMessage();
    }

    public void SetData(IEditorData inOther)
    {
        // The cast throws InvalidCastException if inOther is a different IEditorData type.
        this.SetData((baseMap)inOther);
    }

    /// <summary>
    /// 從一行以分號分隔的字串讀取地圖資料。
    /// </summary>
    /// <param name="inLine"></param>
    public void ReadCsvLine(string inLine)
    {
        string _line = string.Empty;
        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 1.Id
        // int.Parse throws FormatException on a non-numeric field. Any fields read before that
        // point stay set.
        this.Id = int.Parse(_line);

        // The name is cut off only to advance past it; its value is discarded.
        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 2.Name
        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 3.Event_Id
        this.EventId = int.Parse(_line);

        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 4.Event_Lottery_Count_Min
        this.EventLotteryCountMin = int.Parse(_line);

        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 5.Event_Lottery_Count_Max
        this.EventLotteryCountMax = int.Parse(_line);

        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 6.Map_Music
        this.MapMusic = _line;

        _line = valvatecCryptography.CutStrBeforeKey(ref inLine, ";"); // 7.Enable
        // Only the exact text "1" enables the map. Values such as "true" or " 1" leave it
        // disabled.
        this.Enable = _line.Equals("1") ? true : false;
    }

    public string WriteCsvTitle()
    {
        string _csvStringNames = string.Empty;
        _csvStringNames += "Id;";
        _csvStringNames += "Name;";
        _csvStringNames += "EventId;";
        _csvStringNames += "EventLotteryCountMin;";
        _csvStringNames += "EventLotteryCountMax;";
        _csvStringNames += "MapMusic;";
        // The title row has no trailing semicolon, while WriteCsvLine ends every field, Enable
        // included, with one.
        _csvStringNames += "Enable";
        return _csvStringNames;
    }

    public string WriteCsvLine()
    {
        string _csvStringDatas = string.Empty;
        _csvStringDatas += string.Format("{0};", this.Id);
        _csvStringDatas += string.Format("{0};", this.LocalizeName.GetEditorMessage());
        _csvStringDatas += string.Format("{0};", this.EventId);
        _csvStringDatas += string.Format("{0};", this.EventLotteryCountMin);
        _csvStringDatas += string.Format("{0};", this.EventLotteryCountMax);
        _csvStringDatas += string.Format("{0};", this.MapMusic);
        _csvStringDatas += string.Format("{0};", this.Enable ? "1" : "0");
        return _csvStringDatas;
    }

    public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
    {
        LocalizeName = inLocalizeDatas.GetMessage(KeyName);
        LocalizeLocation = inLocalizeDatas.GetMessage(KeyLocation);
    }

    public void WriteCsvLineLocalize(ref System.Collections.Generic.Dictionary<string, baseLocalMessage> outLocalizeDatas)
    {
        // The indexer adds or replaces, so Id 7 sets the "7_Name" and "7_Location" entries even if
        // they already exist.
        outLocalizeDatas[KeyName] = LocalizeName;
        outLocalizeDatas[KeyLocation] = LocalizeLocation;
    }
}

public class unitMap
{
    public unitMap()
    {}
}
