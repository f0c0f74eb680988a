/*
 * Character level and experience as returned after an experience gain, applied to the locally
 * saved character by DoUpdateExp. Call it before reading IsLevelUp or GetInfoString, because it
 * computes the level and total-experience differences that both report. For example, saved level 5
 * and reply level 7 give LevelDiff 2. If the character isn't saved locally, nothing changes.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 獲得經驗後的角色資料
    /// </summary>
    [Serializable]
    public class CharacterExpData
    {
        public int character_id;
        public int character_level;
        public int character_exp;
        public int character_allexp;

        public int LevelDiff { get; protected set; }
        public int TotalExpDiff { get; protected set; }
        public bool IsLevelUp { get { return LevelDiff > 0; } }
        public int NewTotalExp { get { return character_allexp; } }

        public void DoUpdateExp()
        {
            unitCharacter character = ManagerSave.Player.FindCharacter(character_id);
            if (character == null)
            {
                return;
            }
            LevelDiff = character_level - character.Level;
            TotalExpDiff = character_allexp - character.TotalExp;
            character.Level = character_level;
            character.Exp = character_exp;
            character.TotalExp = character_allexp;
        }

        public string GetInfoString()
        {
            return RewardData.GetRewardInfo(new RewardInfo(new List<int> { (int)E_OwnerKind.Exp, character_id, TotalExpDiff }));
        }
    }
}
