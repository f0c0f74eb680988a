/*
 * One player despatch built from a server JSON record by SetData, which reads id, status and
 * finish_time and then fills the name, level, duration and fits from the game data's despatch
 * entry.
 */
using System;
using System.Collections.Generic;
using Util;

/// <summary>
/// 玩家的一筆派遣：伺服器資料 {id, status, pets, finish_time} 加上派遣表的資料
/// </summary>
public struct unitDespatch
{
    public int DataID;
    public int Status;      // 0:未派遣 1:派遣中
    public string Name;
    public int Level;
    public string ExecutionTime;
    public DateTime FinshTime;
    public List<int> Pets;
    public List<int[]> Fits;

    /// <summary>
    /// For example, status 1 with id 25 gives 100025, so despatched entries sort after idle ones
    /// while ids stay below 100000.
    /// </summary>
    public int SortIndex { get { return Status * 100000 + DataID; } }

    public void SetData(JSONObject inJson)
    {
        DataID = inJson.GetIntValue("id");
        Status = inJson.GetIntValue("status");
        FinshTime = DateTimeHelper.GetDateTime(inJson.GetStrValue("finish_time"));

        // An unknown id falls back to an empty entry with an empty Fits list, so the ConvertAll
        // below still has a list to map.
        baseDespatch info = ManagerData.GameData.GetDespatch(DataID) ?? new baseDespatch { Fits = new List<DespatchFit>() };
        Name = info.Name;
        Level = info.Level;
        // For example, 90 minutes gives "01:30".
        ExecutionTime = TimeSpan.FromMinutes(info.Minutes).ToString(@"hh\:mm");
        Fits = info.Fits.ConvertAll(x => new int[] { (int)x.Type, x.Value });

        Pets = new List<int>();
        JSONObject pets = inJson["pets"];
        // The slot count is the larger of PetCount and the pets sent; for example, PetCount 3 with
        // pets [7] gives [7,0,0].
        for (int i = 0; i < Math.Max(info.PetCount, pets == null ? 0 : pets.Count); i++)
        {
            Pets.Add(pets != null && i < pets.Count ? pets[i].IntNum : 0);
        }
    }
}
