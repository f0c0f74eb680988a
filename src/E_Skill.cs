// 普通攻擊前有5個技能欄(baseEnemy.SkillLv: 1 ~ 5)
public enum E_Skill
{
    /// <summary>
    /// Normal is fixed at 5, the only named member.
    /// </summary>
    Normal = 5
}
