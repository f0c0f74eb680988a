/*
 * When the team leader makes a normal attack, awake teammates may each follow with a combo attack
 * on the leader's target. Candidates from GetMemberAwake are shuffled and capped by the second
 * parameter. Each candidate then rolls the first parameter's chance on its own. The leader talks
 * as soon as at least one is picked, and a coroutine runs the picked attackers one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex
{
    /// <summary>
    /// 隊長攻擊另外連擊 
    /// </summary>
    public class LS_ComboAtkByTeammate : BaseLeaderSkill
    {
        #region Fields

        /// <summary>
        /// The wait before each follow-up attacker, divided by the current battle speed.
        /// </summary>
        public float delay = 0.7f;

        #endregion

        #region Properties
        protected int RandomRate { get { return (int)LeaderData.Parameter[0]; } }
        protected int MemberCount { get { return (int)LeaderData.Parameter[1]; } }

        #endregion

        #region Functions

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            bool bResult = false;

            FighterCommander tFighter = GetTeamLeader();

            if (inFighter == null || !inFighter.IsTeamLeader || tFighter.IsDead)
            {
                return bResult;
            }

            if (inFighter.NowSkill.ID != inFighter.NormalAttackID)    //only team leader attack play
            {
                return bResult;
            }

            if (!tFighter.CheckControlable())
            {
                return bResult;
            }
            List<FighterCommander> tFighters = BattleHelper.GetMemberAwake(tFighter.TeamList);

            if (tFighters.Count == 0)
            {
                return bResult;
            }

            // 做攻擊隊伍排順序
            System.Random rnd = new System.Random();
            // Sorting on random keys shuffles the list, so which teammates fall inside the cap
            // changes from call to call.
            var tF = tFighters.OrderBy(x => rnd.Next());
            tFighters = tF.ToList<FighterCommander>();

            // A second parameter of 0 or below uses a cap of 10; a value of 2 considers only the
            // first two shuffled teammates, each rolling separately, so zero to two may attack.
            int tCount = MemberCount > 0 ? MemberCount : 10;        //連擊成員數，0表示全員
            List<FighterCommander> tAttackers = new List<FighterCommander>();
            for (int i = 0; i < tFighters.Count && i < tCount; i++)
            {
                if (BattleHelper.RandomRange100(RandomRate))        //每隻角色 擁有單一機率
                {
                    tAttackers.Add(tFighters[i]);
                }
            }

            // When no roll succeeds, nothing is started and false is returned.
            if (tAttackers.Count == 0)
            {
                return bResult;
            }

            bResult = true;
            MyBattleView.ShowLeaderSkillTalk(tFighter);
            StartCoroutine(ProcessComboAttack(tAttackers, tFighter));

            return bResult;
        }

        private IEnumerator ProcessComboAttack(List<FighterCommander> inAttacker, FighterCommander inFighter)
        {
            for (int i = 0; i < inAttacker.Count; i++)
            {
                // Each attacker's info UI shows before its own wait, and the leader's current
                // target is read at each attack, so a target that changes mid-sequence is
                // followed.
                MyBattleView.ShowFighterInfoUI(inAttacker[i], false);

                yield return new WaitForSeconds(delay / BattleHelper.GetNowSpeed);

                inAttacker[i].OnComboAttack(inFighter.CurrentTarget);
            }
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
