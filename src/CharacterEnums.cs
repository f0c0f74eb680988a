// 角色與裝備資料用的列舉

public enum E_GrowClass { Normal, Soldier, EquipNone }

/// <summary>
/// None is 0, so a default E_Property means no property; Physical is 1 and Thunder 5.
/// </summary>
public enum E_Property { None, Physical, Fire, Ice, Earth, Thunder }

public enum E_Feature { None }

public enum E_Mold { Impulse }

public enum E_Specialty { None, Machine, Medicine }

public enum E_MaterialType { None }

public enum eCharacterSize { Normal }

public enum eCreatureType { Undefine, Cat, Dog }

public enum eSexType { UnDefine }

public enum eJoinType { Bronze, Gold }

public enum ECharMood { Bad, Normal, Great }

public enum ECharAppetite { Hungry, Full }

/// <summary>
/// Random is 0; Hp, Atk and Def follow as 1, 2 and 3.
/// </summary>
public enum EEquipRandomType { Random, Hp, Atk, Def }
