/*
 * Reports the first leader parameter, rounded down, as this skill's value; the skill itself never
 * fires, because its condition check always returns false.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_ExpUp : BaseLeaderSkill
    {
        public override int GetValue()
        {
            return Mathf.FloorToInt(LeaderData.Parameter[0]);
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            return false;
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            return base.OnSkillEvent(inFighter);
        }
    }
}
