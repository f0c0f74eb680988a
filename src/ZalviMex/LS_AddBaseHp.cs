/*
 * Boosts HP: GetValue passes the caller's base value through TransferValueAmount, using the first
 * parameter as the rate and the second as the amount type. OnStartFight shows the team-wide hint
 * only once.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 增加神殿外的基礎生命力
    /// </summary>
    public class LS_AddBaseHp : BaseLeaderSkill
    {
        #region Fields

        /// <summary>
        /// Set on the first OnStartFight, so later fights handled by the same instance show no
        /// hint.
        /// </summary>
        private bool bInit;

        #endregion

        #region Properties
        protected int AddRate { get { return (int)LeaderData.Parameter[0]; } }
        protected E_Skill_Amount Amount { get { return (E_Skill_Amount)(int)LeaderData.Parameter[1]; } }

        #endregion

        #region Functions
        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            // inPara is the value being boosted; how rate and amount type combine is decided by
            // TransferValueAmount.
            int tValue = BattleHelper.TransferValueAmount(inPara, AddRate, Amount);

            return tValue;
        }

        public override void OnStartFight()
        {
            if (bInit)
            {
                return;
            }
            bInit = true;
            ShowHintTextAll();
        }

        #endregion
    }
}
