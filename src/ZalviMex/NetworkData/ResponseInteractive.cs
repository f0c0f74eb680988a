/*
 * Reply to an interaction: remaining uses, cooldown and reset times, the character's new mood,
 * level and experience, and rewards. Nothing in this class fills the four Diff properties. Action
 * casts the raw int to the enum.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class ResponseInteractive
    {
        public int action;
        public int amount; // 剩餘次數
        public string time; // 散步冷卻結束(ms)
        public string retime; // 次數重置時間(ms)
        public int character_id;
        public int character_mood;
        public int character_lv;
        public int character_totalexp;
        public int character_exp;
        public RewardData reward;

        public int AmountDiff { get; set; }
        public int MoodDiff { get; set; }
        public int LevelDiff { get; set; }
        public int TotalExpDiff { get; set; }

        public EInteractiveAction Action
        {
            get { return (EInteractiveAction)action; }
        }
    }
}
