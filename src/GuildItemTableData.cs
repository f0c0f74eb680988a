/*
 * Lazily loads a table of guild item rows, keyed by each row's Id as a string. Init sets
 * ForceInitialized and creates the source at once. GetTableData then looks rows up by key, and
 * DonateMap returns the full row list. eCostType reads the raw CostType number as an E_CostKind.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildItemTableData
{
    protected static Util.TableDataSource<GuildItemTableData> _dataSource;
    public int Id;
    public int CostType;
    public int CostCount;
    public int Exp;    
    public string ImageShopName;     

    public static Util.TableDataSource<GuildItemTableData> DataSource
    {
        get
        {
            // Reading this before Init logs an error but still creates and returns the source.
            if (!ForceInitialized)
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            return _dataSource ?? (_dataSource = new Util.TableDataSource<GuildItemTableData>("GuildItemTableData", GetKey));
        }
    }
    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;

        // Reading the property is what builds the table now, rather than at the first lookup.
        var inspect = DataSource;
    }

    public static string GetKey(GuildItemTableData inData)
    {
        return inData.Id.ToString();
    }

    public static GuildItemTableData GetTableData(string inId)
    {
        GuildItemTableData data;
        // A key with no matching row gives null.
        if (DataSource.DataMaps.TryGetValue(inId.ToString(), out data))
        {
            return data;
        }

        return null;
    }

    //取得道具 方便外部不用用字串取資料
    public static List<GuildItemTableData> DonateMap
    {
        get
        {
            return _dataSource.Datas;
        }
    }

    public E_CostKind eCostType { get { return (E_CostKind)CostType; } }
}
