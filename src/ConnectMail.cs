/*
 * Wraps the mail gift and delete requests: Init caches the sibling baseConnect in a static field,
 * and each call posts the caller's JSON, logs the reply and passes it to a callback that is
 * invoked without a null check.
 */
using System;

public class ConnectMail : UnityEngine.MonoBehaviour
{

    private static baseConnect serverConnect;

    public ConnectMail()
    {
    }

    public void Init()
    {
        ConnectMail.serverConnect = base.gameObject.GetComponent<baseConnect>();
    }

    public void DoGetGift(JSONObject _json, Action<JSONObject> _callback)
    {
        ConnectMail.serverConnect.JsonConnect(E_ConnectKind.Mail, E_ConnectChoose.Mail_GetGift, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.ValvatecLog("Mail_GetGift", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        }, true);
    }

    public void DoDelMail(JSONObject _json, Action<JSONObject> _callback)
    {
        ConnectMail.serverConnect.JsonConnect(E_ConnectKind.Mail, E_ConnectChoose.Mail_DelMail, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.ValvatecLog("Mail_DelMail", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        }, true);
    }

}
