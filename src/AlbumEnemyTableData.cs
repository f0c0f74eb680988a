/*
 * Loads the album enemy table once, keyed by Id as text, and lists the character IDs it names.
 * Init must run before any DataSource read; an earlier read only logs an error and still builds
 * the same cached source. GetIdList drops rows whose CharacterId is 0 and keeps duplicates in
 * table order.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;

public class AlbumEnemyTableData
{
    public int Id;
    public int CharacterId;

    protected static TableDataSource<AlbumEnemyTableData> _dataSource;

    public static TableDataSource<AlbumEnemyTableData> DataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            return _dataSource ?? (_dataSource = new TableDataSource<AlbumEnemyTableData>("AlbumEnemyTableData", GetKey));
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        var source = DataSource;
    }

    public static string GetKey(AlbumEnemyTableData inData)
    {
        return inData.Id.ToString();
    }

    public static List<int> GetIdList()
    {
        return DataSource.Datas.FindAll(x => x.CharacterId != 0).ConvertAll(x => x.CharacterId);
    }
}
