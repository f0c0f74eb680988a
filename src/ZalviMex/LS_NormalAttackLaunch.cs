using UnityEngine;
using System.Collections.Generic;

namespace ZalviMex
{
    /// <summary>
    /// Lets a fighter's normal attack launch the leader's linked skill after a chance roll. Start
    /// subscribes to the last-attack event of every fighter from GetFighters and caches
    /// LeaderData.SkillData; OnDestroy unsubscribes. When CheckCondition passes, the skill's
    /// effect, sub-effects and camera shake are played from the attacker.
    /// </summary>
    public class LS_NormalAttackLaunch : BaseLeaderSkill
    {
        baseSkill mSkill;
        protected bool OnlyTeamLeader {
            get
            {
                // A Parameter[1] value of 0 restricts the skill to the team leader; any other
                // value lets every fighter trigger it.
                return (int)LeaderData.Parameter[1] == 0;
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
                for (int i = 0; i < targetList.Count; ++i) {
                    targetList[i].AddLastAttackEvent(OnLastAttackEvent);
                }
            }

            mSkill = LeaderData.SkillData;
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            if (inFighter == null) {
                return false;
            }

            if (OnlyTeamLeader && !inFighter.IsTeamLeader) {
                // チームリーダーだけ
                return false;
            }

            // Because && short-circuits, the chance roll and the launch-condition check happen
            // only after a normal attack.
            return inFighter.NormalAttackID == inFighter.NowSkill.ID
                && BattleHelper.RandomRange100(mSkill.UseChance) && BattleHelper.SkillConditionCheck(mSkill.LaunchCondition, inFighter, inFighter.CurrentTarget);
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

            // Targets are chosen from the attacker's own current target.
            BattleHelper.ProcessSkillEffect(mSkill, inFighter.SelectSkillTargets(mSkill,inFighter.CurrentTarget));
            BattleHelper.PlaySubEffectRangeAll(ref mSkill, inFighter);
            BattleCameraHelper.CameraShakeByType(mSkill.CamShakeType);
        }
    }
}
