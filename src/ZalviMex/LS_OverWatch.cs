/*
 * Counts each skill the team leader finishes and fires the linked skill from the attacker when
 * UperLimit is reached. Start subscribes to the leader's skill-end event and caches the skill;
 * OnDestroy unsubscribes. The counter then starts over.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_OverWatch : BaseLeaderSkill
    {
        baseSkill mSkill;
        protected int UperLimit {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }

        protected override void OnDestroy()
        {
            if (MyBattleMode != null) {
                FighterCommander target = GetTeamLeader();
                if (target != null) {
                    target.RemoveSkillEndEvent(ReceiveSkillEndEvent);
                }
            }

            base.OnDestroy();
        }

        void Start()
        {
            if (MyBattleMode != null) {
                FighterCommander target = GetTeamLeader();
                if (target != null) {
                    target.AddSkillEndEvent(ReceiveSkillEndEvent);
                }
            }

            mSkill = LeaderData.SkillData;
        }

        public override int GetValue()
        {
            // The clamp keeps the displayed count within 0..UperLimit.
            return Mathf.Clamp(Counter, 0, UperLimit);
        }

        public override void UpdateViewData()
        {
            MyBattleView.UpdateViewData(LeaderType, GetValue(), DataAmount, UperLimit, IsPlayerSkill);
        }

        private void ReceiveSkillEndEvent(FighterCommander inFighter)
        {
            // Worked example: with UperLimit 3, the third skill end brings the counter to 3, which
            // resets it to 0 and fires the skill; the first two ends only refresh the view.
            CounterPlus();
            UpdateViewData();

            // 既定数に達していなければ何もせず終了
            if (Counter < UperLimit) {
                return;
            }
            // カウンターを初期化
            SetCounter(0);

            BattleHelper.ProcessSkillEffect(mSkill, inFighter.SelectSkillTargets(mSkill, inFighter.CurrentTarget));
            BattleHelper.PlaySubEffectRangeAll(ref mSkill, inFighter);
            BattleCameraHelper.CameraShakeByType(mSkill.CamShakeType);

            // セリフ
            LeaderShowTalk();
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (IsPlayerSkill) {
                LateDisableIcon(1.0f);
            }
        }
    }
}
