/*
 * Counts critical last attacks made by any fighter from GetFighters, but only while the team
 * leader lives. When CriticalCount is reached, the count resets and the team leader casts the
 * linked skill. Start subscribes and caches the skill; OnDestroy unsubscribes. The counter is
 * shared across all subscribed fighters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZalviMex
{
    public class LS_Pluto : BaseLeaderSkill
    {
        baseSkill mSkill;
        protected int CriticalCount {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }

        protected override void OnDestroy()
        {
            if (MyBattleMode != null) {
                List<FighterCommander> targetList = GetFighters();
                for (int i = 0; i < targetList.Count; ++i) {
                    targetList[i].RemoveLastAttackEvent(OnLastAttackEvent);
                }
            }

            base.OnDestroy();
        }

        void Start()
        {
            if (MyBattleMode != null) {
                List<FighterCommander> targetList = GetFighters();
                for (int i = 0; i < targetList.Count; ++i) {
                    targetList[i].AddLastAttackEvent(OnLastAttackEvent);
                }
            }

            mSkill = LeaderData.SkillData;
        }

        public override int GetValue()
        {
            // The clamp keeps the displayed count within 0..CriticalCount.
            return Mathf.Clamp(Counter, 0, CriticalCount);
        }

        public override void UpdateViewData()
        {
            MyBattleView.UpdateViewData(LeaderType, GetValue(), DataAmount, CriticalCount, IsPlayerSkill);
        }

        private void OnLastAttackEvent(FighterCommander inFighter)
        {
            if (inFighter == null || !inFighter.IsCritical) {
                return;
            }

            FighterCommander target = GetTeamLeader();
            // Criticals that land while the leader is dead are not counted.
            if (target.IsDead) {
                return;
            }
            CounterPlus();
            UpdateViewData();

            // 既定数に達していなければ何もせず終了
            if (Counter < CriticalCount) {
                return;
            }
            // カウンターを初期化
            SetCounter(0);

            // セリフ
            LeaderShowTalk();
            // The skill comes from the leader with no preset target, so target selection falls
            // entirely to SelectSkillTargets.
            BattleHelper.ProcessSkillEffect(mSkill, target.SelectSkillTargets(mSkill, null));
            BattleHelper.PlaySubEffectRangeAll(ref mSkill, target);
            BattleCameraHelper.CameraShakeByType(mSkill.CamShakeType);
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }
    }
}
