/*
 * Loads a table asset asynchronously through ManagerBundle, turns its text into objects of T, and
 * indexes them with the key function. Both collections stay empty until the load callback runs,
 * and inOnLoaded fires only after indexing, never when the asset is missing.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// 讀取Tables/下的csv表格(Resources或tables bundle)，依key建立索引
    /// </summary>
    public class TableDataSource<T>
    {
        public List<T> Datas = new List<T>();
        public Dictionary<string, T> DataMaps = new Dictionary<string, T>();

        public TableDataSource(string inFileName, Func<T, string> inGetKey, Action<TableDataSource<T>> inOnLoaded = null)
        {
            ManagerBundle.GameBundle.GetTableDataAsync(inFileName, delegate (UnityEngine.TextAsset inAsset) {
                if (inAsset == null)
                {
                    UnityEngine.Debug.LogWarning("Table not found: " + inFileName);
                    return;
                }
                Datas.AddRange(new TableData(inAsset.text).CreateDataObjectByTable<T>());
                foreach (T data in Datas)
                {
                    // The indexer overwrites, so a repeated key keeps the later row in DataMaps,
                    // while Datas keeps both rows.
                    DataMaps[inGetKey(data)] = data;
                }
                if (inOnLoaded != null) { inOnLoaded(this); }
            });
        }
    }
}
