/*
 * Builds the table source on first read and caches it, keyed by the string Id as it stands.
 * GetEventId looks an Id up in that map and answers 0 when it is absent. Init must run before any
 * read; an earlier read only logs an error and still builds the same source.
 */
using UnityEngine;
using Util;

/// <summary>
/// 功能鎖：鎖名稱(Id)對應解鎖的事件
/// </summary>
public class EventLockerTableData
{
    public string Id;
    public int EventId;

    protected static TableDataSource<EventLockerTableData> _dataSource;

    public static TableDataSource<EventLockerTableData> DataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            return _dataSource ?? (_dataSource = new TableDataSource<EventLockerTableData>("EventLockerTableData", GetKey));
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        var source = DataSource;
    }

    public static string GetKey(EventLockerTableData inData)
    {
        return inData.Id;
    }

    public static int GetEventId(string inId)
    {
        EventLockerTableData data;
        return DataSource.DataMaps.TryGetValue(inId, out data) ? data.EventId : 0;
    }
}
