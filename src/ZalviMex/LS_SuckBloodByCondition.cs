/*
 * Returns a BloodRate percent of the value passed in as drained HP. It does so only while the
 * leader lives and, if DebuffKind is set, the fighter carries that debuff.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_SuckBloodByCondition : BaseLeaderSkill
    {
        protected int BloodRate {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }

        protected E_SkillKind_Target DebuffKind {
            get {
                return (E_SkillKind_Target)(int)LeaderData.Parameter[1];
            }
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            if (inFighter == null) {
                return false;
            }

            FighterCommander target = GetTeamLeader();
            if (target.IsDead) {
                return false;
            }
            E_SkillKind_Target debuff = DebuffKind;
            // A DebuffKind of None means any fighter qualifies.
            if (debuff == E_SkillKind_Target.None) {
                return true;
            }
            return inFighter.IsDebuffExist(debuff);
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            if (!CheckCondition(inFighter)) {
                // A failed condition returns 0, so nothing is drained.
                return 0;
            }

            return BattleHelper.TransferValueAmount(inPara, BloodRate, E_Skill_Amount.Percent);
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }
    }
}
