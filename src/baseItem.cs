/*
 * Holds one item definition, filled with defaults by Init() or from a JSON record by
 * Init(JSONObject). Its text and level data are looked up each time they are read. Descriptions
 * come from the first SkillID entry through the game-data skill table. Level, MaxLevel and the
 * upgrade checks all go through GetMix, which searches the saved mix-table flags for a recipe that
 * produces this item's ID. When no such recipe exists, the item reads as level 1, already at max
 * level and not upgradable.
 */
using System;
//room系統用Item方式
[Serializable]
public struct baseItem
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";
    public const string LocalizeKeySimpleDesc = "{0}_SimpleDesc";
    
	public baseLocalMessage LocalizeName;
	public int ID;
	public E_Specialty Specialty;
	public E_Property Property;
	public int Star;
	public int MaxCounts;
	public int[] SkillID;
    public string Name => LocalizeName.GetMessage();
    public string KeyName => string.Format(LocalizeKeyName , ID);

	public string IconID;
	public string PictureID;
	public int Price;

	public baseSkill GetSkill(int inIndex)
	{
		// A null array, an index past the end, or a zero ID (Init fills both slots with 0) all
		// return an empty baseSkill without querying the skill table.
		if (SkillID == null || SkillID.Length <= inIndex || SkillID[inIndex] == 0)
		{
			return new baseSkill();
		}

		return ManagerData.GameData.GetSkill(SkillID[inIndex]);
	}

	public string Description
	{
		get
		{
			//Item的功能開發在Skill上
			baseSkill baseSkill = GetSkill(0);
			// The level comes from the saved recipe, so the text changes as the recipe levels up.
			return baseSkill.GetLevelDesc(Level);
		}
	}

    public string SimpleDescription
    {
        get
        {
            //Item的功能開發在Skill上
            baseSkill baseSkill = GetSkill(0);
            return baseSkill.GetLevelSimpleDesc(Level);
        }
    }

    public bool Enable;
	public float CoolDown;		//武器CoolDown
	public bool IsAttackType;	//武器Atk
	public bool IsSupplyType;	//武器Spy

	public void Init()
	{
		ID = 0;
		Specialty = E_Specialty.Medicine;
		Property = E_Property.Physical;
		Star = 1;
		MaxCounts = 1;
	    IconID = string.Empty;
		PictureID = string.Empty;
		Price = 0;
		SkillID = new int[2] { 0, 0 };
		Enable = false;
		CoolDown = 30f;
		IsAttackType = true;
		IsSupplyType = false;
		LocalizeName = new baseLocalMessage();
    }

	public void Init(JSONObject _json)
	{
		ID = _json["ID"].IntNum;
		Specialty = (E_Specialty)_json["Specialty"].IntNum;
		Property = (E_Property)_json["Property"].IntNum;
		Star = _json["Star"].IntNum;
		MaxCounts = _json["MaxCounts"].IntNum;
	    IconID = _json["IconID"].str;
		PictureID = _json["PictureID"].str;
		Price = _json["Price"].IntNum;
		// Only the first two SkillID entries are read, matching the two slots Init creates.
		SkillID = new int[] { _json["SkillID"][0].IntNum, _json["SkillID"][1].IntNum };
		Enable = _json["Enable"].b;

		// These three fields are optional in the JSON. When one is absent, the field keeps its
		// previous value, so calling Init() first yields 30, true and false.
		if (_json.HasField("CoolDown"))
			CoolDown = _json["CoolDown"].f;

		if (_json.HasField("IsAttackType"))
			IsAttackType = _json["IsAttackType"].b;

		if (_json.HasField("IsSupplyType"))
			IsSupplyType = _json["IsSupplyType"].b;
        LocalizeName.Init(_json["LocalizeName"]);
    }

	public unitMix GetMix()
	{
		return ManagerSave.Flags.FindMixByItem(ID);
	}

	public int Level
	{
		get
		{
			unitMix mix = GetMix();
			return mix == null ? 1 : mix.Level;
		}
	}
	public int MaxLevel
	{
		get
		{
			unitMix mix = GetMix();
			return mix == null ? 1 : mix.MaxLevel;
		}
	}
	public bool IsMaxLevel
	{
		get
		{
			unitMix mix = GetMix();
			return mix == null ? true : mix.IsMaxLevel;
		}
	}

	public bool IsEnoughMaterial
	{
		get
		{
			unitMix mix = GetMix();
			// Checks that materials exist for making one unit.
			return mix == null ? false : mix.IsMakeable(1);
		}
	}

	public bool IsAllowLevelUp
	{
		get
		{
			unitMix mix = GetMix();
			return mix == null ? false : mix.IsAllowLevelUp;
		}
	}

	public baseMixLevelData GetLevelData()
	{
		unitMix mix = GetMix();
		return mix == null ? new baseMixLevelData() : mix.GetLevelData();
	}
}
