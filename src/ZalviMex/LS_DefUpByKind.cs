/*
 * Raises defence by the first parameter for each distinct feature among the team's non-empty
 * slots; CheckCondition accepts any non-null fighter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 依隊伍中種類數增加防禦力
    /// </summary>
    public class LS_DefUpByKind : BaseLeaderSkill
    {
        #region Properties
        protected int DefRate { get { return (int)LeaderData.Parameter[0]; } }

        #endregion

        #region Functions

        public override int GetValue()
        {
            int tValue = 0;
            // Uses this skill's side list, which includes empty slots that the loop filters out.
            List<FighterCommander> tLeaderFighters = GetFighters();        //給誰祝福
            List<E_Feature> tFeatures = new List<E_Feature>();

            for (int i = 0; i < tLeaderFighters.Count; i++)
            {
                // Empty slots are skipped so they add no feature of their own.
                if (tLeaderFighters[i].IsEmpty)
                {
                    continue;
                }
                if (!tFeatures.Exists(x => x == tLeaderFighters[i].BaseInfo.Feature))
                {
                    tFeatures.Add(tLeaderFighters[i].BaseInfo.Feature);
                }
            }

            // For example, features X, X and Y plus one empty slot give 2 kinds; with a rate of 8
            // the value is 16.
            tValue = tFeatures.Count * DefRate;

            return tValue;
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            if (inFighter == null)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
