/*
 * Wraps one owned character, joining its definition data (Info), looked up by ID in
 * ManagerData.GameData, with per-copy progress: level, experience, equipped item UUID, mood,
 * appetite, costume id and a TrainingData object. One of the SetData overloads must run first,
 * because nearly every getter reads Info. Stats are rebuilt on each read. Each starts from the
 * Info base value plus a growth-class table row at the capped level, then may add a costume
 * percentage buff and the equipped item's final stats, found through ManagerSave.Player. Skill
 * lists are also rebuilt on every access: skills are fetched from game data and a SkillLevelParam
 * is stamped onto each one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviMex.NetworkData;
using ZalviMex;
using Util;
using UnityEngine.Analytics;

/// <summary>
/// 使用者身上具有的娃娃資料
/// </summary>
public class unitCharacter
{
    //baseCharacter基礎的所有資料
    public baseCharacter Info;
    /// <summary>
    /// Per-slot skill levels and max-level progress. Most SetData overloads fill this existing
    /// instance through Training.SetData; only SetData(int) replaces it with a new one.
    /// </summary>
    public TrainingData Training = new TrainingData();

    // --- serialized to network
    public int Level;   //娃娃等級
    public int Exp;     //現在擁有的經驗值
    public int TotalExp;    //已經累積的經驗值 意義同int Exp
    public string EquipUUID;    //裝備名稱
    /// <summary>
    /// Set only by the JSON and copy overloads of SetData; the CharacterData and id overloads leave
    /// any earlier value in place.
    /// </summary>
    public DateTime CreateTime; //裝備創造時間

    //對人氣娃娃才有效果的標記
    //代 : 建立娃娃的時候沒有標記, 登入的時候會把它加到人氣娃娃的頭上
    public bool IsLeader = false;
    //此變數是為了 [陪玩] 功能
    public int MoodValue = 0; // 心情
    /// <summary>
    /// Appetite reads any value of 0 or below as Full and any positive value as Hungry.
    /// </summary>
    public int AppetiteValue = 0; // 飢餓

    /// <summary>
    /// Filled from the JSON "cosplay" field and by the copy overload; the other SetData overloads
    /// leave it unchanged.
    /// </summary>
    public int CosplayId = 0;


    public unitCharacter() {}

    /// <summary>
    /// The clone gets the same Info reference. Its Training is filled through the clone's own
    /// TrainingData instance instead of taking the source's object.
    /// </summary>
    public unitCharacter Clone()
    {
        unitCharacter clone = new unitCharacter();
        clone.SetData(this);
        return clone;
    }

    /// <summary>
    /// Mood bands: 10 or below is Bad, 11 to 20 is Normal, 21 and above is Great, as the Mood
    /// property reads them.
    /// </summary>
    public const int MoodWorseMax = 10; // 不滿意的標準分數
    public const int MoodOrdinaryMax = 20; // 普通的標準分數
    public const int MoodGreat = 21; // MoodOrdinaryMax = 20, that will be great

    /// <summary>
    /// 娃娃身材大小
    /// </summary>
    public eCharacterSize MySize
    {
        get { return Info.Size; }
    }

    /// <summary>
    /// 輸出心情比例
    /// </summary>
    public void GetMoodRank(out int outRankValue, out int outRankMax)
    {
        // Reports progress inside the current band. MoodValue 15 gives value 5 of max 10.
        // MoodValue 25 gives value 5 of max 1, so in the top band the value can exceed the max. A
        // negative MoodValue lands in the first band as a negative value.
        if (MoodValue <= MoodWorseMax)
        {
            outRankValue = MoodValue;
            outRankMax = MoodWorseMax;
        }
        else if (MoodValue <= MoodOrdinaryMax)
        {
            outRankValue = MoodValue - MoodWorseMax;
            outRankMax = MoodWorseMax;
        }
        else
        {
            outRankValue = MoodValue - MoodOrdinaryMax;
            outRankMax = 1;
        }
    }


    /// <summary>
    /// 娃娃心情
    /// </summary>
    public ECharMood Mood { get { return (MoodValue <= MoodWorseMax ? ECharMood.Bad : (MoodValue <= MoodOrdinaryMax ? ECharMood.Normal : ECharMood.Great)); } }

    /// <summary>
    /// 娃娃飢餓程度
    /// </summary>
    public ECharAppetite Appetite { get { return AppetiteValue <= 0 ? ECharAppetite.Full : ECharAppetite.Hungry; } }

    /// <summary>
    /// 娃娃生物形態
    /// </summary>
    public eCreatureType CreatureType { get { return Info.CreatureType; } }
    /// <summary>
    /// 娃娃性別
    /// </summary>
    public eSexType SexType { get { return Info.SexType; } }

    /// <summary>
    /// 代表目前這隻娃娃碎片的數量。
    /// </summary>
    public int FragmentCount { 
        // Searches the player's fragment list by DataID on every read and returns 0 when there is
        // no entry for this character.
        get { 
            CharacterFragmentData characterFragment = 
                ManagerSave.Player.CharacterFragments.Find(delegate(CharacterFragmentData x) {
                    return x.character_id == DataID; 
            });
            if (characterFragment == null) {
                return 0; 
            } else {
                return characterFragment.character_count;
            }
        } 
    }
    /// <summary>
    /// 是否所有的技能都有MaxLevel
    /// </summary>
    public bool AllSkillMaxMaxLevel
    {
        get
        {
            // Each of the three training slots must reach level 5; the first slot below that
            // returns false.
            int needLevel = 5;
            for (int i = 0; i < 3; ++i)
            {
                if (Training.GetSkillLevel(i) < needLevel)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 這隻娃娃的最大等級 Max 是否已經練滿了 Lv50 -> Max -> Max
    /// </summary>
    public bool IsMaxMaxLevel { get { return Training.GetMaxLevel(Info.JoinType) >= TrainingData.MaxMaxLevel; } }
    /// <summary>
    /// 代表這隻娃娃的 Lv是不是練滿了這種等級出現傷害為極大的狀況
    /// </summary>
    public bool IsTrainingMax { get { return AllSkillMaxMaxLevel && IsMaxMaxLevel; } }
    /// <summary>
    /// 代表這隻娃娃目前最大的等級是幾級
    /// </summary>
    public int CurrentMaxLevel { get { return Training.GetMaxLevel(Info.JoinType); } }
    /// <summary>
    /// 這隻娃娃目前養成到的那一級
    /// </summary>
    public int TrainingLevel { get { return 0; } }

    /// <summary>
    /// Always uses skill 10001 and ignores Info.NormalAttackSkill, with fixed level values of max
    /// 1, level 1, unlock 0.
    /// </summary>
    public baseSkill NormalAtk
    {
        get
        {
            baseSkill _skill = ManagerData.GameData.GetSkill(10001);
            _skill.LevelParam = new SkillLevelParam()
            {
                MaxLevel = 1,
                Level = 1,
                UnlockLevel = 0
            };

            return _skill;
        }
    }
    /// <summary>
    /// Uses Info.NormalAttackSkill when it is positive and otherwise falls back to 10001, the same
    /// choice NormalAttackID makes.
    /// </summary>
    public baseSkill NewNormalAttack
    {
        get
        {
            baseSkill _skill;
            if (Info.NormalAttackSkill > 0)
                _skill = ManagerData.GameData.GetSkill(Info.NormalAttackSkill);
            else
                _skill = ManagerData.GameData.GetSkill(10001);

            _skill.LevelParam = new SkillLevelParam()
            {
                MaxLevel = 1,
                Level = 1,
                UnlockLevel = 0
            };

            return _skill;
        }
    }
    public int NormalAttackID
    {
        get
        {
            if (Info.NormalAttackSkill > 0)
                return Info.NormalAttackSkill;
            return 10001;
        }
    }

    /// <summary>
    /// Indexes into AllTalents, which skips empty slots, so the index counts only non-zero talent
    /// ids. With TalentID {0, 7, 9}, GetSkill(0) returns skill 7. An index past the end returns a
    /// new default baseSkill.
    /// </summary>
    public baseSkill GetSkill(int inIndex)
    {
        List<baseSkill> allSkills = AllTalents;

        if (allSkills == null || allSkills.Count <= inIndex)
        {
            return new baseSkill();
        }

        return allSkills[inIndex];
    }

	/// <summary>
    /// 外接抓取簡易方式
	/// </summary>
    public List<baseSkill> Talents
    {
        get
        {
            // AllTalents builds a fresh list on each call, so RemoveAll only trims this caller's
            // list. It drops the skills whose LevelParam reports them locked at the current Level.
            List<baseSkill> skills = AllTalents;

            skills.RemoveAll(x => x.LevelParam.IsLock(Level));

            return skills;
        }
    }

    public List<baseSkill> TalentsForPlayer
    {
        get
        {
            // Starts like Talents: unlocked talents only. Extra skills from Info are then
            // appended.
            List<baseSkill> skills = AllTalents;

            skills.RemoveAll(x => x.LevelParam.IsLock(Level));

            if (Info.ExtraSkill != null)
            {
                for (int i = 0; i < Info.ExtraSkill.Count; i++)
                {
                    // Skips extra skills with id 0 and those whose OpenLv is above the current
                    // Level.
                    if (Info.ExtraSkill[i].ID == 0 || Info.ExtraSkill[i].OpenLv > Level)
                        continue;
 
                    // Leader-only extra skills are added only while IsLeader is set.
                    if (Info.ExtraSkill[i].EnableLeader == true && IsLeader == false)
                        continue;

                    baseSkill _skill = ManagerData.GameData.GetSkill(Info.ExtraSkill[i].ID);

                    // Only enabled skills are added, each with fixed level values of max 1, level
                    // 1, unlock 0.
                    if (_skill.Enable)
                    {
                        _skill.LevelParam = new SkillLevelParam()
                        {
                            MaxLevel = 1,
                            UnlockLevel = 0,
                            Level = 1
                        };

                        skills.Add(_skill);
                    }
                }
            }

            return skills;
        }
    }

    /// <summary>
    /// 這隻娃娃目前有的技能
    /// </summary>
    public List<baseSkill> AllTalents
    {
        get
        {
            // Walks the three talent slots and skips those with id 0. Training level and unlock
            // level are taken from slot i. The position in the returned list can be lower than i
            // when earlier slots are empty.
            List<baseSkill> skills = new List<baseSkill>();
            baseSkill _skill;

            for (int i = 0; i < 3; i++)
            {
                if (Info.TalentID[i] == 0)
                {
                    continue;
                }

                _skill = ManagerData.GameData.GetSkill(Info.TalentID[i]);
                _skill.LevelParam = new SkillLevelParam()
                {
                    MaxLevel = TrainingData.MaxMaxLevel,
                    UnlockLevel = Info.TalentLevel[i],
                    Level = Training.GetSkillLevel(i)
                };

                skills.Add(_skill);
            }

            return skills;
        }
    }
    /// <summary>
    /// 娃娃所有的技能
    /// </summary>
    public baseSkill[] TalentsAllInfo
    {
        get
        {
            // Same content as AllTalents, copied into an array.
            return AllTalents.ToArray();
        }
    }
    /// <summary>
    /// 人氣娃娃的特技介紹
    /// </summary>
    public eLeaderSkill LeaderSkill { get { return Info.LeaderSkill; } }
    public string LeaderTitle { get { return Info.LeaderTitle; } }
    public float[] LeaderPara { get { return Info.LeaderSkillPara; } }
    public E_Skill_Amount LeaderAmount { get { return Info.LeaderAmount; } }
    public int LeaderSKillId { get { return Info.LeaderSkillID; } }

    /// <summary>
    /// 使用娃娃內後台記錄的人氣技能；人氣技能必須要每個娃娃都有
    /// </summary>
    /// <value>The leader skill data.</value>
    public baseSkill LeaderSkillData
    {
        get
        {
            // Takes the skill named by Info.LeaderSkillID with fixed level values of max 1, level
            // 1, unlock 0.
            baseSkill leader = ManagerData.GameData.GetSkill(Info.LeaderSkillID);
            leader.LevelParam = new SkillLevelParam()
            {
                MaxLevel = 1,
                Level = 1,
                UnlockLevel = 0
            };

            return leader;
        }
    }
    /// <summary>
    /// 人氣娃娃的特技傷害資料
    /// </summary>
    public LeaderSkillData LeaderData 
    {
        // Builds a new LeaderSkillData on every read, initialized from Info, which is passed to
        // Init by reference.
        get {
            LeaderSkillData data;
            data = new LeaderSkillData();
            data.Init(ref Info);
            return data;
        }
    }

    #region SetData
    /// <summary>
    /// Character_SetInfo
    /// </summary>
    /// <param name="_dataID">baseCharacter ID</param>
    public void Character_SetInfo(int _dataID)
    {
        // Replaces only the definition data; level, experience and the other progress fields are
        // left as they are.
        Info = ManagerData.GameData.GetCharacter(_dataID);
    }
    /// <summary>
    /// 設定娃娃數據
    /// </summary>
    /// <param name="inCharacterId">娃娃編號</param>
    public void SetData(int inCharacterId)
    {
        // Resets progress to a fresh level 1 character with a new TrainingData. CreateTime,
        // CosplayId and IsLeader are not touched.
        Character_SetInfo(inCharacterId);

        Level = 1;
        Exp = 0;
        TotalExp = 0;
        EquipUUID = string.Empty;

        MoodValue = 0;
        AppetiteValue = 0;

        Training = new TrainingData();
    }

    /// <summary>
    /// 設定娃娃資料
    /// </summary>
    /// <param name="inData">娃娃資料</param>
    public void SetData(CharacterData inData)
    {
        // A null argument leaves every field unchanged.
        if (inData == null)
        {
            return;
        }

        Character_SetInfo(inData.character_id);

        Level = inData.character_level;
        Exp = inData.character_exp;
        TotalExp = inData.character_allexp;
        EquipUUID = inData.character_equip;
        
        MoodValue = inData.character_mood;
        AppetiteValue = inData.character_appetite;

        Training.SetData(inData);
    }

    public void SetData(JSONObject unitJson)
    {
        // The id, level, exp and equip fields are read with the indexer directly. character_allexp
        // and createtime are applied only when present, so without them the earlier TotalExp and
        // CreateTime stay.
        this.Character_SetInfo(unitJson["character_id"].IntNum);
        this.Level = unitJson["character_level"].IntNum;
        this.Exp = unitJson["character_exp"].IntNum;

        if (unitJson.HasField("character_allexp"))
        {
            this.TotalExp = unitJson["character_allexp"].IntNum;
        }

        this.EquipUUID = unitJson["character_equip"].str;

        if (unitJson.HasField("createtime"))
        {
            this.CreateTime = DateTimeHelper.GetDateTime(unitJson.GetStrValue("createtime"));
        }

        this.MoodValue = unitJson.GetIntValue("character_mood");
        this.AppetiteValue = unitJson.GetIntValue("character_appetite");

        this.Training.SetData(unitJson);

        this.CosplayId = unitJson.GetIntValue("cosplay");
    }

    /// <summary>
    /// Field-by-field copy, also used by Clone. It is the only overload that copies IsLeader. Info
    /// is shared by reference with the source.
    /// </summary>
    public void SetData(unitCharacter inOther)
    {
        this.Info = inOther.Info;
        this.Level = inOther.Level;
        this.Exp = inOther.Exp;
        this.TotalExp = inOther.TotalExp;
        this.EquipUUID = inOther.EquipUUID;
        this.CreateTime = inOther.CreateTime;

        this.MoodValue = inOther.MoodValue;
        this.AppetiteValue = inOther.AppetiteValue;

        this.Training.SetData(inOther.Training);

        this.CosplayId = inOther.CosplayId;
        this.IsLeader = inOther.IsLeader;
    }
    #endregion

    #region SquadGet
    /// <summary>
    /// 這隻娃娃的 ID
    /// </summary>
    public int DataID { get { return Info.ID; } }
    /// <summary>
    /// 這隻娃娃的名子
    /// </summary>
    public string Name { get { return Info.Name; } }
    /// <summary>
    /// 這隻娃娃最大可以練到幾級
    /// </summary>
    public int MaxLevel { get { return CurrentMaxLevel; } }
    /// <summary>
    /// 這隻娃娃升級需要幾點 Exp
    /// </summary>
    public int ExpMax { get { return ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel).Exp; } }

    /// <summary>
    /// 這隻娃娃的生命力
    /// </summary>
    public int BaseHP
    {
        get
        {
            // The level is capped at MaxLevel before the table lookup. Level 55 with MaxLevel 50
            // uses the level 50 row. The result is Info.BaseHP plus that row's HP.
            baseClassList classData = ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel);
            return Info.BaseHP + classData.HP;
        }
    }
    /// <summary>
    /// 這隻娃娃的物理攻擊
    /// </summary>
    public int BaseAtk
    {
        get
        {
            // Same capped-level lookup as BaseHP, adding the row's Atk to Info.BaseAtk.
            baseClassList classData = ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel);
            return Info.BaseAtk + classData.Atk;
        }
    }
    /// <summary>
    /// 這隻娃娃的物理防禦
    /// </summary>
    public int BaseDef
    {
        get
        {
            // Same capped-level lookup as BaseHP, adding the row's Def to Info.BaseDef.
            baseClassList classData = ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel);
            return Info.BaseDef + classData.Def;
        }
    }

    /// <summary>
    /// 這隻娃娃的速度
    /// </summary>
    public int BaseSpeed { get { return Info.BaseSpeed; } }

    public string ShowSpeed
    {
        get
        {
            // Maps speed to one of five message keys. Bands are below 55, below 60, below 66,
            // below 70, and 70 or more; BaseSpeed 62 gives "Speed_2".
            if (BaseSpeed < 55)
                return LocalizeManager.Instance.GetMessage("Speed_0");
            else if (BaseSpeed < 60)
                return LocalizeManager.Instance.GetMessage("Speed_1");
            else if (BaseSpeed < 66)
                return LocalizeManager.Instance.GetMessage("Speed_2");
            else if (BaseSpeed < 70)
                return LocalizeManager.Instance.GetMessage("Speed_3");
            else
                return LocalizeManager.Instance.GetMessage("Speed_4");
        }
    }

    /// <summary>
    /// 娃娃天生技能
    /// </summary>
    public int[] TalentsID { get { return Info.TalentID; } }
    /// <summary>
    /// 娃娃天生技能所需等級
    /// </summary>
    public int[] TalentsLevel { get { return Info.TalentLevel; } }
    /// <summary>
    /// 此隻娃娃初始憤怒值
    /// </summary>
    public int BaseAngry { get { return Info.BaseAngry; } }
    /// <summary>
    /// 此隻娃娃大頭照 AssetBundle Path
    /// </summary>
    public string Icon { get { return Info.IconID; } }
    /// <summary>
    /// 戰鬥圖 AssetBundle Path
    /// </summary>
    public string Picture { get { return Info.PictureID; } }
    /// <summary>
    /// 代表此隻娃娃
    /// </summary>
    public string ArtName { get { return Info.ArtName; } }
    /// <summary>
    /// 代表此隻娃娃出生的縣市
    /// </summary>
    public string ArtTitle { get { return Info.ArtTitle; } }
    /// <summary>
    /// 代表此隻娃娃所屬的屬性
    /// </summary>
    public E_Feature Feature { get { return Info.Feature; } }
    /// <summary>
    /// 這隻娃娃目前的升幅類型
    /// </summary>
    public E_GrowClass GrowClass { get { return Info.GrowClass; } }
    /// <summary>
    /// 手機那個戰鬥表現用的動畫
    /// </summary>
    public baseSpineModule Module { get { return Info.BattleMold; } }
    /// <summary>
    /// 將娃娃身上所帶的裝備屬性
    /// </summary>
    public E_Property Property { get { return Equip.Property; } }

    /// <summary>
    /// [network]生命力(暫存)。
    /// </summary>
    public int HP
    {
        get
        {
            int result = BaseHP;

            // Equipment stats count only when the UUID is set and the player lookup returns a
            // non-empty item. Equip runs that lookup again on each access.
            if (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip))
            {
                result += Equip.FinalHP;
            }

            return result;
        }
    }
    /// <summary>
    /// [Equip][network]攻擊力(暫存)。裝備身上的
    /// </summary>
    public int Atk
    {
        get
        {
            int result = BaseAtk;

            // Same equipment check as HP, adding the item's final attack.
            if (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip))
            {
                result += Equip.FinalAtk;
            }

            return result;
        }
    }
    /// <summary>
    /// [Equip][network]防禦力(暫存)。
    /// </summary>
    public int Def
    {
        get
        {
            int result = BaseDef;

            // Same equipment check as HP, adding the item's final defence.
            if (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip))
            {
                result += Equip.FinalDef;
            }

            return result;
        }
    }
    /// <summary>
    /// [network]速度(暫存)。
    /// </summary>
    public int Speed
    {
        get
        {
            return BaseSpeed;
        }
    }
    /// <summary>
    /// [network]憤怒值(暫存)。
    /// </summary>
    public int Angry
    {
        get
        {
            return BaseAngry;
        }
    }

    public int HpPlusCosplay
    {
        get
        {
            int result = BaseHP;
            // The costume percentage is computed from the base value alone and added first.
            // Equipment HP is added afterwards, so it is not scaled by the costume rate. A null
            // ability or a zero rate skips the buff.
            CosplayAbility ability = unitCharacterHelper.CosplayBuff(this);
            if (ability != null && ability.HpRate != 0)
            {
                result = result + BattleHelper.TransferValueAmount(result, ability.HpRate, E_Skill_Amount.Percent);
            }

            if (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip))
            {
                result += Equip.FinalHP;
            }

            return result;
        }
    }
    public int DefPlusCosplay
    {
        get
        {
            int result = BaseDef;
            // Same order as HpPlusCosplay, using DefenceRate and the item's final defence.
            CosplayAbility ability = unitCharacterHelper.CosplayBuff(this);
            if (ability != null && ability.DefenceRate != 0)
            {
                result = result + BattleHelper.TransferValueAmount(result, ability.DefenceRate, E_Skill_Amount.Percent);
            }

            if (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip))
            {
                result += Equip.FinalDef;
            }

            return result;
        }
    }
    public int AtkPlusCosplay
    {
        get
        {
            int result = BaseAtk;
            // Same order as HpPlusCosplay, using AttackRate and the item's final attack.
            CosplayAbility ability = unitCharacterHelper.CosplayBuff(this);
            if (ability != null && ability.AttackRate != 0)
            {
                result = result + BattleHelper.TransferValueAmount(result, ability.AttackRate, E_Skill_Amount.Percent);
            }

            if (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip))
            {
                result += Equip.FinalAtk;
            }

            return result;
        }
    }
    /// <summary>
    /// [unUse]命中機率(暫存)。
    /// </summary>
    public int HitRate
    {
        get
        {
            // Fixed at 100 regardless of character data.
            return 100;
        }
    }
    /// <summary>
    /// [unUse]閃躲機率(暫存)。
    /// </summary>
    public int EvasionRate
    {
        get
        {
            // Fixed at 0 regardless of character data.
            return 0;
        }
    }
    /// <summary>
    /// [network]爆擊機率(暫存)。
    /// </summary>
    public int CriticalRate
    {
        get
        {
            return Info.BaseCritical;
        }
    }

    /// <summary>
    /// 這隻娃娃所穿戴的衣服
    /// </summary>
    public unitEquip Equip
    {
        get
        {
            // An empty UUID returns a fresh default unitEquip instead of querying the player.
            // Otherwise the result comes from ManagerSave.Player.FindEquip.
            if (string.IsNullOrEmpty(EquipUUID))
            {
                return new unitEquip();
            }

            return ManagerSave.Player.FindEquip(EquipUUID);
        }
    }
    /// <summary>
    /// 這隻娃娃是否有穿戴衣服
    /// </summary>
    public bool IsEquiped
    {
        get
        {
            // Same condition the stat getters use before adding equipment values.
            return (!string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip));
        }
    }

    /// <summary>
    /// 這隻娃娃的類型。
    /// </summary>
    public E_Mold Mold { get { return Info.Mold; } }
    #endregion

    #region EnemySet-NoUse
    public int HPforEnemy(E_GrowClass _class)
    {
        // Unlike BaseHP, uses the growth class passed in and the uncapped Level.
        baseClassList classData = ManagerData.GameData.GetClass(_class, Level);

        return Info.BaseHP + classData.HP;
    }

    public int AtkforEnemy(E_GrowClass _class)
    {
        // Uncapped Level with the given class; adds the row's Atk to Info.BaseAtk.
        baseClassList classData = ManagerData.GameData.GetClass(_class, Level);

        return Info.BaseAtk + classData.Atk;
    }

    public int DefforEnemy(E_GrowClass _class)
    {
        // Uncapped Level with the given class; adds the row's Def to Info.BaseDef.
        baseClassList classData = ManagerData.GameData.GetClass(_class, Level);

        return Info.BaseDef + classData.Def;
    }

    public List<baseSkill> TalentsForEnemy
    {
        get
        {
            // Talents above the current Level are skipped by comparing unlock level directly
            // rather than through IsLock. Their MaxLevel is 1, and the same extra-skill rules as
            // TalentsForPlayer follow.
            List<baseSkill> skills = new List<baseSkill>();
            baseSkill skill;

            for (int i = 0; i < 3; i++)
            {
                if (Info.TalentID[i] == 0)
                {
                    continue;
                }

                if (Info.TalentLevel[i] > Level)
                    continue;

                skill = ManagerData.GameData.GetSkill(Info.TalentID[i]);
                skill.LevelParam = new SkillLevelParam()
                {
                    MaxLevel = 1,
                    UnlockLevel = Info.TalentLevel[i],
                    Level = Training.GetSkillLevel(i)
                };

                skills.Add(skill);
            }

            if (Info.ExtraSkill != null)
            {
                for (int i = 0; i < Info.ExtraSkill.Count; i++)
                {
                    if (Info.ExtraSkill[i].ID == 0 || Info.ExtraSkill[i].OpenLv > Level)
                        continue;

                    if (Info.ExtraSkill[i].EnableLeader == true && IsLeader == false)
                        continue;

                    skill = ManagerData.GameData.GetSkill(Info.ExtraSkill[i].ID);

                    if (skill.Enable)
                    {
                        skill.LevelParam = new SkillLevelParam()
                        {
                            MaxLevel = 1,
                            UnlockLevel = 0,
                            Level = 1
                        };

                        skills.Add(skill);
                    }
                }
            }

            return skills;
        }
    }
    #endregion

    public bool AnyTalentUnlocked(int _startLv, int _endLv)
    {
        bool result = false;
        // The key has the form "DataID_slot", so DataID 12 slot 1 gives "12_1".
        var talentKey = string.Empty;

        for (int i = 0; i < 3; i++)
        {
            if (Info.TalentID[i] == 0)
            {
                continue;
            }

            // 取得key string
            talentKey = DataID.ToString() + "_" + i.ToString();

            // 如果娃娃的技能等級介於開啟等級的範圍內而且沒有註記過，則輸出為true.
            if (Info.TalentLevel[i] >= _startLv && Info.TalentLevel[i] <= _endLv && !PlayerPrefs.HasKey(talentKey))
            {
                // Marks only the first matching slot and returns at once. The range check is
                // inclusive at both ends. Later calls skip that slot because its PlayerPrefs key
                // now exists, so each slot reports true at most once per device.
                PlayerPrefs.SetInt(talentKey, 1);
                result = true;
                return result;
            }
        }

        return result;
    }

    public string GetRandomChatNew()
    {
        // Random.Range with integer bounds excludes the upper bound, so the first index is 0 to 2
        // and the second is 0 or 1.
        return Info.RandomChat(UnityEngine.Random.Range(0,3), UnityEngine.Random.Range(0,2));
    }

    public string GetRandomChat()
    {
        // Passes the Mood and Appetite enum values as integers, so the chat depends on their
        // declared order.
        return Info.RandomChat((int)Mood, (int)Appetite);
    }

    public string GetRandomBadMoodTalk()
    {
        // Random index from 0 to 2 with the same exclusive upper bound.
        return Info.GetConversation(UnityEngine.Random.Range(0,3));
    }

    public string GetRandomHungryChat()
    {
        // Random first index from 0 to 2, with the appetite index fixed to Full.
        return Info.RandomChat(UnityEngine.Random.Range(0,3), (int)ECharAppetite.Full);
    }

    #region AboutEquip
    /// <summary>
    /// 代表這隻娃娃
    /// </summary>
    public string Description { get { return Info.Description; } }
    /// <summary>
    /// 代表這隻娃娃的種類
    /// </summary>
    public string Breed { get { return Info.Breed; } }

    /// <summary>
    /// 根據排序類型回傳可以額外穿戴的裝備
    /// </summary>
    /// <returns>The all equipment.</returns>
    /// <param name="inSortKind">In sort kind.設定0為不排序</param>
    public List<unitEquip> GetAllowEquips(int inSortKind = -1)
    {
        // Any negative argument is replaced by the stored sort choice for equipment; 0 and
        // positive values are passed through as given.
        if (inSortKind < 0)
        {
            inSortKind = SortHelper.GetSortKind(ESortType.SortEquip);
        }

        // Sorts the player's own equipment list in place, then copies it so the removals below do
        // not change the player's list.
        ManagerSave.Player.SortEquip(inSortKind);
        List<unitEquip> result = new List<unitEquip>(ManagerSave.Player.Equips);

        // Keeps items with UniqueID 0 and items whose UniqueID equals this character's DataID.
        result.RemoveAll(x => x.UniqueID != 0 && x.UniqueID != DataID);

        // 如果沒進行過裝備養成教學，讓玩家看到可進行養成的裝備
        if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform))
        {
            // Until the equipment reform tutorial is finished, items whose growth class is
            // EquipNone are removed.
            result.RemoveAll(x => x.Info.BaseGrow == E_GrowClass.EquipNone);
        }

        return result;
    }
    #endregion

    /// <summary>
    /// 是不是人氣娃娃
    /// </summary>
    public bool Favorite {
        get { 
            // Checked against the player's favorite list by DataID on every read; it is separate
            // from the IsLeader flag.
            return ManagerSave.Player.FavoriteCharacters.Contains(DataID);
        }
    }
}
