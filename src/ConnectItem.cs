/*
 * Wraps the server's item requests for a Unity component, using a static baseConnect that Init
 * must cache before any call. Legacy methods forward a caller-built or locally built JSONObject to
 * JsonConnect, log the reply and pass it on. RequestMixUpgrade posts a typed request and, on
 * success, writes take, creative currency and mix table data into the saved state before calling
 * back.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using ZalviMex.NetworkData;
using Util;

public class ConnectItem : UnityEngine.MonoBehaviour
{

    /// <summary>
    /// Static, so the last Init across instances decides the connection used by every request, and
    /// it is null until one runs.
    /// </summary>
    private static baseConnect serverConnect;

    public ConnectItem()
    {
    }

    public void Init()
    {
        ConnectItem.serverConnect = base.gameObject.GetComponent<baseConnect>();
    }

    #region Legacy Connect

    /// <summary>
    /// Each legacy call posts _json unchanged, logs the reply under a fixed label and invokes
    /// _callback without a null check, so a callback is required.
    /// </summary>
    public void DoReinforce(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_Reinforce, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_Reinforce", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void DoMix(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_Mix, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_Mix", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void DoEvolution(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_Evolution, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_Evolution", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void DoMakerMix(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_MakerMix, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_MakerMix", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void DoGetMix(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_GetMix, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_GetMix", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void SellEquip(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SellEquip, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_SellEquip", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void SellItem(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SellItem, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_SellItem", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void SellMaterial(JSONObject _json, Action<JSONObject> _callback){
		ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SellMaterial, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Item_SellMaterial", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	/// <summary>
	/// Builds a body of the form {"list": [ids...]} from inList in order; an empty list sends an
	/// empty array, and a null list throws before any request is made.
	/// </summary>
	public void SupplyReload(List<int> inList, Action<JSONObject> inCallback)
    {
        string collectionName = "list";
        JSONObject json = new JSONObject();
        json.AddField(collectionName, new JSONObject(JSONObject.Type.ARRAY));
        for (int i = 0; i < inList.Count; i++)
        {
            json[collectionName].Add(inList[i]);
        }

        ConnectItem.serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SupplyReload, E_ConnectType.Post, json, (_value) =>
        {
            // The log label is the enum name itself, which yields the same text the other methods
            // hard-code.
            ManagerInfo.ValvatecLog(E_ConnectChoose.Item_SupplyReload.ToString(), _value, ManagerInfo.LogType.Normal);
            inCallback(_value);
        }, true);
    }

    #endregion // Legacy Connect

    #region Extended Connect

	/// <summary>
	/// Upgrades the mix table entry with the given id; on failure the callback gets false and a
	/// response that may be null.
	/// </summary>
	public void RequestMixUpgrade(int inMixId, Action<bool, ResponseMixUpgrade> inCallback)
    {
        RequestMixUpgrade inRequest = new RequestMixUpgrade();
        inRequest.id = inMixId;
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectItem.serverConnect.JsonConnectNew("/mixtable/upgrade", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            ResponseMixUpgrade inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseMixUpgrade>(inResultJson);
            // IsError is read before the response is checked, so the error object is used even
            // when the body failed to deserialize.
            if (inError.IsError || (inResponse == null))
            {
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
                return;
            }
            else
            {
                // Update take.
                NetworkUpdate.TakeUpdate(inResponse.take);
                // Cost currency.
                ManagerSave.Player.PlayerCreative = inResponse.cp;
                // Update info.
                ManagerSave.Flags.SetMixData(inResponse.mixtable);

                // By this point take, the creative currency and the mix table data have been
                // replaced with server values, with cp assigned as an absolute total.
                if (inCallback != null)
                {
                    inCallback(true, inResponse);
                }
                return;
            }
        }, true);
    }

    #endregion // Extended Connect
}
