/*
 * Makes the team leader apply a linked mark skill to its final targets after its last attack, and
 * raises damage dealt to fighters carrying marks. Start subscribes to the leader's last-attack
 * event and caches LeaderData.SkillData; OnDestroy unsubscribes. GetValue scales damage by the
 * number of mark stacks on the fighter passed in.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_MarkMoreDamage : BaseLeaderSkill
    {
        baseSkill markSkill;
        protected float Damage {
            get {
                return LeaderData.Parameter[0];
            }
        }

        protected int Max {
            get {
                return (int)LeaderData.Parameter[1];
            }
        }

        protected override void OnDestroy()
        {
            if (MyBattleMode != null) {
                FighterCommander target = GetTeamLeader();
                if (target != null) {
                    target.RemoveLastAttackEvent(OnLastAttackEvent);
                }
            }

            base.OnDestroy();
        }

        void Start()
        {
            if (MyBattleMode != null) {
                FighterCommander target = GetTeamLeader();
                if (target != null) {
                    target.AddLastAttackEvent(OnLastAttackEvent);
                }
            }

            markSkill = LeaderData.SkillData;
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            int value = inPara;
            if (inFighter.IsDebuffExist(E_SkillKind_Target.MarkSymbol)) {
                SkillBuff deBuff = inFighter.DeBuffMap[E_SkillKind_Target.MarkSymbol];
                // Stacks beyond Max add nothing.
                int count = Mathf.Clamp(deBuff.AvaliableCount, 0, Max);
                float rate = 1.0f + (count * (Damage / 100.0f));
                // Worked example: with Damage 20, Max 3 and 5 stacks, count is 3 and rate is 1.6,
                // so 100 damage becomes 160; rate never exceeds 3.0.
                rate = Mathf.Clamp(rate, 1.0f, 3.0f);
                value = Mathf.CeilToInt(value * rate);
            }

            return value;
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            // Only the team leader's attacks can apply the mark.
            if (inFighter == null || !inFighter.IsTeamLeader) {
                return false;
            }

            // markSkill is assigned in Start, so this roll relies on Start having run.
            return BattleHelper.RandomRange100(markSkill.UseChance);
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }

        private void OnLastAttackEvent(FighterCommander inFighter)
        {
            if (!CheckCondition(inFighter)) {
                return;
            }

            // The mark goes to every fighter in the leader's final target list, not only to the
            // current target.
            BattleHelper.ProcessSkillEffect(markSkill, inFighter.FinalTargetList);
        }
    }
}
