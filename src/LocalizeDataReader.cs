/*
 * Decodes the asset text through valvatecCryptography.BinaryToObject, parses it as a JSON array,
 * and stores one message per element under its ItsKey.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 讀取本地化訊息檔：[{ItsKey, ItsMsg_0..ItsMsg_9}, ...]
/// </summary>
public class LocalizeDataReader
{
    public Dictionary<string, baseLocalMessage> Datas = new Dictionary<string, baseLocalMessage>();

    public LocalizeDataReader(TextAsset inAsset)
    {
        JSONObject list = new JSONObject(valvatecCryptography.BinaryToObject(inAsset.text).ToString());
        for (int i = 0; i < list.Count; i++)
        {
            baseLocalMessage message = new baseLocalMessage();
            message.Init(list[i]);
            // Indexer assignment lets a later duplicate key replace an earlier one instead of
            // throwing.
            Datas[message.ItsKey] = message;
        }
    }
}
