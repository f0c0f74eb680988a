/*
 * Reports entering a map to the server and syncs the returned default map id and event-lottery
 * counters into ManagerSave.Player; Init must run first to fill the static serverConnect.
 */
using System;
using ZalviMex.NetworkData;
using UnityEngine;

public class ConnectSyncEnterMap : MonoBehaviour
{
	private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect=gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// 地圖進入
    /// </summary>
    /// <param name="_json">json</param>
    /// <param name="function">callback function for this.</param>
    public void SyncMapInfo(string mapid,Action<bool> _callback)
    {
        JSONObject _json = new JSONObject();
        _json.AddField("id",mapid);

        serverConnect.JsonConnect(E_ConnectKind.SyncMapInfo,
                                  E_ConnectChoose.Info_SyncEnterMap,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            ManagerInfo.BuhoLog("SyncMapInfo", _value, ManagerInfo.LogType.Normal);
            // A reply rejected by ServerCallbackCheck ends the request with false and leaves the
            // save unchanged.
            if(!ManagerInfo.ServerCallbackCheck("SyncMapInfo", _value, null))
            {
                 if(_callback!=null)_callback(false);
                 return;
            }


            int mapID = 0;
            string mapStr = _value.GetStrValue(new string[]{"id" });

            // The map fields are stored only when the returned id parses as an int, e.g. "1203"
            // gives map 1203 with its used and chance counts; an unparsable id skips the update,
            // but the callback still gets true.
            if (int.TryParse(mapStr, out mapID))
            {
                ManagerSave.Player.ServerDefaultMap = mapStr;
                int chance_keep = _value["chance"].IntNum;
                int used_num = _value["used"].IntNum;
                ManagerSave.Player.SetMapEventLottery(mapID, used_num, chance_keep);
            }


            if(_callback!=null)_callback(true);
        },true);
    }

}
