/*
 * When a non-leader teammate makes a normal attack, the team leader may follow with a combo attack
 * on that teammate's current target. The chance comes from the first parameter when both share a
 * creature type and from the second otherwise. Both fighters must be controllable, and the
 * attacker must not be flagged IsIdiot. On success the leader's info UI and talk show at once, and
 * a coroutine waits before calling OnComboAttack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZalviMex
{
    /// <summary>
    /// 相同生物攻擊另外連擊 
    /// </summary>
    public class LS_ComboAtkBySameCreature : BaseLeaderSkill
    {
        #region Fields

        /// <summary>
        /// The base wait in seconds, divided by the current battle speed; 1 at speed 2 waits 0.5 s.
        /// </summary>
        public float delay = 1f;

        #endregion

        #region Properties
        protected int SameCreatureRandomRate { get { return (int)LeaderData.Parameter[0]; } }
        protected int OtherRandomRate { get { return (int)LeaderData.Parameter[1]; } }

        #endregion

        #region Functions

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            bool bResult = false;

            if (inFighter.IsTeamLeader)
            {
                return bResult;
            }

            FighterCommander tFighter = GetTeamLeader();

            if (tFighter.IsDead || inFighter == null || inFighter.IsDead)
            {
                return bResult;
            }

            if (inFighter.NowSkill.ID != inFighter.NormalAttackID)
            {
                return bResult;
            }

            // The same creature type uses the first parameter's chance; different types use the
            // second.
            if (!BattleHelper.RandomRange100(inFighter.MyCreatureType != tFighter.MyCreatureType ? OtherRandomRate : SameCreatureRandomRate))
            {
                return bResult;
            }

            if (!tFighter.CheckControlable())
            {
                return bResult;
            }

            if (!inFighter.CheckControlable() || inFighter.IsIdiot)     //prevent ai-fighter is shake by sameAtkType
            {
                return bResult;
            }

            // True is returned at once, although the combo attack itself lands only after the
            // coroutine's wait.
            bResult = true;
            MyBattleView.ShowFighterInfoUI(tFighter, false);
            MyBattleView.ShowLeaderSkillTalk(tFighter);
            StartCoroutine(ProcessComboAttack(tFighter, inFighter));

            return bResult;
        }

        private IEnumerator ProcessComboAttack(FighterCommander inLeader, FighterCommander inFighter)
        {
            yield return new WaitForSeconds(delay / BattleHelper.GetNowSpeed);
            // The target is read when the wait ends, not when the event fired, so it follows any
            // change to the teammate's target in between.
            inLeader.OnComboAttack(inFighter.CurrentTarget);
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

        #endregion
    }
}
