/*
 * Pushes an item cooldown rate and lower bound, plus a tint colour, to the battle view. It does
 * this once at Start and again on every skill event.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_ItemCdToZeroBySkill : BaseLeaderSkill
    {
        /// <summary>
        /// Inspector-editable tint applied to the item cooldown display.
        /// </summary>
        public Color ZeroCdColor=new Color(0, 0.46f, 0.82f, 0.7f);
        protected float CdRate {
            get {
                return LeaderData.Parameter[0];
            }
        }

        protected float LowerSec {
            get {
                return LeaderData.Parameter[1];
            }
        }

        void Start()
        {
            RefreshItemCd();
        }

        public override bool OnSkillEvent(FighterCommander inFighter = null)
        {
            RefreshItemCd();
            return true;
        }

        private void RefreshItemCd()
        {
            if (MyBattleView != null) {
                // Parameter[0] is the cooldown rate and Parameter[1] the lower limit in seconds.
                MyBattleView.SetItemCoolDownTime(CdRate, LowerSec);
                MyBattleView.SetItemCdColor(ZeroCdColor);
            }
        }
    }
}
