/*
 * Posts the questionnaire request with an empty body and hands the callback inError.IsError, so it
 * receives true when the request failed and false when it succeeded.
 */
using System;
using ZalviMex.NetworkData;
using UnityEngine;

public class ConnectRegister : MonoBehaviour
{
	private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect=gameObject.GetComponent<baseConnect>();
    }
    public void RequestQuestionnaire(Action<bool> inCallback)
    {
        serverConnect.JsonConnectNew("register/questionnaire", E_ConnectType.Post, new SimpleJson.JsonObject(), (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            if (inCallback != null)
            {
                inCallback(inError.IsError);
            }
            return;
        }, true);
    }
}
