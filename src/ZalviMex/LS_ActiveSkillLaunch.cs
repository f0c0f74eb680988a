/*
 * Casts the skill from LeaderData after a qualifying fighter's last attack, on targets that
 * fighter selects. Start subscribes OnLastAttackEvent on every fighter of its side and caches the
 * skill. OnDestroy removes those subscriptions before the base class drops the leader events.
 * CheckCondition filters by whether the fighter is the leader, controlled by the second parameter,
 * and by whether it was attacking with a skill.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    public class LS_ActiveSkillLaunch : BaseLeaderSkill
    {
        #region Fields
            
        /// <summary>
        /// Cached in Start and passed by ref to PlaySubEffectRangeAll, which is therefore able to
        /// replace it.
        /// </summary>
        private baseSkill mSkill;

        #endregion

        #region Properties
        /// <summary>
        /// A second parameter of 0 limits the launch to the team leader; any other value lets every
        /// teammate trigger it.
        /// </summary>
        protected bool OnlyTeamLeader { get { return (int)LeaderData.Parameter[1] == 0; } }

        #endregion

        #region Functions
        protected override void OnDestroy()
        {
            if (MyBattleMode != null)                                   //final
            {
                List<FighterCommander> tTeamFighters = GetFighters();
                for (int i = 0; i < tTeamFighters.Count; i++)
                {
                    tTeamFighters[i].RemoveLastAttackEvent(OnLastAttackEvent);
                }
            }
            base.OnDestroy();
        }

        private void Start()
        {
            if (MyBattleMode != null)               //first
            {
                List<FighterCommander> tTeamFighters = GetFighters();
                for (int i = 0; i < tTeamFighters.Count; i++)
                {
                    tTeamFighters[i].AddLastAttackEvent(OnLastAttackEvent);
                }
            }
            mSkill = LeaderData.SkillData;
        }

        /// <summary>
        /// 檢查條件是否成立
        /// </summary>
        /// <returns></returns>
        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            if (inFighter == null)
            {
                return false;
            }
            if (OnlyTeamLeader && !inFighter.IsTeamLeader)        //3303非隊長也需要發動
            {
                return false;
            }
            
            return inFighter.IsSkillAtk;            //角色本身需要是發動技能
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill)
            {//因為會瞬間發動合體技，所以結束攻擊會看隊長是否有存活
                // Replaces the base value refresh: the icon is hidden one second after the leader
                // dies.
                LateDisableIcon(1f);
            }
        }

        private void OnLastAttackEvent(FighterCommander inFighter)
        {
            if (!CheckCondition(inFighter))
            {
                return;
            }

            // The steps run in this order: talk, apply the skill to the fighter's selected
            // targets, play sub-effects, then shake the camera by the skill's shake type.
            ShowTalk(inFighter);
            BattleHelper.ProcessSkillEffect(mSkill, inFighter.SelectSkillTargets(mSkill), E_Property.None);
            BattleHelper.PlaySubEffectRangeAll(ref mSkill, inFighter);
            BattleCameraHelper.CameraShakeByType(mSkill.CamShakeType);
        }

        #endregion
}
}
