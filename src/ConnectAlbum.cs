/*
 * Sends an album report with the entry's kind and id, and passes the raw server reply to the
 * caller unchecked. Init must be called first to fill the static serverConnect.
 */
using SimpleJson;
using System;
using UnityEngine;

public class ConnectAlbum : MonoBehaviour
{
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }


    /// <summary>
    /// 컬렉션 뜯기
    /// </summary>
    public void Report(eAlbumType inType, int inID, Action<JSONObject> _callback)
    {
        JSONObject body = new JSONObject();
        // The kind is sent as the enum's integer value.
        body.AddField("kind", (int)inType);
        body.AddField("id", inID);

        serverConnect.JsonConnect(E_ConnectKind.Album, E_ConnectChoose.Album_Report, E_ConnectType.Post, body, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog(E_ConnectChoose.Album_Report, _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }
}
