/*
 * Turns a rank number into a badge icon state and, from 4th place on, an "Nth" label; ranks
 * outside 1 to 100 show "--".
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class RankPositionUI : MonoBehaviour
    {
        public const int MaxDisplayRank = 100;

        public const string PosFormat = "{0}th";
        public const string OverMaxStr = "--";

        public Image RankImage = null;
        public EnumIcon RankEnum = null;
        public Text RankText = null;

        public void Refresh(int inRank)
        {
            // Zero, negative ranks and anything above MaxDisplayRank, e.g. 101, get icon state 5
            // and "--".
            if (inRank <= 0 || inRank > RankPositionUI.MaxDisplayRank)
            {
                UIHelper.SetEnum(RankEnum, 5);
                UIHelper.SetText(RankText, RankPositionUI.OverMaxStr);
                UIHelper.SetActive(RankText, true);
            }
            else
            {
                if (inRank > 0 && inRank <= 3)
                {                    
                    // The top three use icon states 0 to 2 with no label, e.g. rank 2 gives state
                    // 1; the clamp cannot change a value in this range.
                    UIHelper.SetEnum(RankEnum, Mathf.Clamp((inRank - 1), 0, 2));
                    UIHelper.SetText(RankText, string.Empty);
                    UIHelper.SetActive(RankText, false);
                }
                else if (inRank <= 10)
                {                    
                    // Ranks 4 to 10 use state 3 and ranks 11 to 50 use state 4, e.g. 7 shows
                    // "7th"; PosFormat always appends "th".
                    UIHelper.SetEnum(RankEnum, 3);
                    UIHelper.SetText(RankText, string.Format(RankPositionUI.PosFormat, ((int)inRank)));
                    UIHelper.SetActive(RankText, true);
                }
                else if (inRank <= 50)
                {                    
                    UIHelper.SetEnum(RankEnum, 4);
                    UIHelper.SetText(RankText, string.Format(RankPositionUI.PosFormat, ((int)inRank)));
                    UIHelper.SetActive(RankText, true);
                }
                else
                {                    
                    // Ranks 51 to 100 share state 5 with the out-of-range case but keep the
                    // numeric label, e.g. "100th".
                    UIHelper.SetEnum(RankEnum, 5);
                    UIHelper.SetText(RankText, string.Format(RankPositionUI.PosFormat, ((int)inRank)));
                    UIHelper.SetActive(RankText, true);
                }                
            }                 
        }
    }
}
