/*
 * Counts the player's item uses through the battle view's use-item event and casts the linked
 * skill from the team leader every NeedItemCount uses. Start subscribes and caches the skill;
 * OnDestroy unsubscribes. Each counted use updates the view and then tries the event.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_UseItemLaunch : BaseLeaderSkill
    {
        baseSkill mSkill;

        protected int NeedItemCount {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }

        protected override void OnDestroy()
        {
            if (MyBattleView != null) {
                MyBattleView.RemoveUseItemEvent(ReceiveUseItemEvent);
            }

            base.OnDestroy();
        }

        void Start()
        {
            if (MyBattleView != null) {
                MyBattleView.AddUseItemEvent(ReceiveUseItemEvent);
            }

            mSkill = LeaderData.SkillData;
        }

        public override int GetValue()
        {
            int count = Counter;
            if (count == 0) {
                return count;
            }

            // The display wraps at NeedItemCount. With NeedItemCount 3, counters 1, 3, 4 and 6
            // show 1, 3, 1 and 3, so a full cycle reads as full rather than as 0.
            count %= NeedItemCount;
            return count == 0 ? NeedItemCount : count;
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            int count = Counter;
            // Fires only on exact multiples, for example the 3rd and 6th uses with NeedItemCount
            // 3.
            if (count == 0 || (count % NeedItemCount)!=0) {
                return false;
            }

            FighterCommander leader = GetTeamLeader();
            if (leader == null || leader.IsDead) {
                return false;
            }

            BattleHelper.ProcessSkillEffect(mSkill, leader.SelectSkillTargets(mSkill, null));
            LeaderShowTalk();
            return true;
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }

        public override void UpdateViewData()
        {
            MyBattleView.UpdateViewData(LeaderType, GetValue(), DataAmount, NeedItemCount, IsPlayerSkill);
        }

        private void ReceiveUseItemEvent()
        {
            // Item uses are counted only for the player's own skill.
            if (!IsPlayerSkill) {
                return;
            }
            CounterPlus();
            UpdateViewData();
            OnSkillEvent();
        }
    }
}
