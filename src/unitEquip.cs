using UnityEngine;
using System;
using System.Collections.Generic;
using Cyrivan.Maths;


/// <summary>
/// 장비하는 아이템의 실제 속성
/// 레벨, 경험치, 제련, 각성 등에 의해 변화된 최종 속성이 Equip_Info
/// </summary>
public class unitEquip
{  
    /// <summary>최소 품질 [0]</summary>
    public const int QualityMin = 0;
    /// <summary>최대 품질 [10]</summary>
    public const int QualityMax = 10;
    
    /// <summary>장비의 고유 UID (+-로 장착 유/무)</summary>
    public string UUID;
    /// <summary>장착된 캐릭터 ID</summary>
    public int CharacterID;
    /// <summary>장비의 레벨</summary>
    public int Level;
    /// <summary>장비의 누적 경험치</summary>
    public int AllExp;
    /// <summary>장비의 현재 경험치</summary>
    public int Exp;
    /// <summary>장비의 성장값에 의한 HP</summary>
    public int HPForce;
    /// <summary>장비의 성장값에 의한 Atk</summary>
    public int AtkForce;
    /// <summary>장비의 성장값에 의한 Def</summary>
    public int DefForce;
    /// <summary>품질 (확률성)</summary>
    public int RandomQuality;
    /// <summary>재능 (타입)</summary>
    public EEquipRandomType RandomType;
    
    /// <summary>실제 장비의 기반이 되는 기본 정보</summary>
    public baseEquip Info = new baseEquip();
    
    /// <summary>장비 생성시 기본 데이터에서 복사</summary>
    public void Equip_SetInfo(int _dataID)
    {
        // Only Info is replaced here; level, experience and stats keep their current values.
        Info = ManagerData.GameData.GetEquip(_dataID);
    }

    public void SetData(ZalviMex.NetworkData.EquipData inData)
    {
        this.Info = ManagerData.GameData.GetEquip(inData.equip_id);
        this.Level = inData.equip_level;
        this.UUID = inData.equip_uuid;
        this.CharacterID = inData.equip_characterid;
        this.HPForce = inData.equip_hp_force;
        this.AtkForce = inData.equip_atk_force;
        this.DefForce = inData.equip_def_force;
        this.Exp = inData.equip_exp;
        this.AllExp = inData.equip_allexp;
        this.RandomQuality = inData.quality;
        this.RandomType = (EEquipRandomType)inData.prop;
    }
    public void SetData(unitEquip inOther)
    {
        this.Info = inOther.Info;
        this.Level = inOther.Level;
        this.UUID = inOther.UUID;
        this.CharacterID = inOther.CharacterID;
        this.HPForce = inOther.HPForce;
        this.AtkForce = inOther.AtkForce;
        this.DefForce = inOther.DefForce;
        this.Exp = inOther.Exp;
        this.AllExp = inOther.AllExp;
        this.RandomQuality = inOther.RandomQuality;
        this.RandomType = inOther.RandomType;
    }

    /// <summary>
    /// Clone copies exactly what SetData(unitEquip) copies, so a new field must be added there to
    /// survive cloning.
    /// </summary>
    public unitEquip Clone()
    {
        var clone = new unitEquip();
        clone.SetData(this);
        
        return clone;
    }

    /// <summary>
    /// Unequipped items get 0 and sort ahead of equipped ones (1) in ascending order.
    /// </summary>
    public int SortCharacterID
    {
        get { return (CharacterID > 0) ? 1 : 0; }
    }
    public int SortLevel
    {
        // Negated so ascending sorts put higher values first, e.g. Level 30 becomes -30 and
        // precedes Level 10 at -10.
        get { return -1 * Level; }
    }
    public int SortStar
    {
        get { return -1 * Star; }
    }
    public int SortEquipType
    {
        // SortEquipType and SortEquipMatType are opposites, so EquipNone items go last in one
        // order and first in the other.
        get { return (Info.BaseGrow == E_GrowClass.EquipNone) ? 0 : 1; }
    }
    public int SortEquipMatType
    {
        get { return (Info.BaseGrow == E_GrowClass.EquipNone) ? 1 : 0; }
    }
    public int SortRandomQuality
    {
        get { return -1 * RandomQuality; }
    }
    
    
    // 기본 장비 정보
    public int DataID
    {
        get { return Info.ID; }
    }
    /// <summary>이름</summary>
    public string Name
    {
        get { return Info.Name; }
    }
    /// <summary>특기</summary>
    public E_Specialty Specialty
    {
        get { return Info.Specialty; }
    }
    /// <summary>속성</summary>
    public E_Property Property
    {
        get { return Info.Property; }
    }
    /// <summary>장착제한 캐릭터</summary>
    public int UniqueID
    {
        get { return Info.CharacterID; }
    }
    /// <summary>성 수</summary>
    public int Star
    {
        get { return Info.Star; }
    }
    /// <summary>기본 HP</summary>
    public int MaxHP
    {
        get { return Info.MaxHP; }
    }
    /// <summary>기본 Atk</summary>
    public int MaxAtk
    {
        get { return Info.MaxAtk; }
    }
    /// <summary>기본 Def</summary>
    public int MaxDef
    {
        get { return Info.MaxDef; }
    }
    /// <summary>최대 레벨</summary>
    public int MaxLevel
    {
        get { return Info.MaxLevel; }
    }
    
    
    // 레벨 또는 정제시 변화되는 실제 장비 정보
    /// <summary>레벨에 변화되는 Class Data</summary>
    public baseClassList GrowClass
    {
        get
        {
            var growLine = Info.GrowLine;
            // Level is capped at MaxLevel, turned into a 0-based index and floored at 0, e.g.
            // Level 12 with MaxLevel 10 reads entry 9.
            var index = Mathf.Clamp((Mathf.Min(Level, MaxLevel)) - 1, 0, int.MaxValue);
            // Level 0 or below, a null line or an index past the line's end yields an empty entry
            // instead of throwing.
            return ((growLine == null) || (growLine.Count <= index) || Level <= 0) ? new baseClassList() : growLine[index];
        }
    }
    /// <summary>정제에 변화되는 Class Data</summary>
    public baseClassList QualityClass
    {
        get
        {
            var qualityLine = Info.QualityClass;
            // RandomQuality is clamped to 0..QualityMax, e.g. 14 reads entry 10; a shorter line
            // yields an empty entry.
            var index = Mathf.Clamp(RandomQuality, 0, QualityMax);
            return ((qualityLine == null) || (qualityLine.Count <= index)) ? new baseClassList() : qualityLine[index];
        }
    }
    /// <summary>회수시 사용하는 레벨에 변화되는 Class Data</summary>
    public baseClassList RecoverGrowClass
    {
        get
        {
            var growLine = Info.GrowLine;
            // A positive RecoverLevel overrides the current level, e.g. RecoverLevel 5 reads entry
            // 4 whatever Level is.
            var BasicLevel = (Info.RecoverLevel > 0) ? Info.RecoverLevel : Level;
            // Here the level is capped by the grow line's length rather than MaxLevel.
            var index = Mathf.Clamp((Mathf.Min(BasicLevel, (growLine == null) ? 0 : growLine.Count)) - 1, 0, int.MaxValue);
            
            return ((growLine == null) || (growLine.Count <= index) || BasicLevel <= 0)
                    ? new baseClassList()
                    : growLine[index];
        }
    }
    
