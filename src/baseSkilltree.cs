/*
 * Skill tree node master data. Each node has an ID, a difficulty property, a CP value, up to four
 * prerequisite skill IDs, an optional mix ID, an enabled flag and a required event ID, plus a
 * localized name and description. Init(JSONObject) resets the struct and then reads each field by
 * name from the JSON, including both localized messages.
 */
using System;

[Serializable]
public struct baseSkilltree
{
    /// <summary>
    /// Sets the PreSkills array length; Init(JSONObject) reads exactly this many entries from the
    /// "PreSkills" array.
    /// </summary>
    public const    int     MaxPreSkillCount        = 4;
    
    /// <summary>
    /// 名称（英語）キー
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";

    public const string LocalizeKeyDescription = "{0}_Description";

    /// <summary>
    /// 名称、説明文（翻訳）
    /// </summary>
    public baseLocalMessage     LocalizeName;
    public baseLocalMessage     LocalizeDescription;

    public int ID;
    public E_Property Property;                 //--- 難易度属性
    public int MixId;                           //--- 合成スキルの場合 合成スキルMixID / 通常スキルの場合0
	public int Cp;
	public int[] PreSkills;

	public bool Enable;

    public int RequestEventID;

    public string KeyName
    {
        get
        {
            return string.Format( LocalizeKeyName, ID );
        }
    }
    
    /// <summary>
    /// スキルの名称
    /// </summary>
    public string Name
    {
        get
        {
            return LocalizeName.GetMessage();
        }
    }

    public string KeyDescription
    {
        get
        {
            return string.Format( LocalizeKeyDescription, ID );
        }
    }
    
    /// <summary>
    /// スキルの効果説明文
    /// </summary>
    public string Description
    {
        get
        {
            return LocalizeDescription.GetMessage();
        }
    }
    
    public bool IsEmpty
    {
        get
        {
            // An ID of 0 or below marks an empty node, which is the state Init leaves behind.
            return ID <= 0;
        }
    }

    public void Init()
    {
        ID						= 0;
        Property                = E_Property.None;
        PreSkills               = new int[MaxPreSkillCount];
        MixId                   = 0;
        Cp						= 0;
        Enable					= false;
        RequestEventID          = 0;
        LocalizeName            = default(baseLocalMessage);
        LocalizeDescription     = default(baseLocalMessage);
	}
	
	public void Init(JSONObject _json)
	{
		// Init must run first because it allocates PreSkills. On a default struct, the loop below
		// would otherwise write into a null array.
		Init();
		
		ID = _json["ID"].IntNum;
        Property = (E_Property)_json["Property"].IntNum;
		
        for( int i = 0; i < MaxPreSkillCount; i++ ){
			PreSkills[i] = _json["PreSkills"][i].IntNum;
        }
        
        MixId = _json["MixId"].IntNum;
		Cp = _json["Cp"].IntNum;
		Enable = _json["Enable"].b;
        RequestEventID = _json["RequestEventID"].IntNum;
        LocalizeName.Init( _json["LocalizeName"] );
        LocalizeDescription.Init( _json["LocalizeDescription"] );
	}
}
