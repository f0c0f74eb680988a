/*
 * Defines star-count rewards for a chapter, with three tiers of gift lists. The reward is edited
 * through the IEditorData members, which clone it and read or write it as a ";"-separated CSV
 * line. GetReward chooses a tier by level.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NewStarGiftData
{
    public List<baseGift> GiftList;
    
    public NewStarGiftData() { Reset(); }
    public NewStarGiftData(NewStarGiftData inOther)
    {
        // Only the list is new, and it holds the same gift elements.
        GiftList = new List<baseGift>(inOther.GiftList);
    }

    public void Reset()
    {
        GiftList = new List<baseGift>();
    }
}

[System.Serializable]
public class unitNewStarReward : IEditorData {
	
	public int ID;
	public int ChapterIndex;
	public int StarCount;
	public string Name;
	public List<NewStarGiftData> GiftList;
	
	public unitNewStarReward() {
		Reset();
	}

    IEditorData IEditorData.Clone()
    {
        return Clone();
    }

	public void Reset() {
		ID = ChapterIndex = 0;
		// New rewards default to 30 stars and three empty gift tiers.
		StarCount = 30;
		Name = string.Empty;
        GiftList = new List<NewStarGiftData>();
        for (int i = 0; i < 3; ++i )
        {
            GiftList.Add(new NewStarGiftData());
        }
	}
	
	public void SetData(unitNewStarReward inOther) {
		ID = inOther.ID;
		Name = inOther.Name;
		ChapterIndex = inOther.ChapterIndex;
		StarCount = inOther.StarCount;
		// Each tier is copied into a new NewStarGiftData, so the clone's tier lists are separate
		// objects.
		GiftList = inOther.GiftList.ConvertAll(x => x = new NewStarGiftData(x));
	}
	
	public unitNewStarReward Clone() {
		var clone = new unitNewStarReward();
		clone.SetData(this);
		return clone;
	}
	
	#region IEditorData members...
	
	// 區分是否為同一組資料
	public int DataEditorId() {
		return ID;
	}
	
	// 顯示文字
	public string DataEditorName() {
		// Chapter 2, 30 stars and the name "A" give "第02章 30星 A".
		return string.Format("第{0:00}章 {1}星 {2}", ChapterIndex, StarCount, Name);
	}
	
	// 設定資料
	public void SetData(IEditorData inOther) {
		SetData((unitNewStarReward)inOther);
	}
	
	// 解析 Csv 檔單行資料
	public void ReadCsvLine(string inLine) {
		string word = string.Empty;
		
		// Fields are read as Id, Name, ChapterIndex and StarCount, then one JSON gift list per
		// tier. Numbers that do not parse give 0.
		word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		int value;
		ID = int.TryParse(word, out value) ? value : 0;

        word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        Name = string.IsNullOrEmpty(word) ? string.Empty : word;
		
		word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		ChapterIndex = int.TryParse(word, out value) ? value : 0;
		
		word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
        StarCount = int.TryParse(word, out value) ? value : 0;

        for (int i = 0; i < 3; ++i)
        {
            word = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
            // An empty tier field, or JSON that gives null, leaves that tier's gifts as they were.
            if (!string.IsNullOrEmpty(word))
            {
                var itemList = JsonUtility.FromJson<ListData<baseGift>>(word);
                // Expects GiftList to hold at least three tiers, as Reset creates.
                if (itemList != null) GiftList[i].GiftList = itemList.Datas;
            }
        }
	}
	
	// 寫入 Csv 第一行(標題)
	public string WriteCsvTitle() {
		string resultLine = string.Empty;
		
		resultLine += "Id;";
		resultLine += "Name;";
		resultLine += "ChapterIndex;";
		resultLine += "StarCount;";
        resultLine += "GiftList;";

		return resultLine;
	}
	
	// 寫入 Csv 單行資料
	public string WriteCsvLine() {
		string resultLine = string.Empty;
		
		resultLine += string.Format("{0};", ID);
		resultLine += string.Format("{0};", Name);
		resultLine += string.Format("{0};", ChapterIndex);
		resultLine += string.Format("{0};", StarCount);

        // Each tier is written as its own JSON field, in the same order that ReadCsvLine reads
        // them.
        for (int i = 0; i < GiftList.Count; ++i)
        {
            string json = JsonUtility.ToJson(new ListData<baseGift>(GiftList[i].GiftList));
            resultLine += string.Format("{0};", json);
        }
		
		return resultLine;
	}
	
	// 解析 Csv 檔單行資料(語系)
	public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas) {
	}
	
	// 寫入 Csv 單行資料(語系)
	public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas) {
	}
	#endregion
	
	
	// 取得獎勵
	public List<baseGift> GetReward(int inLevel) {
        var count = GiftList.Count;
        if(count == 0) 
        {
            // With no tiers a new empty list is returned.
            return new List<baseGift>();
        }

        // Out-of-range levels are clamped. With three tiers, 5 picks tier 2 and -1 picks tier 0.
        // The stored list itself is returned, so changing it changes the reward.
        inLevel = Mathf.Clamp(inLevel, 0, count - 1);
		return GiftList[inLevel].GiftList;
	}
    public List<baseGift> GetReward(eBattleDifficulty inLevel)
    {
        return this.GetReward((int)inLevel);
    }
}
