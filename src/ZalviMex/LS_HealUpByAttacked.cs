/*
 * Counts the damaging hits the team leader takes, capped at MaxHealRate, and uses that count as a
 * percent bonus on heals. Start subscribes OnHitPointChanged to the leader's hit-point event, and
 * OnDestroy removes it. Each hit raises the counter and refreshes the view, and
 * GetValue(inFighter, inPara) turns the current count into extra healing.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_HealUpByAttacked : BaseLeaderSkill
    {
        protected int PlusRate {
            get {
                return (int)LeaderData.Parameter[0];
            }
		}
        protected int MaxHealRate {
            get {
                return (int)LeaderData.Parameter[1];
            }
        }

        protected override void OnDestroy()
        {
            if (MyBattleMode != null) {
                FighterCommander target = GetTeamLeader();
                if (target != null) {
                    target.RemoveHitPointEvent(OnHitPointChanged);
                }
            }

            base.OnDestroy();
        }

        void Start()
        {
			if(MyBattleMode!=null) {
				FighterCommander target=GetTeamLeader();
				if(target!=null) {
					// The subscription is made only if the battle mode and the leader exist at
					// Start; if either is missing, no hits are ever counted.
					target.AddHitPointEvent(OnHitPointChanged);
				}
			}
        }

        public override int GetValue()
        {
            // The clamp keeps the displayed and applied bonus within 0..MaxHealRate.
            return Mathf.Clamp(Counter, 0, MaxHealRate);
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            FighterCommander target = GetTeamLeader();
            return target != null && !target.IsDead;
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            // The heal magnitude is taken as positive, grown by the Percent amount for the current
            // count, and returned negated, as in the other heal skills.
            int value = Mathf.Abs(inPara);
            value += BattleHelper.TransferValueAmount(value, GetValue(), E_Skill_Amount.Percent);
            return -value;
        }

        void OnHitPointChanged(FighterCommander inFighter, int inValue, bool isCritical, bool bHeal)
        {
            // Zero or negative changes and heals do not count as being attacked.
            if (inValue <= 0 || bHeal) {
                return;
            }

            CounterPlus();
            // The counter stops at MaxHealRate, so hits beyond the cap add nothing.
            SetCounter(Mathf.Clamp(Counter, 0, MaxHealRate));

            UpdateViewData();
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }
    }
}
