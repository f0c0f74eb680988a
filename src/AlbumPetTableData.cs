/*
 * Static lookup over the AlbumPetTableData table. DataSource lazily builds one shared
 * TableDataSource keyed by each row's Id, and the query methods read its DataMaps or Datas. Init
 * should run before any other access, because reading DataSource while ForceInitialized is false
 * logs an error.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;

public class AlbumPetTableData
{
    #region Data

    public int Id;            
    public int CharacterId;             
    #endregion

    #region Manager Methods

    protected static TableDataSource<AlbumPetTableData> _dataSource;

    public AlbumPetTableData()
    {

    }

    public static TableDataSource<AlbumPetTableData> DataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            return _dataSource ?? (_dataSource = new TableDataSource<AlbumPetTableData>("AlbumPetTableData", GetKey));
        }
    }

    public static bool ForceInitialized
    {
        get;
        protected set;
    }

    public static void Init()
    {
        // The flag is set before DataSource is read, so this first access does not log. Reading
        // the property then creates the shared source now rather than on a later query.
        ForceInitialized = true;
        var source = DataSource;
    }

    public static string GetKey(AlbumPetTableData inData)
    {
        return inData.Id.ToString();
    }

    /// <summary>
    /// 依 ID 取得 AlbumPetTableData table data
    /// </summary>
    public static AlbumPetTableData GetTableData(string inId)
    {
        AlbumPetTableData outData;

        DataSource.DataMaps.TryGetValue(inId.ToString(), out outData);

        return outData;
    }

    public static bool Exists(int inCharacterId)
    {
        return DataSource.Datas.Exists(x => x.CharacterId == inCharacterId);
    }

    public static List<int> GetIdList()
    {
        List<int> ids = new List<int>();

        foreach (var item in DataSource.DataMaps)
        {
            // The list holds CharacterId values, not Ids. Rows whose CharacterId is 0 are skipped
            // and duplicates are kept.
            if (item.Value.CharacterId != 0)
                ids.Add(item.Value.CharacterId);
        }

        return ids;
    }

    #endregion
}
