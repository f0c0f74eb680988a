/*
 * Revives dead teammates while the team leader lives, with a cap of ReviveLimit revivals across
 * the whole battle. OnSkillEvent collects dead members until the cap is reached, then pauses the
 * battle and starts a coroutine. The coroutine waits reviveDelay, revives each collected fighter,
 * and waits again. It disables the icon once all uses are spent and then resumes the battle.
 * Counter is the shared record of revivals used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZalviMex
{
    public class LS_MemberRevive : BaseLeaderSkill
    {
        public float reviveDelay=1.0f;
        protected int ReviveLimit {
            get {
                return (int)LeaderData.Parameter[0];
            }
        }

        public override void UpdateViewData()
        {
            // The view shows revivals used against ReviveLimit.
            MyBattleView.UpdateViewData(LeaderData.eType, Counter, LeaderData.eAmount, ReviveLimit, IsPlayerSkill);
        }

        public override bool OnSkillEvent(FighterCommander inFighter)
        {
            // リーダー生存中でかつカウンターが最大値以内で
            // カウンターが最大値に達してなければ発動
            FighterCommander leader = GetTeamLeader();
            if (!leader.IsDead) {
                bool bRevive = false;
                List<FighterCommander> TempList = BattleHelper.GetMember(leader.TeamList);
                List<FighterCommander> DeadList = new List<FighterCommander>();
                for (int heroID = 0; heroID < TempList.Count; ++heroID) {
                    // The limit is rechecked for each member. With a limit of 2, a counter of 1
                    // and three dead members, only the first dead member is added, and the counter
                    // ends at 2.
                    if (TempList[heroID].IsDead && Counter < ReviveLimit) {
                        bRevive = true;
                        DeadList.Add(TempList[heroID]);
                        CounterPlus();
                    }
                }

                if (bRevive) {
                    // The pause is held until the coroutine ends, so the battle does not move on
                    // during the revive sequence.
                    SetGamePause(true);

                    MyBattleView.ShowLeaderSkillTalk(leader);
                    leader.PlaySpecifyAnimationRecovery(E_Anim.Buff);
                    UpdateViewData();
                    StartCoroutine(ProcessLeaderSkillRevive(DeadList));
                    return true;
                }
            }

            // Reached when the leader is dead or nobody was revived.
            return base.OnSkillEvent(inFighter);
        }

        private IEnumerator ProcessLeaderSkillRevive(List<FighterCommander> inList)
        {
            yield return new WaitForSeconds(reviveDelay);

            for (int i = 0; i < inList.Count; ++i) {
                MyBattleMode.FighterRevive(inList[i]);
                MyBattleView.ShowFighterInfoUI(inList[i], true,reviveDelay);
            }

            yield return new WaitForSeconds(reviveDelay);

            // 使い切ったら無効化
            if (Counter >= ReviveLimit && IsPlayerSkill) {
                LateDisableIcon(2.0f);
            }

            SetGamePause(false);
        }

        protected override void OnLeaderDead(FighterCommander inFighter)
        {
            if (!IsPlayerSkill) {
                return;
            }
            LateDisableIcon(2.0f);
        }

        protected override void OnLeaderRevive(FighterCommander inFighter)
        {
            if (!IsPlayerSkill) {
                return;
            }

            // カウントが残っていれば有効化
            if (Counter < ReviveLimit) {
                base.OnLeaderRevive(inFighter);
            }
        }

        void SetGamePause(bool bPause)
        {
            if (MyBattleMode != null) {
                MyBattleMode.IsPause = bPause;
            }
        }
    }
}
