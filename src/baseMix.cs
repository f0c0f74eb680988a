/*
 * Defines mix recipes: fail data, per-level upgrade costs and the recipe itself, built from
 * materials, a gift item and a price. Name, item, skill and description calls chain through the
 * gift's item id into the game data.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public struct baseMixFail {
	
	public int			FailID;
	public E_OwnerKind	FailKind;
	
	public void Init()
	{
		FailID = 0;
		FailKind = E_OwnerKind.Equip;
	}
}

[System.Serializable]
public struct baseMixLevelData {

	public int CreativePoint;   //創造性
	public int MaterialId;      //素材
	public int Count;           //個數

	public void Init() {
		CreativePoint = 0;
		MaterialId = 0;
		Count = 0;
	}
}

[System.Serializable]
public struct baseMix {
	/// <summary>
	/// With ID 12 this formats to "12_Name".
	/// </summary>
	public const string LocalizeKeyName = "{0}_Name";

	public baseLocalMessage LocalizeName;

	public int			ID;
	public baseElement[]Materials;
	public baseGift		Gift;
	public int			Price;
	public int			MakerTime;
	public bool			Enable;
	public List<baseMixLevelData> LevelDatas;

	public string KeyName {
		get { return string.Format(LocalizeKeyName, ID); }
	}
	public string Name { get { return LocalizeName.GetMessage(); } }

	public bool IsEmpty { get { return ID == 0; } }

	public void CopyLevelData(baseMix inOther)
	{
		// Builds a new list from the other recipe's level data, so later adds and removes on
		// either list don't affect the other.
		LevelDatas = new List<baseMixLevelData>(inOther.LevelDatas);
	}

	public int ItemId
	{
		get { return Gift.GiftID; }
	}

	public int MaxLevel
	{
		get
		{
			// Level 1 needs no entry, so entry i holds the cost of going from level i+1 to i+2.
			// Two entries give a maximum level of 3.
			return LevelDatas.Count + 1;
		}
	}
	// 道具 API
	public baseItem GetItem() {
		return ManagerData.GameData.GetItem(ItemId);
	}

	// 技能 API
	public baseSkill GetSkill() {
		// Uses the first skill of the gift's item.
		return GetItem().GetSkill(0);
	}

	// 技能說明 API
	public string GetLevelDesc(int inLevel) {
		return GetSkill().GetLevelDesc(inLevel);
	}

	// 技能說明(Simple) API
	public string GetLevelSimpleDesc(int inLevel) {
		// Makes the same GetLevelDesc call as GetLevelDesc.
		return GetSkill().GetLevelDesc(inLevel);
	}

	public void Init()
	{
		ID = 0;
		// Three material slots are allocated, left at their default values.
		Materials = new baseElement[3];
		Gift = new baseGift();
		Gift.Init();
        LevelDatas = new List<baseMixLevelData>();
        MakerTime = 0;
		Price = 0;
		Enable = false;
        LocalizeName = new baseLocalMessage();
	}
}
