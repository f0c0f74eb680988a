/*
 * Table entry for one equipment type: its localized name and description, base stats and caps,
 * growth per level and per refinement quality, and evolution targets with their material formula
 * and price. Keys format the id, e.g. id 7 gives "7_Name" and "7_Description". Because it is a
 * struct, each copy has its own value fields but shares the same List and array instances.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct baseEquip
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;
    public string Name => LocalizeName.GetMessage();
    public string KeyName => string.Format(LocalizeKeyName, ID);
    public string Description => LocalizeDescription.GetMessage();
    public string KeyDescription => string.Format(LocalizeKeyDescription, ID);

    public bool Enable;
    public int ID;
    public string IconID;
    public string PictureID;
    public E_Specialty Specialty;
    public E_Property Property;
    public int Star;
    public int MaxHP;
    public int MaxAtk;
    public int MaxDef;
    public int MaxLevel;
    public int SkillID;
    public E_GrowClass BaseGrow;
    public List<baseClassList> GrowLine;        // 各等級的成長
    public List<baseClassList> QualityClass;    // 各精煉品質的加成
    public int RecoverLevel;
    public List<int> Evolutions;                // 可進化成的裝備
    public baseGift[] Formula;                  // 進化所需材料
    public int EvolutionPrice;
    public int CharacterID;
    public int Price;
}
