/*
 * Serializable cosplay outfit data: its name comes from LocalizeName, and its Spine skeleton is
 * loaded from Resources under ManagerInfo.SDataPath plus SpineName.
 */
using System;
using UnityEngine;

[Serializable]
public class unitCosplay
{
    public const string LocalizeKeyName = "{0}_Name";

    public baseLocalMessage LocalizeName;
    public string Name => LocalizeName.GetMessage();
    /// <summary>
    /// For ID 12 this gives "12_Name".
    /// </summary>
    public string KeyName => string.Format(LocalizeKeyName, ID);

    public int ID;
    public int CharacterId;
    public int ShopId;
    public bool Enable;
    public string Icon;
    public string Picture;
    public string SpineName;
    public string SkinName;
    public CosplayAbility Ability = new CosplayAbility();

    /// <summary>
    /// A new Resources.Load call runs on every read.
    /// </summary>
    public SkeletonDataAsset SkeletonData => Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + SpineName);
}
