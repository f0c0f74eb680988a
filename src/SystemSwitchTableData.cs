/*
 * Holds one row of the system switch table and loads the whole table lazily through a
 * TableDataSource keyed by Id. Init marks the table as deliberately initialised and then touches
 * DataSource to load it. Reading DataSource before Init logs an error but still loads and returns
 * the table.
 */
using UnityEngine;
using Util;

/// <summary>
/// 系統開關：系統名稱(Id, eSystemSwitchType)是否開放，及解鎖的事件
/// </summary>
public class SystemSwitchTableData
{
    public string Id;
    public bool Enable;
    public int EventId;

    protected static TableDataSource<SystemSwitchTableData> _dataSource;

    public static TableDataSource<SystemSwitchTableData> DataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            // Created on the first access and then reused, so the table loads only once.
            return _dataSource ?? (_dataSource = new TableDataSource<SystemSwitchTableData>("SystemSwitchTableData", GetKey));
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        // The read itself triggers the load; the value is not needed.
        var source = DataSource;
    }

    public static string GetKey(SystemSwitchTableData inData)
    {
        return inData.Id;
    }

    public static SystemSwitchTableData GetTableData(string inId)
    {
        SystemSwitchTableData data;
        // For an unknown Id, TryGetValue leaves data null, and null is returned.
        DataSource.DataMaps.TryGetValue(inId, out data);
        return data;
    }
}
