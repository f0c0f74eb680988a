/*
 * Posts a caller-built JSON request for friendly battles through the shared connection and passes
 * the logged reply unchanged to the callback, which must not be null.
 */
using UnityEngine;

public class ConnectFriendly : MonoBehaviour {
    private static baseConnect serverConnect;

    public void Init() {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void DoGetBattles(JSONObject _json, System.Action<JSONObject> _callback) {
        serverConnect.JsonConnect(E_ConnectKind.Friendly, E_ConnectChoose.Friendly_GetBattles, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friendly_GetBattles", _value);
            _callback(_value);
        }, true);
    }

}
