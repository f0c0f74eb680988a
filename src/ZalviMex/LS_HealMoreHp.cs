/*
 * Raises the amount of heals by a percentage after a separate chance roll decides whether the
 * skill applies.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_HealMoreHp : BaseLeaderSkill
    {
        protected int Chance {
            get {
                // Parameter[0] is used as a 0–100 roll for RandomRange100.
                return (int)LeaderData.Parameter[0];
            }
        }
        protected float Rate {
            get {
                return LeaderData.Parameter[1] / 100.0f;
            }
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            // 治療と発動条件は別
            return BattleHelper.RandomRange100(Chance);
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            // 治療じゃなければそのまま
            if (inPara >= 0) {
                return inPara;
            }
            // Worked example: with inPara -200 and Parameter[1] = 25 (Rate 0.25), value becomes
            // 200 + floor(50) = 250, and -250 is returned.
            int value = Mathf.Abs(inPara);
            value += Mathf.FloorToInt(value * Rate);
            // 戻り値にはマイナスをかけて返す意味で
            // 絶対値を返してから符号を反転している
            // プラスにすると致命的なバグになる
            return -value;
        }
    }
}
