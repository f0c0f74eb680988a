/*
 * Data containers used by the battle code: skill buffs with a use counter, a resettable record of
 * a chosen skill and target, support items, avatar loadouts, PvP opponent teams, initial item
 * lists, wave progress and critical-hit rates. Most are serializable classes with public fields.
 * The few methods count down a buff, reset the selection record, copy data in from a
 * unitCharacter, or derive values such as a team's ID list or a critical rate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex {
    [System.Serializable]
    public class SkillBuff {
        public eSkillActiveTiming eTiming;
        public int BuffValue = 0;
        public E_Skill_Amount eAmount;
        public int AvaliableCount;        // 버프의 유효 횟수

        /// <summary>
        /// Consumes one use and reports whether the buff is now spent. A count of 100 or more is
        /// never decremented and always returns false. A count of 1 becomes 0 and returns true,
        /// while 2 becomes 1 and returns false.
        /// </summary>
        public bool UseOnceAndCheckIsEmpty()
        {
            if (AvaliableCount >= 100)
            {
                return false;
            }
            return (--AvaliableCount) <= 0 ? true : false;
        }

        public bool IsEmpty()
        {
            // Zero and negative counts both read as spent, so a count driven below zero still
            // reports empty.
            return AvaliableCount <= 0 ? true : false;
        }
    }

    /// <summary>
    /// 스킬에서 정의하느 버프의 타겟 속성값
    /// 스킬의 타겟의 버프 리스트의 Type 속성
    /// </summary>
    [System.Serializable]
    public class BuffInfo {
        public E_SkillKind_Target eType;
        public bool IsGood;
        public int AvaliableCount;
    }

    /// <summary>
    /// As a struct, copies are independent except for SkillList, which is a reference shared by
    /// every copy.
    /// </summary>
    public struct EnemyAIModule
    {
        public bool IsLaunched;
        public bool UseSpecify;
        public FighterCommander SpecifyTarget;
        public baseSkill LaunchSkill;
        public bool IsSuperSkill;
        public List<int> SkillList;

        /// <summary>
        /// Reuses an existing list rather than allocating a new one, so any copy sharing that list
        /// sees it cleared too.
        /// </summary>
        public void Init()
        {
            IsLaunched = false;
            UseSpecify = false;
            IsSuperSkill = false;
            SpecifyTarget = null;

            if (SkillList == null)
            {
                SkillList = new List<int>();
            }
            SkillList.Clear();
        }
    }

    [System.Serializable]
    public class SupportItem
    {
        public string player_id;
        public string player_name;
        public int character_id;
        public int item_id;
        public int count = 1;
        public bool IsUsed;

        public SupportItem() {
            IsUsed = false;
        }
        /// <summary>
        /// Field-by-field copy; the string fields are shared references, but strings are immutable,
        /// so the copy does not change with the source.
        /// </summary>
        public SupportItem(SupportItem inOther) {
            player_id = inOther.player_id;
            player_name = inOther.player_name;   
            character_id = inOther.character_id;
            item_id = inOther.item_id;
            count = inOther.count;
            IsUsed = inOther.IsUsed;
        }
    }

    [System.Serializable]
    public class AvatarSetting
    {
        public int ID;
        public int Level = 1;
        public int EquipID;
        public int EquipLevel = 1;
        public int FriendShipRank = 3;
        /// <summary>
        /// Starts as three zero levels; Set replaces it with a new list built from the character's
        /// skill training.
        /// </summary>
        public List<int> SkillLv = new List<int> { 0, 0, 0 };
        public int CosplayId;

        /// <summary>
        /// Copies identity, level, equipment, skill levels and costume from the character, leaving
        /// FriendShipRank unchanged. inChar and its Equip must both be non-null because both are
        /// dereferenced.
        /// </summary>
        public void Set(unitCharacter inChar)
        {
            ID = inChar.DataID;
            Level = inChar.Level;
            EquipID = inChar.Equip.DataID;
            EquipLevel = inChar.Equip.Level;
            SkillLv = inChar.Training.SkillTraining.ToList();
            CosplayId = inChar.CosplayId;
        }

        /// <summary>
        /// Builds a fresh character from ID and Level only; equipment, skill levels and the other
        /// settings are not applied to it.
        /// </summary>
        public unitCharacter NewUnitCharacter
        {
            get
            {
                unitCharacter retVal = new unitCharacter();
                retVal.SetData(ID);
                retVal.Level = Level;
                return retVal;
            }
        }

        public baseCharacter CharacterData
        {
            get
            {
                return ManagerData.GameData.GetCharacter(ID);
            }
        }
    }

    public class InitBattleItemData
    {
        public List<unitItem> Item;
        public List<int> Count;
        public InitBattleItemData()
        {
            Item = new List<unitItem>();
            Count = new List<int>();
        }

        /// <summary>
        /// Item and Count are parallel lists, and this is the only method shown that adds to them,
        /// keeping Count[i] paired with Item[i].
        /// </summary>
        public void AddData(unitItem inItem, int inCount)
        {
            Item.Add(inItem);
            Count.Add(inCount);
        }
    }

    [System.Serializable]
    public class PvpOpponent
    {
        public string EnemyName;
        public string EnemyId;
        public int EnemyLeaderIdx;
        public int Rank;
        public bool IsFriendshipGame;
        public bool Won;
        public List<AvatarSetting> AvatarSetting;

        public PvpOpponent()
        {
            AvatarSetting = new List<AvatarSetting>();
        }
        public List<AvatarSetting> AvatarList
        {
            get
            {
                // Recreates the list when the field is null, so the derived properties below never
                // see null.
                return AvatarSetting ?? (AvatarSetting = new List<AvatarSetting>());
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the same AvatarSetting list and its entries with the
        /// source.
        /// </summary>
        public PvpOpponent Clone()
        {
            return MemberwiseClone() as PvpOpponent;
        }
        /// <summary>
        /// EnemyLeaderIdx must be a valid index into the avatar list, or the indexer throws.
        /// </summary>
        public int LeaderAvatarId { get { return AvatarList[EnemyLeaderIdx].ID; } }

        /// <summary>
        /// Returns a new list on every call, in avatar order; avatars with IDs 5 and 9 give [5, 9].
        /// </summary>
        public List<int> TeamIdList
        {
            get
            {
                List<int> retVal = new List<int>();
                for(int i=0; i<AvatarList.Count; ++i)
                     retVal.Add(AvatarList[i].ID);

                return retVal;
            }
        }
    }

    /// <summary>
    /// GameManager에게 넘겨줄 뱃틀 결과 정보
    /// 서버로 보내줄 정보
    /// </summary>
    [System.Serializable]
    public class BattleInfo
    {
        public int CurWave;

        public int TotalWave;
        public List<unitWave> WaveList = new List<unitWave>();



    }

    public class CriticalInfo
    {
        public bool IsCritical;
        public bool IsSwap;
        public float SwapRate;

        /// <summary>
        /// Gives 1 when the hit is not critical, whatever IsSwap is. A critical swap gives
        /// SwapRate, and any other critical hit gives the shared BattleHelper.CriticalRate.
        /// </summary>
        public float CriticalRate
        {
            get
            {
                float retVal = 0f;
                if (IsCritical)
                {
                    if (IsSwap)
                    {
                        retVal = SwapRate;
                    }
                    else
                    {
                        retVal = BattleHelper.CriticalRate;
                    }
                }
                else
                {
                    retVal = 1f;
                }
                return retVal;
            }
        }
    }
}
