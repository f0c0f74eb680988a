/*
 * Grants the flat rate in the first parameter to fighters whose property matches the one derived
 * from the second parameter. OnStartFight shows the team hint only once.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 增加基本攻擊力 依據屬性
    /// </summary>
    public class LS_AddPropertyAttack : BaseLeaderSkill
    {
        #region Fields

        private bool bInit;
        /// <summary>
        /// Filled in Start from the second parameter; before that it holds the enum's default
        /// value.
        /// </summary>
        private E_Property mSpecifyType;

        #endregion

        #region Properties
        protected int AddRate { get { return (int)LeaderData.Parameter[0]; } }
        protected E_SkillKind_Target PropertyKind { get { return (E_SkillKind_Target)(int)LeaderData.Parameter[1]; } }

        #endregion

        #region Functions

        private void Start()
        {
            mSpecifyType = BattleHelper.TransferProperty(PropertyKind);
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            // Non-matching fighters get 0; inPara is ignored, so the rate is returned unscaled.
            if (inFighter.Property != mSpecifyType)     
            {
                return 0;
            }
            return AddRate;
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
