/*
 * Declares callback signatures for fighter events, each passing the FighterCommander concerned: a
 * bare action, a hit point change with critical and heal flags, current and total anger, buff
 * counts, and skill buff notices.
 */
namespace ZalviMex
{
    public delegate void DelegateFighterAction(FighterCommander inFighter);

    public delegate void DelegateHitPointChanged(FighterCommander inFighter, int inValue, bool isCritical, bool isHeal);

    public delegate void DelegateAngryChanged(FighterCommander inFighter, int inCurrent, int inTotal);

    public delegate void DelegateFighterBuff(FighterCommander inFighter, E_SkillKind_Target inType, bool isBuff, int inCount);

    public delegate void DelegateSkillBuffNotify(FighterCommander inFighter, E_SkillKind_Target inType, E_SkillKind inKind, int inValue, E_Skill_Amount inAmount, int inRound);
}
