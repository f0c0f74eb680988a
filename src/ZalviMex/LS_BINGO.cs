/*
 * Counts random BINGO hits up to a limit. CheckCondition rolls the first parameter's chance while
 * the shared per-side counter is below the second parameter, then increments the counter and
 * refreshes the view. OnSkillEvent plays the text prefab and the VFX at a given transform. Start
 * loads both prefabs from Resources and logs a warning for any that is missing.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_BINGO : BaseLeaderSkill
    {
        #region Fields

        protected GameObject BingoPrefab;
        protected GameObject BingoVfx;
        protected string BingoMsg = "BINGO";
        protected string BingoTextPath = "EffectPrefab/UI/VFX_TextBINGO";
        protected string BingoVfxPath = "EffectPrefab/UI/VFX_ItemFree";

        #endregion

        #region Properties
        protected int Chance { get { return (int)LeaderData.Parameter[0]; } }
        protected int MaxLimit { get { return (int)LeaderData.Parameter[1]; } }

        #endregion

        #region Functions

        void Start()
        {
            BingoPrefab = Resources.Load(BingoTextPath) as GameObject;
            if (BingoPrefab == null)
            {
                Debug.LogWarning("BINGO leader skill prefab not found: " + BingoTextPath);
            }

            BingoVfx = Resources.Load(BingoVfxPath) as GameObject;
            if (BingoVfx == null)
            {
                Debug.LogWarning("BINGO leader skill prefab not found: " + BingoVfxPath);
            }
        }

        public override bool CheckCondition(FighterCommander inFighter = null)
        {
            // Once the counter reaches MaxLimit no roll is made; a limit of 3 allows at most three
            // successes.
            if (Counter >= MaxLimit)
            {
                return false;
            }

            if (!BattleHelper.RandomRange100(Chance))
            {
                return false;
            }

            // The counter rises before the refresh so the displayed count includes this hit.
            CounterPlus();
            UpdateViewData();

            return true;
        }

        public override int GetValue()
        {
            // Clamped so the displayed count stays within 0..MaxLimit even if the shared counter
            // is moved elsewhere.
            return Mathf.Clamp(Counter, 0, MaxLimit);
        }

        public override void UpdateViewData()
        {
            // Passes MaxLimit as the extra parameter so the view can show the count against its
            // limit.
            MyBattleView.UpdateViewData(LeaderData.eType, GetValue(), LeaderData.eAmount, MaxLimit, IsPlayerSkill);
        }

        public override bool OnSkillEvent(Transform inTran)
        {
            if (inTran == null)
            {
                return false;
            }

            // Both calls receive the prefabs loaded in Start, which may be null when the load
            // failed.
            MyBattleView.PlayTexHud(BingoPrefab, inTran, BingoMsg);
            MyBattleView.PlayUiVfx(BingoVfx, inTran);

            return base.OnSkillEvent(inTran);
        }

        #endregion
    }
}
