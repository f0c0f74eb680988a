/*
 * Sends player-state changes such as renames, team layouts, equipment, item use, missions, gifts,
 * selling and login-related calls to the server through the baseConnect on the same GameObject.
 * Most methods call the route-enum JsonConnect and pass the raw JSONObject reply straight to the
 * caller, who must interpret it. RequestSaveTeamup and RequestEquipSell instead use the path-based
 * JsonConnectNew, deserialize typed responses and update ManagerSave themselves. Init must run
 * before any request because it fills the static serverConnect.
 */
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using Util;

/// <summary>
/// 玩家管理功能->存檔為主 連線後同步玩家資料
/// </summary>
public class ConnectRevision : MonoBehaviour
{
	/// <summary>
	/// Static, so all ConnectRevision instances share the connection found by the latest Init; it
	/// is null until Init has run.
	/// </summary>
	private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect=gameObject.GetComponent<baseConnect>();
    }

    ///// <summary>
    ///// 玩家更名
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoRename(JSONObject _json,Action<JSONObject> _callback)
    {
        // The reply is passed through untouched, and _callback is invoked without a null check, so
        // callers must always supply one; the other JsonConnect wrappers below follow the same
        // pattern and differ only in the E_ConnectChoose value.
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Rename,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 隊形儲存
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoTeamup(JSONObject _json,Action<JSONObject> _callback)
    {
        // Unlike RequestSaveTeamup, nothing here touches PlayerTeams; the caller handles the raw
        // reply.
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Teamup,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    public void RequestSaveTeamup(TeamsData inNewTeamData, Action<bool, ResponseSaveTeamup> inCallback)
    {
        // Same request shape as the PvP team save, but a successful reply goes into PlayerTeams
        // instead of PvpTeams.
        RequestSaveTeamup request = new RequestSaveTeamup()
        {
            teams = inNewTeamData,
        };
        // Serialized with the shared JsonSerializer, and the reply below is parsed by the same
        // serializer.
        SimpleJson.JsonObject inSendData = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        serverConnect.JsonConnectNew("revision/teamup", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseSaveTeamup response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSaveTeamup>(inResultJson);
            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }
            // A reply without teams leaves the local layout as it was; otherwise PlayerTeams is
            // replaced first and ReSetTeamIndex is called only afterwards, so it sees the new
            // list.
            if (response.teams != null)
            {
                ManagerSave.Player.PlayerTeams = response.teams;
                ManagerSave.Player.ReSetTeamIndex();
            }

            if (inCallback != null)
            {
                inCallback(true, response);
            }
        }, true);
    }

    ///// <summary>
    ///// 裝備配戴
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoEquip(JSONObject _json,Action<JSONObject> _callback)
    {
        // Equip and unequip send the caller's JSON to their own routes; neither updates
        // ManagerSave, so local equipment state is left to the caller.
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Equip,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }
    ///// <summary>
    ///// 裝備卸下
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoUnEquip(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_UnEquip,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 使用道具
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoUseItem(JSONObject _json,Action<JSONObject> _callback)
    {
        // Item use goes through the raw route too; any inventory change in the reply must be
        // applied by the caller.
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_UseItem,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 任務處理
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoAchievement(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Achievement,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 升級
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoSkillTree(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Skilltree,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 回覆任務獎勵
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoReplyMission(JSONObject _json,Action<JSONObject> _callback)
    {
        // Mission and gift reward claims are returned raw; no reward is applied to the player save
        // in this class.
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_ReplyMission,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }
    ///// <summary>
    ///// 領Gift裡面獎勵
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoGetAchiGift(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_GetAchiGift,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 讀取Album資訊
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoAlbum(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Album,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }
    ///// <summary>
    ///// 讀取Supporter資訊
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoSupporter(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Supporter,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

    ///// <summary>
    ///// 讀取Sell資訊
    ///// </summary>
    ///// <param name="_json">json</param>
    ///// <param name="function">callback function for this.</param>
    public void DoSell(JSONObject _json,Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision,
                                  E_ConnectChoose.Revision_Sell,E_ConnectType.Post,
                                  _json,(JSONObject _value)=>
        {
            _callback(_value);
        },true);
    }

	public void RequestEquipSell(List<string> inUUIDs, Action<bool,ResponseEquipSell> inCallback)
    {
        // Every sell request sends kind 2 together with the UUID list.
        RequestEquipSell request= new RequestEquipSell(){
            kind = 2//還不知道是幹嘛用的
            ,list = inUUIDs
        };
        // The request object is serialized with the shared JsonSerializer into the SimpleJson
        // object that JsonConnectNew expects.
        SimpleJson.JsonObject inSendData= JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        serverConnect.JsonConnectNew("/equip/sell", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseEquipSell response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseEquipSell>(inResultJson);

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (inError.IsError || response == null || response.list == null)
            {
                // On failure the callback still receives the deserialized response, which can be
                // non-null, for example when only list is missing.
                if (inCallback != null)
                {
                    inCallback(false, response);
                }
                return;
            }

            // Removal follows the UUIDs in the reply rather than inUUIDs, so items the server did
            // not list stay in the save.
            foreach (var son in response.list)
            {
                ManagerSave.GameSave.DecEquip(son);
            }

            //金幣差異
            response.CoinDiff = response.coin - ManagerSave.Player.PlayerCoin;
            // CoinDiff was taken from the old PlayerCoin just before this overwrite; e.g. 1000
            // held and coin 1250 returned gives CoinDiff 250, while reversing the two lines would
            // always yield 0.
            ManagerSave.Player.PlayerCoin = response.coin;

            if (inCallback != null)
            {
                inCallback(true, response);
            }
        }, true);
    }

	public void DoPreregistration(JSONObject _json, Action<JSONObject> _callback)
	{
		// Same raw pattern, routed through Revision_Preregistration.
		serverConnect.JsonConnect(E_ConnectKind.Revision,
								  E_ConnectChoose.Revision_Preregistration, E_ConnectType.Post,
								  _json, (JSONObject _value) =>
								  {
									  _callback(_value);
								  }, true);
	}

	public void Revision(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision,
								  E_ConnectChoose.Revision_Prelogin, E_ConnectType.Post,
								  _json, (JSONObject _value) =>
								  {
                                      // Only this wrapper logs the raw reply to the Unity console
                                      // before passing it on; it uses the Revision_Prelogin route.
                                      Debug.Log(_value.ToString());
									  _callback(_value);
								  }, true);
	}
    public void SetFastPwd(JSONObject _json, Action<JSONObject> _callback)
	{
		// The caller's JSON is sent unchanged to Revision_SetFastPwd and the raw reply is returned
		// without checks.
		serverConnect.JsonConnect(E_ConnectKind.Revision,
								  E_ConnectChoose.Revision_SetFastPwd, E_ConnectType.Post,
								  _json, (JSONObject _value) =>
        {
			_callback(_value);
        }, true);
	}
    public void FindFastAcc(JSONObject _json, Action<JSONObject> _callback)
	{
		// FindFastAcc shares the raw pattern; no data from the reply is cached here.
		serverConnect.JsonConnect(E_ConnectKind.Revision,
								  E_ConnectChoose.Revision_FindFastAcc, E_ConnectType.Post,
								  _json, (JSONObject _value) =>
        {
			_callback(_value);
        }, true);
	}
}
