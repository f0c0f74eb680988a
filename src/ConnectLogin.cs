/*
 * Wraps sign-in, player creation, a hello request and account registration for a Unity component,
 * and Init must run first to cache the shared static baseConnect. Each call sends its JSON
 * unchanged, logs the reply and forwards it to a callback that must not be null.
 */
using System;
using SimpleJson;
using ZalviMex.NetworkData;
using Util;

public class ConnectLogin : UnityEngine.MonoBehaviour
{

    private static baseConnect serverConnect;

    public ConnectLogin()
    {
    }

    public void Init()
    {
        ConnectLogin.serverConnect = base.gameObject.GetComponent<baseConnect>();
    }

    public void DoSignIn(JSONObject _json, Action<JSONObject> _callback)
    {
        ConnectLogin.serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Signin, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.ValvatecLog("Login_Signin", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        }, true);
    }

    public void DoCreateNewPlayer(JSONObject _json, Action<JSONObject> _callback)
    {
        ConnectLogin.serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Create, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.ValvatecLog("Login_Create", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        }, true);
    }

    /// <summary>
    /// Sends an empty JSONObject with a GET, and its log label differs from its enum name.
    /// </summary>
    public void DoHelloWorld(Action<JSONObject> _callback)
    {
        ConnectLogin.serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Hello, E_ConnectType.Get, new JSONObject(), (JSONObject _value) =>
        {
            ManagerInfo.ValvatecLog("Hello_World", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        }, true);
    }

    public void DoAccountRegister(JSONObject _json, Action<JSONObject> _callback)
    {
        ConnectLogin.serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Register, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.ValvatecLog("Login_Register", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        }, true);
    }

}
