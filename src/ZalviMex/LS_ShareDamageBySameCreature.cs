/*
 * Lets the team leader absorb part of the damage an enemy deals to another member. CheckCondition
 * rolls for the effect and stores the result in bShareDamage, which both OnSkillEvent overloads
 * then read. GetValue shrinks the member's damage, and the two-argument OnSkillEvent sends a
 * projectile to the leader and starts a coroutine. After Delay, that coroutine charges the leader
 * ShareRate percent of the damage passed in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace ZalviMex
{
    public class LS_ShareDamageBySameCreature : BaseLeaderSkill
    {
        /// <summary>
        /// Set by CheckCondition and read by the later calls, so CheckCondition must run first in
        /// each hit sequence.
        /// </summary>
        bool bShareDamage;
        protected int Chance {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }
        protected float ShareRate {
            get {
                return LeaderData.Parameter[1];
            }
        }

        protected int OtherChance {
            get {
                return (int)LeaderData.Parameter[2];
            }
        }

        public float Delay=0.5f;

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            FighterCommander teamLeader = GetTeamLeader();
            // Requires an enemy attacker, a non-leader target, a skill whose range is not All, and
            // a living leader.
            if (inFighter.CurrentTarget != null && inFighter.MySide != teamLeader.MySide
                && !inFighter.CurrentTarget.IsTeamLeader && inFighter.NowSkill.SkillRange!=E_Skill_Range.All && !teamLeader.IsDead)
            {

                // Chance applies when the target has the same creature type as the leader, and
                // OtherChance applies otherwise; the skill must also be damage-type.
                if (BattleHelper.RandomRange100(inFighter.CurrentTarget.MyCreatureType==teamLeader.MyCreatureType?Chance:OtherChance) && BattleHelper.IsMainSkillDamageType(ref inFighter.NowSkill)) {
                    ShowTalk(teamLeader);
                    bShareDamage = true;
                } else {
                    bShareDamage = false;
                }
            }
            else
            {
                bShareDamage = false;
            }

            return bShareDamage;
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            // Worked example: with ShareRate 30, the member's 100 damage becomes ceil(70) = 70 and
            // the leader later takes 30. With 101 damage, the split is 68 and 34, because both
            // sides round up.
            float reduceRate = Mathf.Clamp01((100 - ShareRate) / 100.0f);
            float reduceDamage = inPara * reduceRate;
            return Mathf.CeilToInt(reduceDamage);
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            return bShareDamage;
        }

        public override bool OnSkillEvent(FighterCommander inFighter, int inPara)
        {
            if (!bShareDamage) { return bShareDamage; }
            FighterCommander teamLeader = GetTeamLeader();
            if (teamLeader != null && !teamLeader.IsDead)
            {
                GameObject obj = BattleHelper.PlayEffectOnFighter(inFighter, eLeaderSkill.ShareDamageBySameCreature);
                if (obj != null)
                {
                    // エフェクトを跳ばす
                    Vector3 pos = teamLeader.GetTransform().position;
                    pos.y += BattleHelper.GetSkillSpawnTypeOffset(teamLeader.BoundSizeY, eEffectSpawnPos.Body);

                    // The projectile flies for Delay seconds, which matches the coroutine's wait
                    // below.
                    BattleHelper.ProcessProjectileTween(obj, obj.transform.position, pos, Delay, eEffectMoveType.Line);
                }

                // 共有ダメージはエフェクトタイミングに同調
                StartCoroutine(ProcessShareDamage(teamLeader, inPara, Delay,inFighter.IsCritical));
            }
            return bShareDamage;
        }

        IEnumerator ProcessShareDamage(FighterCommander inFighter, int inDamage, float inDuration,bool bCritical)
        {
            yield return new WaitForSeconds(inDuration);
            float reduceRate = Mathf.Clamp01(ShareRate / 100.0f);
            float reduceDamage = inDamage * reduceRate;

            inFighter.UpdateHitPoint(Mathf.CeilToInt(reduceDamage), false, bCritical, true, false);
            // The leader also gains rage scaled by its MP speed buff.
            inFighter.AddAngryValue(inFighter.MpSpeedPlusBuff, false);
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }
    }
}
