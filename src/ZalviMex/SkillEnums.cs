// 技能、隊長技能與AI資料用的列舉

public enum E_SkillKind { None, Instant, Condition, Promotion, Reduction, AddFunction, nData }

/// <summary>
/// Members take implicit ints in declaration order, so inserting a member renumbers every member
/// after it.
/// </summary>
public enum E_SkillKind_Target
{
    None, HP, MP, ATK, DEF, Speed, Angry, CriticalRate, TotalHP, NowHP, TotalATK, TotalDEF, Damage,
    Invisible, Invincible, Guard, Provoke, AttackTwice, BloodSucking, MarkSymbol, Revive,
    /// <summary>
    /// Each of these twelve statuses has a matching Invalid entry and a Remove entry below, listed
    /// in the same order.
    /// </summary>
    Silence, Confusion, Fascination, Poison, AttackSelf, Paralysis, Depressed, Imprison, Curse, Freeze, Burn, Disable,
    SilenceInvalid, ConfusionInvalid, FascinationInvalid, PoisonInvalid, AttackSelfInvalid, ParalysisInvalid, DepressedInvalid,
    /// <summary>
    /// The last four Invalid entries have no status of the same name above them.
    /// </summary>
    ImprisonInvalid, CurseInvalid, FreezeInvalid, BurnInvalid, DisableInvalid, ControlInvalid, AtkDownInvalid, DefDownInvalid,
    SwitchPropertyInvalid,
    RemoveSilence, RemoveConfusion, RemoveFascination, RemovePoison, RemoveAttackSelf, RemoveParalysis, RemoveDepressed,
    /// <summary>
    /// AtkDown and DefDown appear only in their Invalid and Remove forms, and RemoveAllBuff has no
    /// Invalid counterpart.
    /// </summary>
    RemoveImprison, RemoveCurse, RemoveFreeze, RemoveBurn, RemoveDisable, RemoveAtkDown, RemoveDefDown, RemoveAllBuff,
    Physical, Fire, Ice, Earth, Thunder, RandomProperty, AntiFire, AntiIce
}

public enum E_Skill_Amount { None, Unit, Percent, Fraction, Second }

/// <summary>
/// Self is 0, and One to Four equal their counts as ints, e.g. Three is 3; All is 5.
/// </summary>
public enum E_Skill_Range { Self, One, Two, Three, Four, All }

public enum E_Skill_Startup { Initiative, Passive }

/// <summary>
/// None is 0, which is the value an unset field of this type holds.
/// </summary>
public enum E_Skill_Target { None, OurSide, OtherSide }

/// <summary>
/// A single-member enum: its only value is 0, which is also the default.
/// </summary>
public enum E_Skill_CDAmount { Round }

public enum E_SkillBaseKind { Attack }

public enum E_SkillCharPos { TargetPos }

public enum E_SkillCharAnim { Skill_01 }

public enum eSkillAddType { Replace }

public enum eAttackMovingType { None, WalkMoon }

public enum eAttackShiftingType { None }

public enum eCameraMovementType { None, Stop, FollowCharacter, FollowCharacterFar, Original }

public enum E_AddFuncType { GiftAttck, Tangle, ScreamDuck, PropertyRoller, HealingChich }

public enum E_LaunchTiming { None, Permanent, WaveStart, BossWaveStart, NormalAttacking, NormalAttackEnd, UsingSkills, BeingAttacked, IsDead }

public enum E_LaunchDetail { None, Target, LaunchTarget, SpecificTarget }

/// <summary>
/// Holds only None, which is 0.
/// </summary>
public enum E_LaunchDetailType { None }

public enum E_LaunchTargetType { None }

public enum E_CompareOperator { None, Equal, GreaterThan, LessThan }

public enum E_AISkillLaunchMode { All, RandomOne, SequentialCycle }

/// <summary>
/// LeaderSkillSingleton looks up the class ZalviMex.LS_ plus the member name, except for
/// AtkTwiceByFullAngry and RecoveryHpRound. A member renamed without a matching class therefore
/// resolves to LS_None.
/// </summary>
public enum eLeaderSkill
{
    /// <summary>
    /// None resolves to LS_None.
    /// </summary>
    None, AddBaseHp, AddBaseAttack, AddBaseDefence, ExpUp, BINGO, AddApByExtraHeal, ComboAtkBySameCreature, ComboAtkByTeammate,
    MemberRevive, Savior, UseItemPlusAtk, DefUpByKind, AngrySpeedUpByProperty, CriticalUp, CriticalUpCondition, CriticalDamageUp,
    HealUpByAttacked, HealMoreHp, CantWithoutYou, ShareDamageBySameCreature, AtkTwiceByFullAngry, RecoveryHpRound, RemoveDebuff,
    ItemCdToZeroBySkill, ActiveSkillLaunch, AddPropertyAttack, MarkMoreDamage, NormalAttackExtent, NormalAttackLaunch, OverWatch, Pluto,
    PublicEvidence, SuckBloodByCondition, UseItemLaunch
}

namespace ZalviMex
{
    public enum eEffectSpawnPos { None, Body }

    /// <summary>
    /// Members take implicit ints in declaration order, with None at 0.
    /// </summary>
    public enum eCameraShakeType
    {
        None, ZeroClock, RightUp, Right, RightDown, Down, LeftDown, Left, LeftUp, Punch,
        UpDownSmall, UpDownNormal, UpDownBig, LeftRightSmall, LeftRightNormal, LeftRightBig, SlantingSmall, SlantingNormal, SlantingBig,
        ShakeRandomBig, ShakeRandom
    }
}
