/*
 * Parses comma-separated text whose first line names the columns, and maps each following row onto
 * objects of a given type by matching public field names to column names. The constructor does all
 * of the parsing into a name-to-index map and a list of string records. The getters and
 * CreateDataObjectByTable only read those, and return null, 0 or 0f for a missing row, a missing
 * column or an unparsable number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Util
{
    internal class TableData
    {
        readonly Dictionary<string, int> _columnNameIndexMap = new Dictionary<string, int>();
        readonly List<string[]> _dataRecordList = new List<string[]>();

        public TableData(string inAllText)
        {
            //先開啟檔案(CSV)我們要讀取的檔案
            var reader = new StringReader(inAllText);
            //取得HEADER欄位的字串陣列(第一個欄位ID,NAME,EXTRA...之類)
            string header = reader.ReadLine();
            // Empty input yields a table with no columns and no rows.
            if (string.IsNullOrEmpty(header))
            {
                return;
            }
            string[] headers = header.Split(',');
            //holder欄位的名稱對應index加到MAP中
            for (int i = 0; i < headers.Length; i++)
            {
                // A repeated header name keeps the index of its last occurrence.
                _columnNameIndexMap[headers[i]] = i;
            }

            //把剩下的csv資料存到_dataRecordList中
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    break;
                }

                // Blank and whitespace-only lines are skipped.
                if (string.IsNullOrEmpty(line.Trim()))
                {
                    continue;
                }

                // ReadLine already strips line breaks, so in practice this splits on commas; a
                // comma inside quotes still splits the field.
                string[] strs = line.Split(new[] { ",", "\r\n", "\r", "\n" }, StringSplitOptions.None);
                // Rows with fewer fields than columns are dropped; fields beyond the header's
                // count are discarded below.
                if (strs.Length < _columnNameIndexMap.Count)
                {
                    continue;
                }
                // 資料長度須與標題相符
                string[] record = new string[_columnNameIndexMap.Count];
                for (int i = 0; i < record.Length; i++)
                {
                    if (i < strs.Length)
                    {
                        // Each field is trimmed and then stripped of surrounding double quotes, so
                        // "Sword" with spaces around it becomes Sword.
                        record[i] = strs[i].Trim().Trim('\"');
                    }
                }
                _dataRecordList.Add(record);
            }
        }

        public static T[] CreateObjectsFromFile<T>(string inFileName)
        {
            T[] pt;
            // Reads a file path from disk, not a Resources asset.
            using (var sr = new StreamReader(inFileName))
            {
                var ptableData = new TableData(sr.ReadToEnd());
                pt = ptableData.CreateDataObjectByTable<T>();
            }
            return pt;
        }

        /// <summary>
        /// 取得總共的row數量
        /// </summary>
        public int RecordCount
        {
            get
            {
                return _dataRecordList.Count;
            }
        }

        /// <summary>
        /// 從csv讀取用
        /// </summary>
        /// <param name="inIndex"></param>
        /// <param name="inColumnName"></param>
        /// <returns></returns>
        public string GetData(int inIndex, string inColumnName)
        {
            // An out-of-range row and an unknown column name both give null.
            if (inIndex < 0 || inIndex >= _dataRecordList.Count)
            {
                return null;
            }
            int columnIndex;
            if (!_columnNameIndexMap.TryGetValue(inColumnName, out columnIndex))
            {
                return null;
            }
            return _dataRecordList[inIndex][columnIndex];
        }

        /// <summary>
        /// 從csv讀取
        /// </summary>
        /// <param name="inIndex"></param>
        /// <param name="inColumnName"></param>
        /// <returns></returns>
        public int GetIntData(int inIndex, string inColumnName)
        {
            string val = GetData(inIndex, inColumnName);
            int num;
            // Returns 0 both for a real 0 and for a missing or unparsable value, so callers cannot
            // tell these apart.
            if (val == null || !int.TryParse(val, out num))
            {
                return 0;
            }
            return num;
        }

        /// <summary>
        /// 從csv讀取
        /// </summary>
        /// <param name="inIndex"></param>
        /// <param name="inColumnName"></param>
        /// <returns></returns>
        public float GetFloatData(int inIndex, string inColumnName)
        {
            string val = GetData(inIndex, inColumnName);
            float num;
            // float.TryParse uses the current culture, so the expected decimal separator depends
            // on it.
            if (val == null || !float.TryParse(val, out num))
            {
                return 0f;
            }
            return num;
        }

        /// <summary>
        /// 讀取用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T[] CreateDataObjectByTable<T>()
        {
            Type type = typeof(T);
            // GetFields returns public fields. Only those whose name equals a header column are
            // filled; the other fields keep their constructed values.
            FieldInfo[] fieldInfos = type.GetFields();
            List<FieldInfo> fields = new List<FieldInfo>();
            List<int> columns = new List<int>();
            foreach (var fieldInfo in fieldInfos)
            {
                if (!_columnNameIndexMap.ContainsKey(fieldInfo.Name)) continue; ;
                fields.Add(fieldInfo);
                columns.Add(_columnNameIndexMap[fieldInfo.Name]);
            }

            T[] rt = new T[RecordCount];
            for (int i = 0; i < rt.Length; i++)
            {
                // Each row gets a fresh object from the public parameterless constructor when T
                // has one.
                var cinfo = type.GetConstructor(new Type[0]);
                if (cinfo != null)
                {
                    rt[i] = (T)cinfo.Invoke(new object[0]);
                }
                for (int j = 0; j < fields.Count; j++)
                {
                    FieldInfo fieldInfo = fields[j];
                    // Only string, int, float and bool fields are set; fields of any other type
                    // keep their constructed values.
                    if (fieldInfo.FieldType == typeof(string))
                    {
                        // A backslash followed by n in the cell becomes a real line break.
                        fieldInfo.SetValue(rt[i], GetDataByIndex(i, columns[j]).Replace("\\n","\n"));
                    }
                    else if (fieldInfo.FieldType == typeof(int))
                    {
                        fieldInfo.SetValue(rt[i], GetIntDataByIndex(i, columns[j]));
                    }
                    else if (fieldInfo.FieldType == typeof(float))
                    {
                        fieldInfo.SetValue(rt[i], GetFloatDataByIndex(i, columns[j]));
                    }
                    else if (fieldInfo.FieldType == typeof(bool))
                    {
                        string csvbool = GetDataByIndex(i, columns[j]);
                        // Only 1, true and TRUE count as true; True, yes or an empty cell give
                        // false.
                        if (csvbool == "1" || csvbool == "true" || csvbool == "TRUE")
                        {
                            fieldInfo.SetValue(rt[i], true);
                        }
                        else fieldInfo.SetValue(rt[i], false);
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Bounds-checked by position. CreateDataObjectByTable uses it after resolving the column
        /// indexes once per field.
        /// </summary>
        private string GetDataByIndex(int inIndex, int inColumnIndex)
        {
            if (inIndex < 0 || inIndex >= _dataRecordList.Count || inColumnIndex < 0 ||
                inColumnIndex >= _dataRecordList[inIndex].Length)
            {
                return null;
            }
            var data = _dataRecordList[inIndex][inColumnIndex];

            return data;
        }

        private int GetIntDataByIndex(int inIndex, int inColumnIndex)
        {
            string val = GetDataByIndex(inIndex, inColumnIndex);
            int num;
            if (val == null || !int.TryParse(val, out num))
            {
                return 0;
            }
            return num;
        }

        private float GetFloatDataByIndex(int inIndex, int inColumnIndex)
        {
            string val = GetDataByIndex(inIndex, inColumnIndex);
            float num;
            if (val == null || !float.TryParse(val, out num))
            {
                return 0;
            }
            return num;
        }
    }
}
