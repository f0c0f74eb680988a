/*
 * Wraps one owned item. Counts and a UUID from the network sit beside a baseItem looked up by ID
 * in ManagerData.GameData, and most properties forward to that baseItem. UseCount tracks remaining
 * durability: Spend lowers it and FixDurability resets it. SkillInfo rebuilds its skill array from
 * game data on every read, and ItemKind does so too because it reads SkillInfo.
 */
using ZalviMex;

public class unitItem
{
	//持有量
	public int OwnerCount = 0;
	//剩餘耐久點數
	public int UseCount = 0;
	//原始耐久點數
	public int OriCount = 0;
	//道具資料
	public baseItem Info = default(baseItem);
	//物品唯一ID
	public string UUID = string.Empty;

	public unitItem ()
	{
	}

	public void Item_SetInfo (int _dataID)
	{
		Info = ManagerData.GameData.GetItem (_dataID);
	}

	public void SetData (ZalviMex.NetworkData.ItemData inData)
	{
		this.Info = ManagerData.GameData.GetItem(inData.item_id);
		this.UUID = inData.item_uuid;
		// Records how far the server count moved from the previous one before overwriting it. For
		// example, 5 held and 8 received gives CountDiff 3.
		inData.CountDiff = inData.item_count - this.OwnerCount;
		this.OwnerCount = inData.item_count;
	}

	public baseItem ItemInfo
	{
		get{ return Info; }
	}

	//禮物的道具ID
	public int DataID 
	{
		get{ return Info.ID;}
	}

	public string Name
	{
		get{return Info.Name;}
	}

	public E_Specialty Specialty
	{
		get { return Info.Specialty; }
	}

	public E_Property Property
	{
		get { return Info.Property; }
	}

	public int Star
	{
		get { return Info.Star; }
	}

	public string Icon
	{
		get{ return Info.IconID;}
	}

	public string Picture
	{
		get{ return Info.PictureID;}
	}

	public string Description
	{
		get{ return Info.Description;}
	}

	//龍珠技能
	public baseSkill[] SkillInfo
	{
		get 
		{
			baseSkill[] result = new baseSkill[0];
			int length = Info.SkillID.Length;
			// The array always has two slots. With a single skill ID, the second slot keeps its
			// default value.
			result = new baseSkill[2];
			// Every skill gets the item's own Level and MaxLevel, with UnlockLevel set to zero.
			SkillLevelParam param = new SkillLevelParam
			{
				MaxLevel = MaxLevel,
				Level = Level,
				UnlockLevel = 0
			};

			for (int i = 0; i < length; i++)
			{
				result[i] = ManagerData.GameData.GetSkill (Info.SkillID[i]);
				result [i].LevelParam = param;
			}

			return result;
		}
	}

	public E_SkillBaseKind ItemKind
	{
		get{ return SkillInfo[0].SkillBaseKind;}
	}

	public bool IsAttack
	{
		get{ return IsAttackTypeIcon;}
	}

	public bool IsAssist
	{
		get{ return !IsAttackTypeIcon; }
	}

	//可用耐久次數上限
	public int MaxCounts
	{
		get{ return Info.MaxCounts;}
	}
		
	public float CoolDownTime
	{
		get{ return Info.CoolDown;	}
	}

	public bool IsAttackTypeIcon
	{
		get{ return Info.IsAttackType;}
	}

	public bool IsSupplyType
	{
		get{ return Info.IsSupplyType;}
	}

	public void Spend (int _time = 1)
	{
		// Spending is blocked only once durability is at or below zero. UseCount 1 with _time 3
		// becomes -2.
		if (UseCount <= 0)
			return;
		UseCount -= _time;
	}

	public void FixDurability (int _time = 0)
	{
		// Zero or a negative value restores full durability from Info.MaxCounts.
		if (_time <= 0)
		{
			_time = Info.MaxCounts; 
		}
		UseCount = _time;
	}

	//簡易說明
	public string SimpleDescription
	{
		get{ return Info.SimpleDescription; }
	}
		
	//是否為最愛
	public bool Favorite
	{
		get { 
			return ManagerSave.Player.FavoriteItems.Contains (this.UUID);
		}
	}

	//裝備/道具等級
	public int Level
	{
		get { return Info.Level;}
	}

	public int MaxLevel
	{
		get { return Info.MaxLevel; }
	}

	public bool IsMaxLevel
	{
		get { return Info.IsMaxLevel; }
	}

	public unitMix GetMix()
	{
		return Info.GetMix ();
	}

	public baseMixLevelData GetLevelData()
	{
		return Info.GetLevelData ();
	}

	public bool IsEnoughMaterial
	{
		get {return Info.IsEnoughMaterial;}
	}

	public bool IsAllowLevelUp
	{
		get{ return Info.IsAllowLevelUp; }
	}
}
