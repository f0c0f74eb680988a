/*
 * Wraps the battle server calls. Most methods post a JSON body through baseConnect.JsonConnect,
 * log the reply and hand it back raw. BattleGetNewStarReward and Sweep instead serialize typed
 * request objects, post them with JsonConnectNew, deserialize typed responses and write rewards
 * and sweep state into ManagerSave.Player before calling back. BattleEnd for battle 100001 and
 * BattleLazarus in standalone mode answer locally without a request. Init must run before any
 * server call, since every request uses the static serverConnect it sets.
 */
using SimpleJson;
using System;
using System.Collections.Generic;
using UnityEngine;


public class ConnectBattle : MonoBehaviour
{
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }


    /// <summary>
    /// 전투 시작
    /// </summary>
    public void BattleBegin(JSONObject _json, Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_Begin, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Battle_Begin", _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

    /// <summary>
    /// 전투 끝(튜토리얼)
    /// </summary>
    public void BattleEnd(JSONObject _json, Action<JSONObject> _callback)
    {
        // 튜토리얼
        if (ManagerTempInfo.Temp.NewBattleCache.BattleID == 100001)
        {
            // For battle 100001 a local reply with an error entry whose code is "0" is built and
            // returned, so no end request is sent.
            JSONObject json = new JSONObject();
            json.AddField("error", false);
            json["error"].AddField("code", "0");

            _callback(json);
            return;
        }

        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_End, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Battle_End", _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

    /// <summary>
    /// 복권 보상받기
    /// </summary>
    public void BattleLottery(Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_Lottery, E_ConnectType.Post, new JSONObject(), (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Battle_Lottery", _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

    /// <summary>
    /// 불사 (지금은 다시치기만 사용)
    /// </summary>
    public void BattleLazarus(JSONObject _json, Action<JSONObject> _callback)
    {
        // FindObjectOfType searches the loaded scene. When a standalone setting reports standalone
        // mode, the caller gets an empty JSONObject and no request is made.
        var standaloneSetting = UnityEngine.Object.FindObjectOfType<ZalviMex.BattleStandaloneSetting>();
        if (standaloneSetting != null && standaloneSetting.IsStandaloneMode())
        {
            _callback(new JSONObject());
            return;
        }

        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_Lazarus, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog(E_ConnectChoose.Battle_Lazarus.ToString(), _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

    /// <summary>
    /// 경기 시점으로 돌리기
    /// </summary>
    public void BattleSetWave(JSONObject _json, Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_SetWave, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog(E_ConnectChoose.Battle_SetWave.ToString(), _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

    /// <summary>
    /// 경기 버프 존재 확인
    /// </summary>
    public void BattleGetWave(JSONObject _json, Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_GetWave, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog(E_ConnectChoose.Battle_GetWave.ToString(), _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

	public void BattleGetNewStarReward(ZalviMex.NetworkData.RequestNewStrtRewardData inData, Action<bool, ZalviMex.NetworkData.ResponseNewStrtRewardData> inCallback)
	{
		// The typed request is turned into JSON by the shared serializer, and the reply is
		// deserialized back into ResponseNewStrtRewardData.
		var json = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(inData);

		serverConnect.JsonConnectNew("battle/getNewStarReward", E_ConnectType.Post, json, (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			var resultData = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseNewStrtRewardData>(inResultJson);
			// A null deserialized result or a network error both count as failure and give (false,
			// null). Unlike the JsonConnect-based methods, the callback here may be null.
			if (resultData == null || inError.IsError)
			{
				if (inCallback != null)
				{
					inCallback(false, null);
				}

				return;
			}

			// Rewards are applied to the player's save before the caller is notified, logged with
			// the action "BattleGetNewStarReward".
			if (resultData.reward != null)
			{
				ManagerSave.Player.UpdateReward(resultData.reward, new LogParam() { Event = string.Empty, Action = "BattleGetNewStarReward", Label = string.Empty, Value = 0 });
			}

			if (inCallback != null)
			{
				inCallback(true, resultData);
			}
		});
	}

    /// <summary>
    /// 버프 획득
    /// </summary>
    public void Getbuff(Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_GetBuff, E_ConnectType.Post, new JSONObject(), (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog(E_ConnectChoose.Battle_GetBuff.ToString(), _value, ManagerInfo.LogType.Normal);

            _callback(_value);
        });
    }

    public void RequestNewBattleBegin(ZalviMex.NetworkData.RequestPveData inData, Action<JSONObject> inCallback)
    {
		// The body starts from the object returned by NewBattleCache.GetCache, and the five
		// request fields are added onto it.
		JSONObject json = ManagerTempInfo.Temp.NewBattleCache.GetCache();
        json.AddField("event_id", inData.event_id);
        json.AddField("battle_id", inData.battle_id);
        json.AddField("battle_type", inData.battle_type);
        json.AddField("team_id", inData.team_id);
        json.AddField("friend_id", inData.friend_id);

		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_NewBegin, E_ConnectType.Post, json, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Battle_NewBegin", _value, ManagerInfo.LogType.Normal);

			if(inCallback != null)
				inCallback(_value);
		});
    }		

	/// <summary>
	/// 소탕 (asyncBattleEnd 과 동일)
	/// </summary>
	/// <param name="inData"></param>
	/// <param name="inCallback"></param>
	public void Sweep(ZalviMex.NetworkData.RequestSweepData inData, Action<bool, ZalviMex.NetworkData.ResponseSweepData> inCallback)
	{
		// Follows the same request and failure handling as BattleGetNewStarReward, with the sweep
		// request and response types.
		var json = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(inData);

		serverConnect.JsonConnectNew("battle/sweep", E_ConnectType.Post, json, (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			var resultData = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseSweepData>(inResultJson);
			if (resultData == null || inError.IsError)
			{
				if (inCallback != null)
				{
					inCallback(false, null);
				}

				return;
			}

			// 비스킷
			ManagerSave.Player.PlayerBiscuit = resultData.biscuit;
			// biscuit_time is turned into a string and parsed by DateTimeHelper before it is
			// stored.
			ManagerSave.Player.PlayerBiscuitTime = Util.DateTimeHelper.GetDateTime(resultData.biscuit_time.ToString());

			// 소탕 시간 변화
			ManagerSave.Player.BattleSweepTime = resultData.battle_sweep_time;

			// 소탕 횟수 변화
			ManagerSave.Player.BattleSweepCount = resultData.battle_sweep_count;

			// 코인
			if (resultData.coin > 0)
			{
				// The coin amount is added to the current balance, not assigned over it.
				ManagerSave.Player.PlayerCoin = ManagerSave.Player.PlayerCoin + resultData.coin;

				if (resultData.reward == null)
				{
					resultData.reward = new ZalviMex.NetworkData.RewardData();
				}

				// The coin amount is also appended to reward.info as the entry {5, 0, coin, 0},
				// with reward and its info list created if missing. That way it is part of the
				// reward given to UpdateReward and returned to the caller.
				List<int> coin = new List<int>() { 5, 0, resultData.coin, 0 };


				if (resultData.reward.info == null)
				{
					resultData.reward.info = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
				}

				resultData.reward.info.Add(coin);
			}

			if (resultData.reward != null)
			{
				// Rewards are logged with the action "BattleSweep". This is reached with no reward
				// only when the server sent none and coin was 0.
				ManagerSave.Player.UpdateReward(resultData.reward, new LogParam() { Event = string.Empty, Action = "BattleSweep", Label = string.Empty, Value = 0 });
			}

			if (inCallback != null)
			{
				inCallback(true, resultData);
			}
		});
	}
}
