// 前28項依ManagerInfo.AnimName的順序，其後為同一動作的別名
public enum E_Anim
{
    Atk, Atk2, Buff, Charge, Daze1, Daze2, Debuff, Die, Dig, Hit, Hit2, Idle, Jump, Raise, Run, Sit, Sitting,
    Skill_01, Skill_02, Skill_03, Skill_04, Skill_05, Walk, Weak, Win, Catch, Skill_06, Situp,
    /// <summary>
    /// Aliases reuse earlier values, so Attack equals Atk (0) and Dizzy2 equals Daze2 (5).
    /// </summary>
    Attack = Atk, AttackB = Atk2, BeHit = Hit, BeCritHit = Hit2, Dizzy2 = Daze2
}
