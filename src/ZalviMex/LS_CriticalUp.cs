/*
 * Applies to player-side fighters only while the battle mode reports no healing so far.
 * OnSkillEvent hides the icon after one second and returns the base result, false.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 未曾治療時暴擊上升
    /// </summary>
    public class LS_CriticalUp : BaseLeaderSkill
    {
        #region Fields
        #endregion

        #region Properties
        #endregion

        #region Functions
        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            // A null fighter or an enemy-side fighter never qualifies, whichever side this skill
            // belongs to.
            if (inFighter == null || inFighter.MySide == E_Side.Enemy)
            {
                return false;
            }

            return !MyBattleMode.IsEverHeal;
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            LateDisableIcon(1f);

            return base.OnSkillEvent(inFighter);
        }

        #endregion
    }
}
