/*
 * Holds the sort options for each kind of list screen and applies them by reflection. Each
 * SortOption lists member names of the list's item type: the first is the main key and the rest
 * break ties in order. SortUI fetches a list through GetSortOptions and keeps the chosen index and
 * direction through the PlayerPrefs getters and setters, keyed by the ESortType name. Sort takes
 * one option and builds an OrderBy/ThenBy chain over any list. The OrderBy and ThenBy helpers
 * build the same kind of chain for BaseChildComponent arrays, reading the member from each
 * element's Data object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class SortHelper
{
    /// <summary>
    /// Names in FieldNames must match the member's exact spelling and case, so "DataId" here and
    /// "DataID" in other lists each refer to members as spelled on their own item types.
    /// </summary>
    public static List<SortOption> SortCharacterFragment = new List<SortOption>()
    {
        new SortOption() { Name = "SortFeature", FieldNames = new string[] { "Feature", "FragmentCount", "DataId" } } ,
        new SortOption() { Name = "SortFragmentCount", FieldNames = new string[] { "FragmentCount", "SortJoinType", "DataId" } } ,
        new SortOption() { Name = "SortJoinType", FieldNames = new string[] { "SortJoinType", "FragmentCount", "DataId" } } ,
    };

    /// <summary>
    /// An option's position in its list is the sort kind saved by SetSortKind, so reordering or
    /// inserting entries changes which option a saved kind selects.
    /// </summary>
    public static List<SortOption> SortCharacters = new List<SortOption>() {
        new SortOption() { Name = "SortLevel", FieldNames = new string[] { "Level", "DataID" } } ,
        new SortOption() { Name = "SortAtk", FieldNames = new string[] { "Atk", "DataID" } } ,
        new SortOption() { Name = "SortDef", FieldNames = new string[] { "Def", "DataID" } } ,
        new SortOption() { Name = "SortSpeed", FieldNames = new string[] { "Speed", "DataID" } } ,
        new SortOption() { Name = "SortHP", FieldNames = new string[] { "HP", "DataID" } } ,
        new SortOption() { Name = "SortFeature", FieldNames = new string[] { "Feature", "DataID" } } ,
        new SortOption() { Name = "SortProperty", FieldNames = new string[] { "Property", "DataID" } } ,

        new SortOption() { Name = "SortFriendShip", FieldNames = new string[] { "MoodValue", "DataID" } } ,
    };

    /// <summary>
    /// Every equipment option except SortUserLikes groups by SortEquipType first; SortUserLikes
    /// groups by SortCharacterID before the equip type.
    /// </summary>
    public static List<SortOption> SortEquips = new List<SortOption>() {
        new SortOption() { Name = "SortUserLikes", FieldNames = new string[] { "SortCharacterID", "SortEquipType", "Star", "Level", "RandomQuality", "DataID" } }, //装备
        new SortOption() { Name = "SortStar", FieldNames = new string[] { "SortEquipType", "Star", "Level", "RandomQuality", "DataID" } }, //装备
        new SortOption() { Name = "SortLevel", FieldNames = new string[] { "SortEquipType", "Level", "Star", "RandomQuality", "DataID" } }, //装备
        new SortOption() { Name = "SortFinalHP", FieldNames = new string[] { "SortEquipType", "FinalHP", "Star", "Level", "RandomQuality", "Property", "DataID" } }, //装备
        new SortOption() { Name = "SortFinalAtk", FieldNames = new string[] { "SortEquipType", "FinalAtk", "Star", "Level", "RandomQuality", "Property", "DataID" } }, //装备
        new SortOption() { Name = "SortFinalDef", FieldNames = new string[] { "SortEquipType", "FinalDef", "Star", "Level", "RandomQuality", "Property", "DataID" } }, //装备
        new SortOption() { Name = "SortProperty", FieldNames = new string[] { "SortEquipType", "Property", "Star", "Level", "RandomQuality", "DataID"} },// 装备
    };

    public static List<SortOption> SortUpgradeEquips = new List<SortOption>() {
        new SortOption() { Name = "SortUserLikes", FieldNames = new string[] { "SortEquipMatType", "SortStar", "SortLevel", "SortRandomQuality"} }, //装备
        new SortOption() { Name = "SortStar", FieldNames = new string[] { "SortStar", "SortLevel", "SortRandomQuality", "DataID" } }, //装备
        new SortOption() { Name = "SortFinalHP", FieldNames = new string[] { "FinalHP", "SortStar", "SortLevel", "SortRandomQuality", "Property", "DataID" } }, //装备
        new SortOption() { Name = "SortFinalAtk", FieldNames = new string[] { "FinalAtk", "SortStar", "SortLevel", "SortRandomQuality", "Property", "DataID" } }, //装备
        new SortOption() { Name = "SortFinalDef", FieldNames = new string[] { "FinalDef", "SortStar", "SortLevel", "SortRandomQuality", "Property", "DataID" } }, //装备
        new SortOption() { Name = "SortProperty", FieldNames = new string[] { "Property", "SortStar", "SortLevel", "SortRandomQuality", "DataID"} },// 装备
    };

    /// <summary>
    /// Boolean keys compare false before true, so with Desc the SortMakeable option puts items
    /// whose IsEnoughMaterial is true first.
    /// </summary>
    public static List<SortOption> SortItems = new List<SortOption>() {
        new SortOption() { Name = "SortMakeable", FieldNames = new string[] { "IsEnoughMaterial", "Star", "IsAllowLevelUp", "DataID" } },
        new SortOption() { Name = "SortUpgradable", FieldNames = new string[] { "IsAllowLevelUp", "Star", "IsEnoughMaterial", "DataID" } },
        new SortOption() { Name = "SortStar", FieldNames = new string[] { "Star", "DataID" } },
        new SortOption() { Name = "SortIsAttack", FieldNames = new string[] { "IsAttack", "DataID" } },
        new SortOption() { Name = "SortIsAssist", FieldNames = new string[] { "IsAssist", "DataID" } },
    };

    public static List<SortOption> SortMaterials = new List<SortOption>() {
        new SortOption() { Name = "SortStar", FieldNames = new string[] { "Star", "SortMaterialType", "DataID" } }, //进化材料
        new SortOption() { Name = "SortMaterialType", FieldNames = new string[] { "SortMaterialType", "Star", "DataID" } }, //进化材料
    };

    public static List<SortOption> SortShopItems = new List<SortOption>() {
        new SortOption() { Name = "SortShopItemKind", FieldNames = new string[] { "SortShopItemKind", "DataID" } },//礼包
        new SortOption() { Name = "SortShopItemEffect", FieldNames = new string[] { "SortShopItemEffect", "DataID" } }//礼包
    };

    /// <summary>
    /// SortAddTime and SortLoginTime have a single key, so friends with equal values keep their
    /// input order, because OrderBy is stable.
    /// </summary>
    public static List<SortOption> SortFriends = new List<SortOption>() {
        new SortOption() { Name = "SortAddTime", FieldNames = new string[] { "AddIndex" } },
        new SortOption() { Name = "SortLevel", FieldNames = new string[] { "Level", "Time" } },
        new SortOption() { Name = "SortLoginTime", FieldNames = new string[] { "Time" } },
    };

    public static List<SortOption> SortGuildMembers = new List<SortOption>() {
        new SortOption() { Name = "SortGuildClass", FieldNames = new string[] { "Class", "LoginTime" } },
        new SortOption() { Name = "SortGuildDonate", FieldNames = new string[] { "Donation", "LoginTime" } },
        new SortOption() { Name = "SortLoginTime", FieldNames = new string[] { "LoginTime", "Class" } },
        new SortOption() { Name = "SortLevel", FieldNames = new string[] { "Level", "LoginTime" } },
    };

    public static List<SortOption> SortTicket = new List<SortOption>() {
        new SortOption() { Name = "SortTicketCount", FieldNames = new string[] { "ticket_count" } },
    };
    
    /// <summary>
    /// Reads the saved index into the option list, stored under the enum name, for example
    /// "SortEquip". It returns 0 when nothing has been saved, and the value is not checked against
    /// the list size.
    /// </summary>
    public static int GetSortKind(ESortType inSortType)
    {
        return PlayerPrefs.GetInt(inSortType.ToString(), 0);
    }

    public static void SetSortKind(ESortType inSortTyper, int inKind)
    {
        PlayerPrefs.SetInt(inSortTyper.ToString(), inKind);
    }

    /// <summary>
    /// Direction is stored under the enum name plus "_Dir", for example "SortEquip_Dir"; the
    /// default 0 casts to ESortDirection.Asc.
    /// </summary>
    public static int GetSortDir(ESortType inSortType)
    {
        return PlayerPrefs.GetInt(inSortType.ToString() + "_Dir", 0);
    }

    public static void SetSOrtDir(ESortType inSortType, ESortDirection inDir)
    {
        PlayerPrefs.SetInt(inSortType.ToString() + "_Dir", (int)inDir);
    }

    /// <summary>
    /// Returns the shared static lists themselves, so a change a caller makes to one is seen by
    /// every later caller. SortMix, SortTicket and any other value get a new empty list each time.
    /// </summary>
    public static List<SortOption> GetSortOptions(ESortType inType)
    {
        switch (inType)
        {
            case ESortType.SortCharacter:
                return SortCharacters;
            case ESortType.SortEquip:
                return SortEquips;
            case ESortType.SortUpgradeEquips:
                return SortUpgradeEquips;
            case ESortType.SortItem:
                return SortItems;
            case ESortType.SortMaterial:
                return SortMaterials;
            case ESortType.SortShopItem:
                return SortShopItems;
            case ESortType.SortMix:
                return new List<SortOption>();
            case ESortType.SortFriend:
                return SortFriends;
            case ESortType.SortCharcterFragment:
                return SortCharacterFragment;
            case ESortType.SortGuildMember:
                return SortGuildMembers;
            case ESortType.SortTicket:
                return new List<SortOption>();
            default:
                return new List<SortOption>();
        }
    }

    /// <summary>
    /// A null list gives a new empty list, but the early returns below hand back inList itself;
    /// only a completed sort returns a separate list, so callers must not rely on getting a copy.
    /// </summary>
    public static List<T> Sort<T>(List<T> inList, SortOption inOption, ESortDirection inDir)
    {
        if (inList == null)
        {
            return new List<T>();
        }

        // Zero or one element, a null option, or an option with no names leaves the order
        // unchanged.
        if (inList.Count <= 1)
        {
            return inList;
        }

        if (inOption == null || inOption.FieldNames == null || inOption.FieldNames.Length == 0)
        {
            return inList;
        }

        // A public property is looked up before a public field. If the first name matches neither,
        // the list comes back unsorted, while later names that match nothing are skipped.
        PropertyInfo prop = typeof(T).GetProperty(inOption.FieldNames[0]);
        FieldInfo field = typeof(T).GetField(inOption.FieldNames[0]);
        if (prop == null && field == null)
        {
            return inList;
        }

        IOrderedEnumerable<T> orderble;
        if (inDir == ESortDirection.Asc)
        {
            // Keys are boxed objects compared by the default comparer, so each member's type must
            // implement IComparable. Items equal on every key keep their input order.
            orderble = inList.OrderBy(x => prop != null ? prop.GetValue(x, null) : field.GetValue(x));
            for (int i = 1; i < inOption.FieldNames.Length; ++i)
            {
                // Declaring nextProp and nextField inside the loop gives each ThenBy lambda its
                // own copies. The lambdas only run at ToList, so a single variable shared across
                // iterations would make every tie-breaker read the last name.
                PropertyInfo nextProp = typeof(T).GetProperty(inOption.FieldNames[i]);
                FieldInfo nextField = typeof(T).GetField(inOption.FieldNames[i]);
                if (nextProp == null && nextField == null) continue;
                orderble = orderble.ThenBy(x => nextProp != null ? nextProp.GetValue(x, null) : nextField.GetValue(x));
            }
        }
        else
        {    
            // The same direction applies to every key. For example, SortAtk with Desc orders by
            // Atk descending and then by DataID descending among equal Atk.
            orderble = inList.OrderByDescending(x => prop != null ? prop.GetValue(x, null) : field.GetValue(x));
            for (int i = 1; i < inOption.FieldNames.Length; ++i)
            {
                PropertyInfo nextProp = typeof(T).GetProperty(inOption.FieldNames[i]);
                FieldInfo nextField = typeof(T).GetField(inOption.FieldNames[i]);
                if (nextProp == null && nextField == null) continue;
                orderble = orderble.ThenByDescending(x => nextProp != null ? nextProp.GetValue(x, null) : nextField.GetValue(x));
            }
        }

        // The ordered sequence is lazy; ToList is where every key lambda actually runs.
        return orderble.ToList();
    }

    /// <summary>
    /// Orders components by a field of their Data object rather than of the component itself; an
    /// element whose Data is null gets the boxed int 0 as its key. Nothing is evaluated until the
    /// result is enumerated.
    /// </summary>
    public static IOrderedEnumerable<T> OrderByField<T>(T[] inDatas, FieldInfo inField, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            var tmp = inDatas.OrderBy(x => x.Data == null ? 0 : inField.GetValue(x.Data));
            result = tmp;
        }
        else
        {
            result = inDatas.OrderByDescending(x => x.Data == null ? 0 : inField.GetValue(x.Data));
        }
        return result;
    }

    /// <summary>
    /// Same as OrderByField, but reads a property through GetValue with no index arguments.
    /// </summary>
    public static IOrderedEnumerable<T> OrderByProperty<T>(T[] inDatas, PropertyInfo inProperty, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            var tmp = inDatas.OrderBy(x => x.Data == null ? 0 : inProperty.GetValue(x.Data, null));
            result = tmp;
        }
        else
        {
            result = inDatas.OrderByDescending(x => x.Data == null ? 0 : inProperty.GetValue(x.Data, null));
        }
        return result;
    }

    /// <summary>
    /// Adds a tie-breaker to an ordering made by OrderByField or OrderByProperty. Its direction is
    /// set separately from the first key's, so keys may mix Asc and Desc.
    /// </summary>
    public static IOrderedEnumerable<T> ThenByField<T>(IOrderedEnumerable<T> inDatas, FieldInfo inField, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            var tmp = inDatas.ThenBy(x => x.Data == null ? 0 : inField.GetValue(x.Data));
            result = tmp;
        }
        else
        {
            result = inDatas.ThenByDescending(x => x.Data == null ? 0 : inField.GetValue(x.Data));
        }
        return result;
    }

    public static IOrderedEnumerable<T> ThenByProperty<T>(IOrderedEnumerable<T> inDatas, PropertyInfo inProperty, ESortDirection inDir) where T : BaseChildComponent
    {
        IOrderedEnumerable<T> result;
        if (inDir == ESortDirection.Asc)
        {
            var tmp = inDatas.ThenBy(x => x.Data == null ? 0 : inProperty.GetValue(x.Data, null));
            result = tmp;
        }
        else
        {
            result = inDatas.ThenByDescending(x => x.Data == null ? 0 : inProperty.GetValue(x.Data, null));
        }
        return result;
    }
}

/// <summary>
/// The lists that SortHelper sorts; each keeps its sort kind and direction in PlayerPrefs under its name.
/// </summary>
public enum ESortType
{
    SortCharacter,
    SortEquip,
    SortUpgradeEquips,
    SortItem,
    SortMaterial,
    SortShopItem,
    SortMix,
    SortFriend,
    SortCharcterFragment,
    SortGuildMember,
    SortTicket,
}

/// <summary>
/// Asc is 0, so a direction never saved in PlayerPrefs reads as ascending.
/// </summary>
public enum ESortDirection
{
    Asc,
    Desc,
}