    /// <summary>레벨에 변화되는 실제 HP</summary>
    public int GrowHP
    {
        get { return GrowClass.HP; }
    }
    /// <summary>레벨에 변화되는 실제 Atk</summary>
    public int GrowAtk
    {
        get { return GrowClass.Atk; }
    }
    /// <summary>레벨에 변화되는 실제 Def</summary>
    public int GrowDef
    {
        get { return GrowClass.Def; }
    }
    /// <summary>다음 단계에 필요한 경험치</summary>
    public int NeedExp
    {
        get { return GrowClass.Exp; }
    }
    /// <summary>회수시 받는 보상(돈)</summary>
    public int RecoverExp
    {
        get { return RecoverGrowClass.Recover; }
    }
    /// <summary>정제에 변화되는 HP</summary>
    public int QualityHp
    {
        // Only the stat matching RandomType gets the quality bonus; HP applies when the type's
        // underlying value is 0.
        get { return ((int)RandomType == 0) ? QualityClass.HP : 0; }
    }
    /// <summary>정제에 변화되는 Atk</summary>
    public int QualityAtk
    {
        get { return (RandomType == EEquipRandomType.Atk) ? QualityClass.Atk : 0; }
    }
    /// <summary>정제에 변화되는 Def</summary>
    public int QualityDef
    {
        get { return (RandomType == EEquipRandomType.Def) ? QualityClass.Def : 0; }
    }
    /// <summary>레벨업때 변화되는 성장 라인</summary>
    public List<baseClassList> GrowLine
    {
        get { return Info.GrowLine; }
    }

    
    /// <summary>리소스 이름 [아이콘]</summary>
    public string Icon
    {
        get { return Info.IconID; }
    }
    /// <summary>리소스 이름 [그림]</summary>
    public string Picture
    {
        get { return Info.PictureID; }
    }
    /// <summary>액티브 스킬</summary>
    public baseSkill Skill
    {
        get { return ManagerData.GameData.GetSkill(Info.SkillID); }
    }
    /// <summary>설명</summary>
    public string Description
    {
        get { return Info.Description; }
    }
    /// <summary>코스튬 리스트</summary>
    public int[] Evolutions
    {
        // ToArray builds a new array on every read, so edits to the result don't reach
        // Info.Evolutions.
        get { return Info.Evolutions.ToArray(); }
    }
    /// <summary>최종 HP</summary>
    public int FinalHP  { get { return Info.MaxHP + GrowHP + QualityHp; } }
    /// <summary>최종 Attack</summary>
    public int FinalAtk { get { return Info.MaxAtk + GrowAtk + QualityAtk; } }
    /// <summary>최종 Defence</summary>
    public int FinalDef { get { return Info.MaxDef + GrowDef + QualityDef; } }

    public static bool IsNullOrEmpty(unitEquip inEquip)
    {
        // An equip counts as empty when null or when its DataID is zero or below.
        return ((inEquip == null) || inEquip.DataID <= 0);
    }
    
    
    // 활성중인 프로퍼티 모음
    public bool Favorite
    {
        // Looked up by UUID in the player's favourites on every read.
        get { return ManagerSave.Player.FavoriteEquips.Contains(UUID); }
    } 
    public bool IsEquiped
    {
        // Equipped state is read from CharacterID alone.
        get { return CharacterID > 0; }
    }
    public bool IsLevelMax
    {
        // Also true when Level exceeds MaxLevel.
        get { return Level >= MaxLevel; }
    }
}
