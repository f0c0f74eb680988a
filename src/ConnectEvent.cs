/*
 * Posts a caller-built event trigger JSON unchanged through the shared connection and hands the
 * logged reply straight to the callback, which must not be null.
 */
using UnityEngine;

public class ConnectEvent : MonoBehaviour {
    private static baseConnect serverConnect;

    public void Init() {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void DoEventTrigger(JSONObject _json, System.Action<JSONObject> _callback) {
        serverConnect.JsonConnect(E_ConnectKind.Event, E_ConnectChoose.Event_Trigger, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Event_Trigger", _value);
            _callback(_value);
        }, true);
    }
}
