/*
 * Loads one data table from Resources on first use, decodes it with BinaryToObject into JSON and
 * caches its "Datas" array per E_Data; lookups then search that array for a row by "ID".
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> 系統資料表 </summary>
public enum E_Data { AddFunc }

/// <summary> 系統資料：資料檔 data/種類 ({"Datas":[...]}) 讀一次後依 ID 查詢 </summary>
public static class Sys_Data
{
    static readonly Dictionary<E_Data, JSONObject> Tables = new Dictionary<E_Data, JSONObject>();

    public static JSONObject FindOneByID(E_Data inData, string inId)
    {
        JSONObject table;
        if (!Tables.TryGetValue(inData, out table))
        {
            TextAsset asset = Resources.Load<TextAsset>(ManagerInfo.DataPath + inData);
            // A missing asset is cached as null, so later lookups return null without retrying the
            // load.
            Tables[inData] = table = asset == null ? null : new JSONObject(valvatecCryptography.BinaryToObject(asset.text).ToString())["Datas"];
        }
        // Linear search that returns the first row whose ID equals inId, or null when none
        // matches.
        return table == null || table.list == null ? null : table.list.Find(x => x.GetStrValue("ID") == inId);
    }
}
