/*
 * Holds the static data of one material: ID, type, property, star rating, icon and picture IDs,
 * price, enable flag, and a localized name and description. Init() sets defaults, including one
 * star and the Physical property, while Init(JSONObject) fills every field from a JSON object. The
 * Key properties build lookup keys from ID, so ID 305 gives "305_Name".
 */
using System;

/// <summary>
/// 素材資料Unit
/// </summary>
[Serializable]
public struct baseMaterial
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;
    public int ID;                      // 素材ID
    public E_MaterialType Type;         // 類型
    public E_Property Property;          // 屬性
    public int Star;                    // 星等
    public string IconID;
    public string PictureID;
    public int Price;
    public bool Enable;

    public string Name
    {
        get{ return LocalizeName.GetMessage(); }
    }

    public string KeyName
    {
        get{ return string.Format(LocalizeKeyName, ID); }
    }

    public string Description
    {
        get{ return LocalizeDescription.GetMessage(); }
    }

    public string KeyDescription
    {
        get{ return string.Format(LocalizeKeyDescription, ID); }
    }

    public void Init()
    {
        ID = 0;
        Type = E_MaterialType.None;
        Property = E_Property.Physical;
        Star = 1;
        IconID = string.Empty;
        PictureID = string.Empty;
        Price = 0;
        Enable = false;
        // 預設值為空字串
        LocalizeName = new baseLocalMessage();
        LocalizeDescription = new baseLocalMessage();
    }

    public void Init(JSONObject _json)
    {
        ID = _json["ID"].IntNum;
        Type = (E_MaterialType)_json.GetIntValue("Type");
        Property = (E_Property)_json["Property"].IntNum;
        Star = _json["Star"].IntNum;
        IconID = _json["IconID"].str;
        PictureID = _json["PictureID"].str;
        Price = _json["Price"].IntNum;
        Enable = _json["Enable"].b;

        // The nested objects go to baseLocalMessage.Init. If either object is null, that method
        // logs an error and keeps the previous text.
        LocalizeName.Init(_json["LocalizeName"]);
        LocalizeDescription.Init(_json["LocalizeDescription"]);
    }
}
