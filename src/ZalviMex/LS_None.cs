/*
 * A leader skill with no effect: its condition is always false and its event defers to the base
 * class.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_None : BaseLeaderSkill
    {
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
