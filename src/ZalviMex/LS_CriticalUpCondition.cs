/*
 * Adds the second parameter's critical bonus while the living team leader's Mp is at or below the
 * first parameter. Start subscribes to the leader's angry-value change event so each change
 * refreshes the view. OnDestroy removes that subscription before the base cleanup. GetValue and
 * CheckCondition apply the same test, so the shown bonus matches the applied one.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 依照隊長狀態條件 加權暴擊
    /// </summary>
    public class LS_CriticalUpCondition : BaseLeaderSkill
    {
        #region Properties
        /// <summary>
        /// An inclusive upper bound: with a limit of 50, Mp 50 still gives the bonus and Mp 51
        /// gives 0.
        /// </summary>
        protected int UperLimit { get { return (int)LeaderData.Parameter[0]; } }
        protected int PlusCritical { get { return (int)LeaderData.Parameter[1]; } }

        #endregion

        #region Functions
        protected override void OnDestroy()
        {
            if (MyBattleMode != null)
            {
                FighterCommander tCommander = GetTeamLeader();
                if (tCommander != null)
                {
                    tCommander.RemoveAngryEvent(OnLeaderAngryChangeEvent);
                }
            }
            base.OnDestroy();
        }

        private void Start()
        {
            if (MyBattleMode != null)
            {
                FighterCommander tCommander = GetTeamLeader();
                // Start runs after Awake, so the battle mode lookup has already been made when the
                // leader is fetched here.
                if (tCommander != null)
                {
                    tCommander.AddAngryEvent(OnLeaderAngryChangeEvent);
                }
            }
        }

        public override int GetValue()
        {
            FighterCommander tLeader = GetTeamLeader();
            if (tLeader == null || tLeader.IsDead || tLeader.Mp > UperLimit)
            {
                return 0;
            }

            return PlusCritical;
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            FighterCommander tLeader = GetTeamLeader();
            if (tLeader == null || tLeader.IsDead)
            {
                return false;
            }

            if (tLeader.Mp > UperLimit)
            {
                return false;
            }

            return true;
        }

        private void OnLeaderAngryChangeEvent(FighterCommander inFighter, int inCurrent, int inTotal)
        {
            // The event's arguments are unused; GetValue recomputes the bonus from the leader's
            // current Mp.
            UpdateViewData();
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            // Only the player side hides its icon, one second after the leader dies.
            if (!IsPlayerSkill)
            {
                return;
            }
            LateDisableIcon(1f);
        }

        #endregion
    }
}
