/*
 * When inPara is negative, the fighter's Mp is not exactly 100 and a roll under the first
 * parameter's percent chance succeeds, converts the size of inPara into Mp gain as a percentage of
 * the fighter's total HP.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 當被恢復時一定几率AP游標移動
    /// </summary>
    public class LS_AddApByExtraHeal : BaseLeaderSkill
    {
        public override int GetValue()
        {
            return (int)LeaderData.Parameter[0];
        }

        public override bool OnSkillEvent(FighterCommander inFighter, int inPara)
        {
            if (inPara >= 0 || inFighter.Mp == 100 || !BattleHelper.RandomRange100((int)LeaderData.Parameter[0]))
            {
                return false;
            }

            MyBattleView.ShowLeaderSkillTalk(inFighter);
            // For example, inPara of -250 with 1000 total HP adds 250*100/1000 = 25; integer
            // division drops any fraction.
            int tTotal = Mathf.Abs(inPara) * 100 / inFighter.TempTotalHP;
            inFighter.AddAngryValue(tTotal, false);
            BattleHelper.PlayEffectOnFighter(inFighter, eLeaderSkill.AddApByExtraHeal);

            return base.OnSkillEvent(inFighter, inPara);
        }
    }
}
