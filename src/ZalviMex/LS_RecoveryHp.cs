/*
 * Turns the number of items used into a percentage that scales the value passed in.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_RecoveryHp : BaseLeaderSkill
    {
        public override int GetValue()
        {
            int allItemCount = 0;
            // A Parameter[0] of 0 is treated as 1 so the division is never by zero.
            float DivideSec=LeaderData.Parameter[0]==0?1.0f: LeaderData.Parameter[0];
            float addRate = LeaderData.Parameter[1];
            
            // 使ったアイテム数を取得
            if (MyBattleView != null) {
                var storedItems = MyBattleView.MyItemController.ItemCountList;
                // Only the first five item slots are counted.
                for (int i = 0; i < 5; ++i) {
                    if (storedItems.Count > i) {
                        allItemCount += storedItems[i];
                    }
                }
            }
            
            // Worked example: 6 items, DivideSec 2 and addRate 5 give floor(15) = 15.
            return Mathf.FloorToInt(allItemCount / DivideSec * addRate);
        }

        float GetRate()
        {
            int value = GetValue();
            return value / 100.0f;
        }

        public override int GetValue(FighterCommander inFighter, int inPara)
        {
            float rate = GetRate();
            // Continuing the example, a rate of 0.15 on inPara 200 gives 30. A negative product
            // comes back as 0, and any other value is unchanged.
            int value = Mathf.CeilToInt(inPara * rate);
            return Mathf.Clamp(value, 0, value);
        }
    }
}
