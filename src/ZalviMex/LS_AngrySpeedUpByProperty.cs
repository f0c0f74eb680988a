/*
 * Speeds up Mp gain by the first parameter for each distinct property among the fighters that
 * GetFighterPlayCount returns for this side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    public class LS_AngrySpeedUpByProperty : BaseLeaderSkill
    {
        #region Fields

        protected int SpeedUpRate { get { return (int)LeaderData.Parameter[0]; } }

        #endregion

        #region Functions
        public override int GetValue()
        {
            int tData = 0;
            // For example, fighters with properties A, A and B give two distinct properties; with
            // a rate of 5 the value is 10.
            List<FighterCommander> tFighters = IsPlayerSkill ? BattleHelper.GetFighterPlayCount(MyBattleMode.PlayerFighters) : BattleHelper.GetFighterPlayCount(MyBattleMode.EnemyFighters);
            List<E_Property> tProperties = new List<E_Property>();
            for (int i = 0; i < tFighters.Count; i++)
            {
                if (!tProperties.Exists(x => x == tFighters[i].Property))
                {
                    tProperties.Add(tFighters[i].Property);
                }
            }

            tData = tProperties.Count * SpeedUpRate;

            return tData;
        }
        #endregion
    }
}
