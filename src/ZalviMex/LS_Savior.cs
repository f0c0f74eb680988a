/*
 * When its event fires, the living team leader casts the linked skill on a random subset of its
 * targets. The targets are first filtered by an optional element property, then shuffled and cut
 * down to SpecifyCount. If the skill's main effect is damage, each chosen fighter takes calculated
 * damage, with the extra effect applied when its condition is met. Otherwise the skill effect is
 * processed normally, with sub-effects and camera shake. Start caches the skill and resolves the
 * property filter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex
{
    public class LS_Savior : BaseLeaderSkill
    {
        E_Property mSpecifyType;
        baseSkill mSkill;
        protected int SpecifyCount {
            get {
                int count = 0;
                // ランダムなら幅取り得
                int random = (int)LeaderData.Parameter[1];
                if (random > 0) {
                    count = Random.Range(1, random + 1);
                } else {
                    count = (int)LeaderData.Parameter[0];
                }
                return count;
            }
        }

        protected E_SkillKind_Target PropertyKind {
            get {
                return (E_SkillKind_Target)(int)LeaderData.Parameter[2];
            }
        }

        void Start()
        {
            mSkill = LeaderData.SkillData;
            // Parameter[2] selects the element; a result of None disables filtering.
            mSpecifyType = BattleHelper.TransferProperty(PropertyKind);
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            if(mSpecifyType==E_Property.None) {
                // 指定なし
                return true;
            }
            return inFighter.Property == mSpecifyType;
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            FighterCommander target = GetTeamLeader();
            if (target == null || target.IsDead) { return false; }

            // 今使ったスキルと同じ対象範囲を獲得しOrderby的なものでランダムエントリーを作る
            List<FighterCommander> targetList = target.SelectSkillTargets(mSkill);

            List<FighterCommander> candidate = new List<FighterCommander>();
            for(int i = 0;i<targetList.Count;++i) {
                if (!CheckCondition(targetList[i])) {
                    continue;
                }
                candidate.Add(targetList[i]);
            }

            var rnd = new System.Random();
            // Sorting by a random key shuffles the candidates.
            targetList = candidate.OrderBy(x => rnd.Next()).ToList();

            if (targetList.Count == 0) { return false; }

            // 指定人数に抽出し直す
            candidate.Clear();
            // The count is read once so that a random count stays fixed for this cast.
            int count = SpecifyCount;
            for (int i = 0; i < targetList.Count && i < count;++i) {
                candidate.Add(targetList[i]);
            }
            // 発動
            LeaderShowTalk();

            // 相手に特殊効果がない場合は通常ダメージに倣う
            if (BattleHelper.IsMainSkillDamageType(ref mSkill)) {
                // One critical roll is shared by every chosen target.
                bool criticalResult = BattleHelper.RandomRange100(target.CriticalPlusBuff);
                CriticalInfo info = new CriticalInfo { IsCritical = criticalResult, IsSwap = false };
                for(int i = 0;i<candidate.Count;++i) {
                    BattleHelper.PlayEffectOnFighter(candidate[i], mSkill.EffectID, mSkill.SpawnPositionType, true, true);
                    // The extra effect is applied here only if it is not aimed at the caster, not
                    // deferred until after the attack, and its condition holds between the leader
                    // and this target.
                    bool bAddionalEffect = !mSkill.IsExtraEffectToSelf && !mSkill.UseEffectAfterAttack && BattleHelper.SkillConditionCheck(mSkill.ExtraEffectCondition, target, candidate[i]);
                    int beforeFormula = BattleHelper.DamageValue(ref mSkill, bAddionalEffect, candidate[i]);
                    int damage = BattleHelper.DamageFormula(target, candidate[i], beforeFormula, info);
                    candidate[i].UpdateHitPoint(damage, false, false, true, true);
                    if (bAddionalEffect) {
                        candidate[i].AddionalEffect(ref mSkill, target);
                    }
                }
            } else {
                BattleHelper.ProcessSkillEffect(mSkill, candidate);
                BattleHelper.PlaySubEffectRangeAll(ref mSkill, target);
                BattleCameraHelper.CameraShakeByType(mSkill.CamShakeType);
            }
            return true;
        }
    }
}
