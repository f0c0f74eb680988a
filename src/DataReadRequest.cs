/*
 * Pairs a data file id with its reader callback; the asset name is ManagerInfo.DataPath followed
 * by the enum member's name.
 */
using System;
using UnityEngine;

/// <summary>
/// 讀取一個遊戲資料檔，讀到後交給FileReader
/// </summary>
public class DataReadRequest
{
    public E_Datas Data;
    public Action<TextAsset> FileReader;

    public DataReadRequest(E_Datas inData, Action<TextAsset> inFileReader)
    {
        Data = inData;
        FileReader = inFileReader;
    }

    public string GetAssetName()
    {
        return ManagerInfo.DataPath + Data;
    }
}
