/// <summary>
/// Holds one character's leader skill: its type, name, parameters, target and skill ID. Init(ref)
/// and NewLeaderData copy these from a baseCharacter, and Init() resets them to empty defaults with
/// three zeroed parameter slots. SkillData looks the skill up by SkillId in ManagerData.GameData on
/// every read, and both Init methods set Counter back to zero.
/// </summary>
public struct LeaderSkillData
{
	//獲得隊長技能的型態,決定參數的意義
	public eLeaderSkill eType;
	//隊長技能名稱
	public string Name;
	//隊長技能參數			---生命回復力、移動速度加成率(%)、連擊數累積(%)
	public float[] Parameter;
	//隊長技能計數器		----戰場特殊用
	public int Counter;
	//隊長技能套用對象
	public E_Skill_Amount eAmount;
	//隊長技能技能ID
	public int SkillId;
	//icon
	public string Icon;

	public baseSkill SkillData
	{
		get{ return ManagerData.GameData.GetSkill (this.SkillId); }
	}

	public void Init()
	{
		this.eType = eLeaderSkill.None;
		this.Name = string.Empty;
		this.Parameter = new float[3];
		this.Counter = 0;
		this.eAmount = E_Skill_Amount.Unit;
		this.SkillId = 0;
		this.Icon = string.Empty;
	}

	public void Init(ref baseCharacter inData)
	{
		this.eType = inData.LeaderSkill;
		this.Name = inData.LeaderTitle;
		this.Parameter = inData.LeaderSkillPara;
		this.Counter = 0;
		this.eAmount = inData.LeaderAmount;
		this.SkillId = inData.LeaderSkillID;
		this.Icon = inData.LeaderIcon;
	}

	public static LeaderSkillData NewLeaderData(ref baseCharacter inChar)
	{
		LeaderSkillData LeaderData = new LeaderSkillData();
		LeaderData.Init(ref inChar);
		return LeaderData;
	}
}
