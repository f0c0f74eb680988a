/*
 * Removes one random debuff from each living, debuffed teammate when a fighter's skill attack
 * lands. CheckCondition requires full MP and enough HP, while OnSkillEvent requires a skill attack
 * and the same HP check. Both use CheckHp, which compares the fighter's HP percentage with
 * Parameter[0].
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace ZalviMex
{
    public class LS_RemoveDebuff : BaseLeaderSkill
    {
        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            // Mp must be exactly 100.
            if (inFighter == null || inFighter.Mp!=100) { return false; }
            if (!CheckHp(inFighter)) { return false; }
            return true;
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            // Only skill attacks trigger this; the MP check is left to CheckCondition.
            if (inFighter == null || !inFighter.IsSkillAtk) { return false; }
            if (!CheckHp(inFighter)) { return false; }
            // チーム全員を取得
            List<FighterCommander> FighterList = new List<FighterCommander>();
            List<FighterCommander> TempParty = inFighter.TeamList;

            for (int i = 0; i < TempParty.Count; ++i)
            {
                if (TempParty[i] == null || TempParty[i].DeBuffMap == null) { continue; }

                // Dead teammates and those with no debuffs are left out.
                if (!TempParty[i].IsDead && TempParty[i].DeBuffMap.Count > 0)
                {
                    FighterList.Add(TempParty[i]);
                }
            }


            // 対象全員のデバフをランダムで一つ解除
            for (int i = 0; i < FighterList.Count; ++i)
            {
                FighterCommander TempTarget = FighterList[i];
                System.Random r = new System.Random();
                // Any debuff in the map has an equal chance; Next's upper bound is exclusive, so
                // the index stays within range.
                var type = TempTarget.DeBuffMap.ElementAt(r.Next(0, TempTarget.DeBuffMap.Count)).Key;
                TempTarget.RemoveDeBuff(type);
                BattleHelper.PlayEffectOnFighter(TempTarget, eLeaderSkill.RemoveDebuff);
            }

            return true;
        }

        private bool CheckHp(FighterCommander inFighter)
        {
            // Hpが規定値未満なら放棄
            int hpRate = inFighter.Hp * 100 / inFighter.TempTotalHP;
            if (hpRate >= (int)LeaderData.Parameter[0])
            {
                return true;
            }
            return false;
        }
    }
}
