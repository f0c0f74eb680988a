/*
 * Wraps LocalizeDataReader's table with a lookup in which a missing key yields a message reset by
 * Init that carries only the requested key.
 */
using UnityEngine;

/// <summary>
/// 資料編輯器用的本地化訊息：沒有的key回傳只帶key的空訊息
/// </summary>
public class EditorLocalizeData : LocalizeDataReader
{
    public EditorLocalizeData(TextAsset inAsset) : base(inAsset) { }

    public baseLocalMessage GetMessage(string inKey)
    {
        baseLocalMessage message;
        if (!Datas.TryGetValue(inKey, out message))
        {
            message.Init();
            message.ItsKey = inKey;
        }
        return message;
    }
}
