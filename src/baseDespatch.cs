/*
 * Table entry for a dispatch task with its level, duration, party size and fit conditions. Each
 * condition is a Mold, Feature or Property type with a value. KeyName gives, for example, "5_Name"
 * for id 5.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class baseDespatch
{
    public const string LocalizeKeyName = "{0}_Name";

    public baseLocalMessage LocalizeName;
    public string Name => LocalizeName.GetMessage();
    public string KeyName => string.Format(LocalizeKeyName, Id);

    public int Id;
    public int Level;
    public int Minutes;             // 派遣所需時間
    public int PetCount;            // 可派遣的夥伴數
    public List<DespatchFit> Fits;  // 適合派遣的條件
}

[Serializable]
public struct DespatchFit
{
    public E_FitType Type;
    public int Value;
}

public enum E_FitType { Mold, Feature, Property }
