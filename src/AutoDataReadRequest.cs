/*
 * A DataReadRequest whose reader decodes the text through valvatecCryptography.BinaryToObject,
 * parses it as ListData<T>, and passes its Datas list to inCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 資料檔內容為 {"Datas":[...]} 的JsonUtility格式，讀出整個List
/// </summary>
public class AutoDataReadRequest<T> : DataReadRequest
{
    public AutoDataReadRequest(E_Datas inData, Action<List<T>> inCallback)
        : base(inData, inAsset => inCallback(JsonUtility.FromJson<ListData<T>>(valvatecCryptography.BinaryToObject(inAsset.text).ToString()).Datas))
    {
    }
}
