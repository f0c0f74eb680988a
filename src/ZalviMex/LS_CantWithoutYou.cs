/*
 * Grants revives up to the first parameter's count, tracked on the shared per-side counter.
 * OnSkillEvent accepts a hit inPara that is positive and at least the fighter's current Hp, then
 * counts the use, refreshes the view and plays the effect. A true result tells the caller the
 * revive applies.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 復活技能
    /// </summary>
    public class LS_CantWithoutYou : BaseLeaderSkill
    {
        #region Properties
        protected int ReviveCount { get { return (int)LeaderData.Parameter[0]; } }

        #endregion

        #region Functions
        public override int GetValue()
        {
            return Counter;
        }

        /// <summary>
        /// The per-fighter value is always 0; only the counter matters for this skill.
        /// </summary>
        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            return 0;
        }

        public override void UpdateViewData()
        {
            if (!IsPlayerSkill)
            {
                return;
            }
            MyBattleView.UpdateViewData(LeaderType, GetValue(), DataAmount, ReviveCount, IsPlayerSkill);
            // When uses reach the limit, for example 2 of 2, the icon hides two seconds later.
            if (GetValue() >= ReviveCount)
            {
                LateDisableIcon(2f);
            }
        }

        public override bool OnSkillEvent(FighterCommander inFighter, int inPara)
        {
            // Rejects a non-positive inPara, a hit smaller than the current Hp, and exhausted
            // uses; for example, Hp 50 with inPara 80 passes while uses remain.
            if (inPara <= 0 || inFighter.Hp > inPara || Counter >= ReviveCount)
            {
                return false;
            }
            CounterPlus();
            UpdateViewData();

            BattleHelper.PlayEffectOnFighter(inFighter, LeaderType);

            return true;
        }

        #endregion
    }
}
