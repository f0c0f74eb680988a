/*
 * Describes one battle that has a fixed set of difficulty levels, each a unitBattleInfo. The
 * battle is edited through the IEditorData members, which copy it, read and write it as a CSV line
 * and exchange localized texts with a key/message table. A CSV line holds the id, the kind as an
 * integer, and the level list as JSON, separated by ";". Localized texts are looked up by keys
 * that the battle, its levels and their waves build from their ids, so those ids must be right
 * before the texts are read or written.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class unitBattle : IEditorData {

    public const int DifficultyCount = 3;
    public const int AdviceItemCount = 5;
    /// <summary>
    /// With Id 5 this formats to "5_Name".
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";

    public baseLocalMessage LocalizeName;

	public int Id;
    public E_BattleKind BattleKind;
    public List<unitBattleInfo> LevelInfo = new List<unitBattleInfo>();

	public unitBattle()
    {
		Reset();
	}

    IEditorData IEditorData.Clone()
    {
        return Clone();
    }

    public string KeyName
    {
        get { return string.Format(LocalizeKeyName, Id); }
    }

    public string Name { get { return LocalizeName.GetMessage(); } }


    public void Reset()
    {
        Id = 0;
        BattleKind = E_BattleKind.Battle;
        LevelInfo = new List<unitBattleInfo>();
        // One level is created per difficulty, and each is tagged with its index as difficulty 0,
        // 1 and 2.
        for (int i = 0; i < DifficultyCount; ++i)
        {
            var info = new unitBattleInfo();
            info.eDifficulty = (eBattleDifficulty)i;
            LevelInfo.Add(info);
        }
        LocalizeName = new baseLocalMessage();
    }
	/// <summary>
	/// Tags each level with its list position, which is needed after levels are inserted, removed
	/// or reordered so that their difficulty and description keys match their slot.
	/// </summary>
	public void LevelResetIndex()
	{
		for(int i = 0; i < LevelInfo.Count; ++i)
		{
			var info = LevelInfo[i];
			info.eDifficulty = (eBattleDifficulty)i;
		}
	}
    public void SetData(unitBattle inOther)
    {
        Id = inOther.Id;
        BattleKind = inOther.BattleKind;
        // Levels are copied through the unitBattleInfo copy constructor, so the clone's levels and
        // waves can be edited without changing this battle.
        LevelInfo = inOther.LevelInfo.ConvertAll(x => new unitBattleInfo(x));
        LocalizeName = inOther.LocalizeName;
    }

    public unitBattle Clone()
    {
        // The constructor's Reset defaults are replaced entirely by SetData.
        var clone = new unitBattle();
        clone.SetData(this);
        return clone;
    }

    #region IEditorData members...

    // 區分是否為同一組資料
    public int DataEditorId()
    {
        return Id;
    }

    // 顯示文字
    public string DataEditorName()
    {
        return LocalizeName.Msg0;
    }

    // 設定資料
    public void SetData(IEditorData inOther)
    {
        SetData((unitBattle)inOther);
    }

    // 解析 Csv 檔單行資料
    public void ReadCsvLine(string inLine)
    {
        string word = string.Empty;

        // Each call cuts the next ";"-separated field off the front of inLine. A field that does
        // not parse gives 0.
        word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        int value;
        Id = int.TryParse(word, out value) ? value : 0;

        word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        BattleKind = (E_BattleKind)(int.TryParse(word, out value) ? value : 0);

        word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        // The third field is the JSON written by WriteCsvLine, and it replaces the whole level
        // list.
        LevelInfo = JsonUtility.FromJson<ListData<unitBattleInfo>>(word).Datas;
    }

    // 寫入 Csv 第一行(標題)
    public string WriteCsvTitle()
    {
        string resultLine = string.Empty;

        resultLine += "Id;";
        resultLine += "Kind;";
        resultLine += "Level;";

        return resultLine;
    }

    // 寫入 Csv 單行資料
    public string WriteCsvLine()
    {
        string resultLine = string.Empty;

        // Id 5 of kind 1 produces "5;1;" followed by the level JSON and a trailing ";".
        resultLine += string.Format("{0};", Id);
        resultLine += string.Format("{0};", (int)BattleKind);
        string json = JsonUtility.ToJson(new ListData<unitBattleInfo>(LevelInfo));
        resultLine += string.Format("{0};", json);
        
        return resultLine;
    }

    // 解析 Csv 檔單行資料(語系)
    public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
    {
        // 關卡名稱
        LocalizeName = inLocalizeDatas.GetMessage(KeyName);

        // Expects LevelInfo to hold at least DifficultyCount entries, because the index is used
        // without a check.
        for (int i = 0; i < DifficultyCount; ++i)
        {
            // 關卡敘述
            LevelInfo[i].LocalizeDescription = inLocalizeDatas.GetMessage(LevelInfo[i].KeyDescription);

            for (var wc = 0; wc < LevelInfo[i].Waves.Count; wc++)
            {
                // 一般說明
                LevelInfo[i].Waves[wc].LocalizeText = inLocalizeDatas.GetMessage(LevelInfo[i].Waves[wc].KeyText);
            }
        }
    }

    // 寫入 Csv 單行資料(語系)
    public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas)
    {
        // 關卡名稱
        outLocalizeDatas[KeyName] = LocalizeName;

        for (int i = 0; i < DifficultyCount; ++i)
        {
            // 關卡敘述
            outLocalizeDatas[LevelInfo[i].KeyDescription] = LevelInfo[i].LocalizeDescription;

            for (var wc = 0; wc < LevelInfo[i].Waves.Count; wc++)
            {
                // 一般說明
                outLocalizeDatas[LevelInfo[i].Waves[wc].KeyText] = LevelInfo[i].Waves[wc].LocalizeText;
            }
        }
    }
    #endregion

    public bool Enable(eBattleDifficulty inType)
    {
        return Enable((int)inType);
    }
    /// <summary>
    /// A null list or a level past the end counts as disabled.
    /// </summary>
    public bool Enable(int inLevel = 0)
    {
        if (LevelInfo == null || inLevel >= LevelInfo.Count)
        {
            return false;
        }
        return LevelInfo[inLevel].Enable;
    }

    public List<StarCondition> StarCondition(eBattleDifficulty inType)
    {
        return this.StarCondition((int)inType);
    }
    public List<StarCondition> StarCondition(int inLevel)
    {
        // Unlike Enable, this and the Drops and GetLevelInfo overloads index LevelInfo with no
        // bounds check.
        return LevelInfo[inLevel].Stars;
    }
    public List<baseGift> Drops(eBattleDifficulty inType)
    {
        return Drops((int)inType);
    }
    public List<baseGift> Drops(int inLevel)
    {
        return LevelInfo[inLevel].GiftList;
    }

    public unitBattleInfo GetLevelInfo(eBattleDifficulty inType)
    {
        return GetLevelInfo((int)inType);
    }
    public unitBattleInfo GetLevelInfo(int inLevel)
    {
        return LevelInfo[inLevel];
    }
}
