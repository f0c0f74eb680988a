/*
 * How many fragments of one character the player holds, checked against the game table and the
 * saved roster. Summoning needs the character to be absent and at least SummonCount fragments.
 * Training needs it to be present and at least TrainingCount. A table count of 0 disables that
 * use. For example, 8 fragments against SummonCount 10 is not summonable.
 */
namespace ZalviMex.NetworkData
{
    using System;

    /// <summary>
    /// 角色碎片：沒有角色時可召喚，有角色時可培訓
    /// </summary>
    [Serializable]
    public class CharacterFragmentData
    {
        public int character_id;
        public int character_count;

        public int DataId { get { return character_id; } }
        public int FragmentCount { get { return character_count; } }
        public baseCharacter Info { get { return ManagerData.GameData.GetCharacter(character_id); } }
        public E_Feature Feature { get { return Info.Feature; } }
        public int SortJoinType { get { return (int)Info.JoinType; } }

        public unitCharacter GetCharacter() { return ManagerSave.Player.FindCharacter(character_id); }
        public bool CharcterExist { get { return GetCharacter() != null; } }
        public bool Summonable { get { return !CharcterExist && Info.SummonCount > 0 && FragmentCount >= Info.SummonCount; } }
        public bool Trainingable { get { return CharcterExist && Info.TrainingCount > 0 && FragmentCount >= Info.TrainingCount; } }
        public bool Useable { get { return Summonable || Trainingable; } }
    }
}
