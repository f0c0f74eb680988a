/*
 * Small serializable value types for game data: a gift or reward entry with JSON conversion and an
 * owned-count lookup, an enemy setup that builds runtime character, equipment and AI objects, and
 * a Spine asset reference. EditorGift wraps a gift for editor use.
 */
using UnityEngine;
using System.ComponentModel;
using ZalviMex;

public class EditorGift
{
    public baseGift Gift;
    /// <summary>
    /// baseGift is a struct, so the wrapper holds its own copy; later edits to the source gift do
    /// not reach it.
    /// </summary>
    public EditorGift(baseGift inGift)
    {
        Gift = inGift;
    }
}

[System.Serializable]
public struct baseGift
{
	public E_OwnerKind GiftKind;

	public int GiftID;

	public int GiftCount;

	// 機率
	public int Chances;

	// 品質
	public int Quality;

	// 裝備隨機品質(等於-1時使用Quality)
	[DefaultValue(-1)]
	public int EquipRandomQuality;

	// 裝備隨機型態 (Fix Type/Random Type)
	[DefaultValue(EEquipRandomType.Random)]
	public EEquipRandomType EquipRandomType;

	/// <summary>
	/// DefaultValue only marks a default for tools; these values are actually applied here.
	/// </summary>
	public void Init()
	{
		GiftKind = E_OwnerKind.None;
		GiftID = 0;
		GiftCount = 0;
		Chances = 0;
		Quality = 1;
		EquipRandomQuality = -1;
		EquipRandomType = EEquipRandomType.Random;
	}

	/// <summary>
	/// The JSON keys for chances and quality differ from the field names ("GiftChances",
	/// "GiftQuality"); FromJson reads the same keys, so the two methods must change together.
	/// </summary>
	public JSONObject ToJson()
	{
		JSONObject lGiftData = new JSONObject();
		lGiftData.AddField("GiftKind", (int)GiftKind);
		lGiftData.AddField("GiftID", GiftID);
		lGiftData.AddField("GiftCount", GiftCount);
		lGiftData.AddField("GiftChances", Chances);
		lGiftData.AddField("GiftQuality", Quality);
		lGiftData.AddField("EquipRandomQuality", EquipRandomQuality);
		lGiftData.AddField("EquipRandomType", (int)EquipRandomType);
		return lGiftData;
	}

	public void FromJson(JSONObject inJson)
	{
		GiftKind = (E_OwnerKind)inJson.GetIntValue(2, "GiftKind");
		GiftID = inJson.GetIntValue(0, "GiftID");
		GiftCount = inJson.GetIntValue(0, "GiftCount");
		Chances = inJson.GetIntValue(0, "GiftChances");
		Quality = inJson.GetIntValue(0, "GiftQuality");
		EquipRandomQuality = inJson.GetIntValue(-1, "EquipRandomQuality");
		EquipRandomType = (EEquipRandomType)inJson.GetIntValue(-1, "EquipRandomType");
	}

	/// <summary>
	/// Looks up how many of this gift the player already has. Only Item and Material kinds are
	/// checked; any other kind, or a gift missing from the save, gives 0.
	/// </summary>
	public int OwnerCount
	{
		get 
		{
			switch(GiftKind)
			{
			case E_OwnerKind.Item:
				unitItem lItemPlayer = ManagerSave.Player.FindItem (GiftID);
				return (lItemPlayer == null) ? 0 : lItemPlayer.OwnerCount;
			case E_OwnerKind.Material:
				unitMaterial lMatPlayer = ManagerSave.Player.FindMaterial (GiftID);
				return (lMatPlayer == null) ? 0 : lMatPlayer.Count;
			}
			return 0;
		}
	}
}

[System.Serializable]
public struct baseEnemy
{
	public int ID;
	public int Level;
	public E_GrowClass GrowClass;
	public int AIMold;
	public int Equip;
	public float CharScale;
	public int EquipLevel;
	public int[] SkillLv;	// 1 ~ 5 (0 : Invalid)

	public void Init()
	{
		ID = 0;
		Level = 1;
		GrowClass = E_GrowClass.Soldier;
		AIMold = 0;
		Equip = 0;
		CharScale = 1;
		EquipLevel = 1;
		SkillLv = new int[(int)E_Skill.Normal];
	}

	public void Init(AvatarSetting inAvatar, float inCharScale)
	{
		ID = inAvatar.ID;
		Level = inAvatar.Level;
		// Grow class comes from the character table when ID is set; otherwise the current value is
		// kept. This overload leaves AIMold unchanged.
		GrowClass = ID > 0 ? ManagerData.GameData.GetCharacter(ID).GrowClass : GrowClass;
		Equip = inAvatar.EquipID;
		EquipLevel = inAvatar.EquipLevel;
		// ToArray gives the enemy its own copy of the skill levels.
		SkillLv = inAvatar.SkillLv.ToArray();
		CharScale = inCharScale;
	}

	/// <summary>
	/// Builds a new unitCharacter on every read, or returns null when ID is 0; the SkillLv array is
	/// assigned by reference, so the character shares it.
	/// </summary>
	public unitCharacter Character
	{
		get
		{
			unitCharacter lResult = new unitCharacter();
			if(ID != 0)
			{
				lResult.Character_SetInfo(ID);
				lResult.Level = Level;
				lResult.Info.GrowClass = GrowClass;
				lResult.Training.SkillTraining = SkillLv;
			}
			else
				lResult = null;
			return lResult;
		}
	}

	public unitEquip NewEquip
	{
		get
		{
			unitEquip lResult = new unitEquip();
			lResult.Equip_SetInfo(Equip);
			lResult.Level = EquipLevel;
			return lResult;
		}
	}

	public unitAI NewAI
	{
		get
		{
			unitAI lResult = null;
			if(AIMold > 0)
			{
				lResult = new unitAI();
				lResult.AI_SetInfo(AIMold);
			}
			return lResult;
		}
	}
}

[System.Serializable]
public struct baseSpineModule
{
	public string sData;
	public string sName;

	public void Init()
	{
		sData = string.Empty;
		sName = string.Empty;
	}

	public void Init(string _data, string _name)
	{
		sData = _data;
		sName = _name;
	}
}
