/*
 * Extends a fighter's normal attack so that the struck side takes extra splash damage. GetValue
 * computes the extra amount and caches it, together with the side and the critical flag, in
 * fields. OnLastAttackEvent, subscribed on every fighter from GetFighters, later applies that
 * cached damage to each living fighter on that side that was not a final target. GetValue must
 * therefore run before the last-attack event for the values to be current.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZalviMex
{
    public class LS_NormalAttackExtent : BaseLeaderSkill
    {
        /// <summary>
        /// These fields are shared by GetValue and OnLastAttackEvent and are overwritten on each
        /// call.
        /// </summary>
        bool bEnemy;
        int tempDamage;
        bool bCritical;
        protected int ExtraDamageRate {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }

        protected override void OnDestroy()
        {
            if (MyBattleMode != null) {
                List<FighterCommander> targetList = GetFighters();
                for (int i = 0; i < targetList.Count; ++i) {
                    targetList[i].RemoveLastAttackEvent(OnLastAttackEvent);
                }
            }

            base.OnDestroy();
        }

        void Start()
        {
            if (MyBattleMode != null) {
                List<FighterCommander> targetList = GetFighters();
                for(int i = 0;i<targetList.Count;++i) {
                    targetList[i].AddLastAttackEvent(OnLastAttackEvent);
                }
            }
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            int value = inPara;
            bEnemy = true;
            // If the first final target is on the attacker's own side, the splash goes to the team
            // list instead of the enemies.
            if (inFighter.FinalTargetList!=null && inFighter.FinalTargetList.Count>0 && inFighter.FinalTargetList[0].MySide==inFighter.MySide) {
                bEnemy = false;
            }

            List<FighterCommander> srcList = BattleHelper.PickAvailableFighter(bEnemy ? inFighter.EnemyList : inFighter.TeamList);
            int count = srcList.Count;
            if (count == 0) {
                count = 1;
            }
            // The bonus rate is split between the available fighters with integer division. For
            // example, 60 spread over 3 fighters gives 20, while 10 spread over 3 gives 3. A count
            // of 0 is raised to 1 so the division is never by zero.
            int damageRate = ExtraDamageRate / count;
            bCritical = inFighter.IsCritical;
            tempDamage = BattleHelper.TransferValueAmount(value, damageRate, E_Skill_Amount.Percent);
            // Splash damage is at least 1 and at most 99999.
            tempDamage = Mathf.Clamp(tempDamage, 1, 99999);
            value += tempDamage;

            // Reads FinalTargetList[0], so at least one final target must be present.
            BattleHelper.PlayEffectOnFighter(inFighter.FinalTargetList[0], LeaderType);
            return value;
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            if (inFighter == null || inFighter.NowSkill.ID!=inFighter.NormalAttackID) {
                return false;
            }

            return true;
        }

        private void OnLastAttackEvent(FighterCommander inFighter)
        {
            if (inFighter == null || inFighter.NowSkill.ID != inFighter.NormalAttackID) {
                return;
            }

            List<FighterCommander> srcList = BattleHelper.PickAvailableFighter(bEnemy ? inFighter.EnemyList : inFighter.TeamList);
            List<FighterCommander> targetList = inFighter.FinalTargetList;
            for(int i = 0;i<srcList.Count;++i) {
                // Final targets are skipped because they already took the increased value.
                if (targetList.Contains(srcList[i])) { continue; }
                if (!srcList[i].IsDead)
                {
                    srcList[i].UpdateHitPoint(tempDamage, false, bCritical, true, false);
                }
            }
        }
    }
}
