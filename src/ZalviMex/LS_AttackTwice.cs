/*
 * Lets a normal attack repeat at full Mp: OnSkillEvent returns true when every condition and a
 * random roll pass, and the caller acts on that result.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 攻擊可連續攻擊兩次
    /// </summary>
    public class LS_AttackTwice : BaseLeaderSkill
    {
        #region Fields

        protected int RandomRate { get { return (int)LeaderData.Parameter[0]; } }

        #endregion

        #region Functions

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            // Full Mp is the only condition here; the roll and the target check happen in
            // OnSkillEvent.
            return inFighter != null && inFighter.Mp >= 100;       //目前只在100%的時候才會發動
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            // The conditions are checked left to right: normal attack, Mp at least 100,
            // CheckAngryPossible, a roll under the first parameter's chance, and a living current
            // target, so the roll happens only after the earlier checks pass.
            if (inFighter.NowSkill.ID == inFighter.NormalAttack.ID && inFighter.Mp >= 100 && inFighter.CheckAngryPossible() && 
                BattleHelper.RandomRange100(RandomRate) && !inFighter.CurrentTarget.IsDead)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
