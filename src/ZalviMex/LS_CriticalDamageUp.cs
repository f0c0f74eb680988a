/*
 * A critical-damage skill whose condition always holds; GetFloatValue turns the first parameter
 * into a damage multiplier.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 暴击伤害上升
    /// </summary>
    public class LS_CriticalDamageUp : BaseLeaderSkill
    {
        #region Fields
        #endregion

        #region Properties
        #endregion

        #region Functions
        public override int GetValue()
        {
            return base.GetValue();
        }

        public override float GetFloatValue()
        {
            // For example, 30 gives |1 + 0.3| = 1.3 and -150 gives |1 - 1.5| = 0.5.
            return Mathf.Abs(1f + LeaderData.Parameter[0] / 100f);
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            return true;
        }
        #endregion
    }
}
