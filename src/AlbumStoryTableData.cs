/*
 * Lazy, Id-keyed table lookup for rows whose StoryList holds semicolon-separated story ids, which
 * StoryIdList turns into integers.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;
using System;

public class AlbumStoryTableData
{
    #region Data

    public int Id;
    public string StoryList;
    #endregion

    #region Manager Methods

    protected static TableDataSource<AlbumStoryTableData> _dataSource;

    public AlbumStoryTableData()
    {

    }

    public static TableDataSource<AlbumStoryTableData> DataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            return _dataSource ?? (_dataSource = new TableDataSource<AlbumStoryTableData>("AlbumStoryTableData", GetKey));
        }
    }

    public static bool ForceInitialized
    {
        get;
        protected set;
    }

    public static void Init()
    {
        ForceInitialized = true;
        var source = DataSource;
    }

    public static string GetKey(AlbumStoryTableData inData)
    {
        return inData.Id.ToString();
    }

    /// <summary>
    /// 依 ID 取得 AlbumStoryTableData table data
    /// </summary>
    public static AlbumStoryTableData GetTableData(string inId)
    {
        AlbumStoryTableData outData;

        DataSource.DataMaps.TryGetValue(inId.ToString(), out outData);

        return outData;
    }

    public List<int> StoryIdList
    {
        get
        {
            List<int> list = new List<int>();
            // A new list is built on every read, e.g. "11;12;13" gives [11, 12, 13]. Each piece
            // goes through int.Parse, so an empty StoryList or a trailing ';' leaves an empty
            // piece and throws FormatException, and a null StoryList throws
            // NullReferenceException.
            string[] idArray = StoryList.Split(';');

            for (int i = 0; i < idArray.Length; i++) {
                list.Add(int.Parse(idArray[i]));
            }
            return list;
        }
    }
    #endregion
}
