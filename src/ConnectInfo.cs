/*
 * Wraps the game server's info-related requests for a Unity component and applies their results to
 * the saved player state and UI. Init caches a sibling baseConnect in a static field that every
 * request method uses, so Init must run before any request. Legacy methods hand a caller-built
 * JSONObject to JsonConnect with an enum-chosen endpoint, log the raw reply and pass it on
 * unchanged. Newer methods serialize a typed request, post it to a path through JsonConnectNew and
 * deserialize a typed response. On success they write server values into ManagerSave and the UI
 * before invoking the callback with a success flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using SimpleJson;
using ZalviMex.NetworkData;
using Obrivel;
using UGui;

public class ConnectInfo : UnityEngine.MonoBehaviour
{

    /// <summary>
    /// Shared by all instances because it is static, so the most recent Init call decides which
    /// baseConnect every request goes through; it stays null until some Init runs.
    /// </summary>
    private static baseConnect serverConnect;

    public ConnectInfo()
    {
    }

    /// <summary>
    /// Looks up baseConnect on the same GameObject; if none is attached the field becomes null and
    /// every later request throws when it dereferences it.
    /// </summary>
    public void Init()
    {
        ConnectInfo.serverConnect = base.gameObject.GetComponent<baseConnect>();
    }

    #region New Connect

    /// <summary>
    /// Sends the tutorial flags held in the saved player data and reports only whether the call
    /// succeeded; the reply body is ignored and no local state changes.
    /// </summary>
    public void RequestSaveTutorial(Action<bool> inCallback)
    {
        RequestSaveTutorial inRequest = new RequestSaveTutorial();
        inRequest.main = ManagerSave.Player.TutorialData.TutorialFlags;
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("revision/teaching", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            // A null error object is treated as success, and the optional callback is skipped when
            // null.
            if (inError != null && inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false);
                }
				return;
            }
            else
            {
                if (inCallback != null)
                {
                    inCallback(true);
                }
                return;
            }
        }, true);
    }

    #endregion // New Connect

    #region Legacy Connect

	/// <summary>
	/// Every method in this region follows the same pattern: the E_ConnectKind and E_ConnectChoose
	/// pair picks the endpoint, and the reply is logged under a fixed label and forwarded as-is.
	/// _callback is invoked without a null check, so callers must supply one.
	/// </summary>
	public void DoGetPlayerInfo(JSONObject _json, Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_PlayierInfo, E_ConnectType.Get, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_PlayierInfo", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void DoGetMails(JSONObject _json, Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Mails, E_ConnectType.Post, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_Mails", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	/// <summary>
	/// Passes false as the final JsonConnect argument, as DoCheckNotifyTips does; the other legacy
	/// calls here pass true.
	/// </summary>
	public void DoCheckBiscuit(JSONObject _json, Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_CheckBiscuit, E_ConnectType.Get, _json, (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_CheckBiscuit", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, false);
	}

	/// <summary>
	/// Takes no request data and sends an empty JSONObject; the flag getters that follow have the
	/// same shape and differ only in endpoint choice and log label.
	/// </summary>
	public void GetEventLotteryAmount(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_CheckLotteryAmount, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_CheckLotteryAmount", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetAllFlags(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_AllFlags, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_AllFlags", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetFlagsEvent(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_FlagEvent, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_FlagEvent", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetFlagsBattle(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_FlagBattle, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_FlagBattle", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetFlagsAchievement(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_Achievement, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_Flags_Achievement", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetFlagsMission(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_Mission, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_Flags_Mission", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetFlagsAlbum(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_Album, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_Flags_Album", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void GetFlagsMixTable(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_MixTable, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_Flags_MixTable", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, true);
	}

	public void DoCheckNotifyTips(Action<JSONObject> _callback){
		ConnectInfo.serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_NotifyTips, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
			ManagerInfo.ValvatecLog("Info_NotifyTips", _value, ManagerInfo.LogType.Normal);
			_callback(_value);
		}, false);
	}

    #endregion // Legacy Connect

    #region Extended Connect

    /// <summary>
    /// Builds the buff reward request from the receive mode, the buff and an optional character. On
    /// success it removes the matching buff from the saved list and applies any reward. inBuff must
    /// be non-null because its Info is read unconditionally, while a null character is sent as id
    /// 0. The callback receives the deserialized response even on failure, and that response may
    /// itself be null.
    /// </summary>
    public void ReqeustBuffReward(E_BuffReceive inReceive, BuffData inBuff, unitCharacter inCharacter, bool inFinishNow,
        Action<bool, ResponseBuffReward> inCallback)
    {
        RequestBuffReward inRequest = new RequestBuffReward();
        // The request carries integers, so the bool becomes 1 or 0 and the enums are sent as their
        // underlying int values.
        inRequest.flag = (inFinishNow) ? 1 : 0;
        inRequest.action = (int)inReceive;
        inRequest.character_id = (inCharacter != null) ? inCharacter.DataID : 0;
        inRequest.buff_type = (int)inBuff.Info.EffectKind;
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("buff/receiveBuffReward", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            // Deserialized before the error check so a failed call can still hand the caller
            // whatever body came back.
            ResponseBuffReward inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseBuffReward>(inResultJson);
            if ((inResponse == null) || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
                return;
            }
            else
            {
                // Update buff data.
                ManagerSave.Player.Buffs.Remove(inResponse.buff_kind, inResponse.buff_type);
                // Update reward.
                if (inResponse.reward != null)
                {
                    // The reward is applied with a LogParam whose Action is Buff and whose other
                    // fields are empty or zero; the buff removal above runs whether or not a
                    // reward is present.
                    ManagerSave.Player.UpdateReward(inResponse.reward, new LogParam()
                    {
                        Event = string.Empty,
                        Action = "Buff",
                        Label = string.Empty,
                        Value = 0,
                    });
                }

                if (inCallback != null)
                {
                    inCallback(true, inResponse);
                }
                return;
            }
        }, true);
    }

    /// <summary>
    /// Places a shop item into a numbered toy slot. The uuid is computed once and used both in the
    /// request and when writing the slot locally, so the saved slot matches what was sent; a null
    /// shop item sends and stores an empty id.
    /// </summary>
    public void RequestToyPlace(int inPlaceId, unitShopItem inShopItem, Action<bool, ResponseToyPlace> inCallback)
    {
        string uuid = (inShopItem == null) ? string.Empty : inShopItem.UUID;
        RequestToyPlace inRequest = new RequestToyPlace();
        inRequest.id = uuid;
        inRequest.index = inPlaceId;
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("toy/setting", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            ResponseToyPlace inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseToyPlace>(inResultJson);
            if ((inResponse == null) || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
                return;
            }
            else
            {
                // The slot index comes from the response rather than inPlaceId, so the local buff
                // and slot data follow the server's answer.
                ManagerSave.Player.Buffs.SetToyBuff(inResponse.index, inResponse.buff);
                ManagerSave.Player.InteractiveData.SetToySlot(inResponse.index, uuid);
                if (inCallback != null)
                {
                    inCallback(true, inResponse);
                }
				return;
			}
        }, true);
    }

    /// <summary>
    /// Returns without sending anything and without invoking inCallback when the placeholder is
    /// null, so a caller waiting on the callback never hears back in that case.
    /// </summary>
    public void RequestToyActive(ToyPlaceHolder inPlaceHolder, Action<bool, ResponseToyActive> inCallback)
    {
        if (inPlaceHolder == null)
        {
            return;
        }
        RequestToyActive inRequest = new RequestToyActive();
        inRequest.index = inPlaceHolder.Index;
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("toy/wake", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            ResponseToyActive inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseToyActive>(inResultJson);
            if ((inResponse == null) || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
                return;
            }
            else
            {
                ManagerSave.Player.Buffs.SetToyBuff(inResponse.index, inResponse.buff);
                // The coin total is overwritten with the server's absolute value rather than
                // adjusted by a difference.
                ManagerSave.Player.PlayerCoin = inResponse.coin;

                // Update visual stat.
                InspectPanel inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
                // The inspect panel is refreshed only when FindPanel finds one.
                if (inspectPanel != null)
                {
                    inspectPanel.UpdateCount();
                }
                // The analytics label reads inPlaceHolder.ShopItem.Name, so the placeholder must
                // still hold a shop item when the reply arrives.
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyRecharge.ToString(), inPlaceHolder.ShopItem.Name, (long)inResponse.index);
                if (inCallback != null)
                {
                    inCallback(true, inResponse);
                }
                return;
            }
        }, true);
    }

    /// <summary>
    /// Requests the toy collect.
    /// </summary>
    /// <param name="inPlaceHolder">In place holder.</param>
    /// <param name="inPayCollect">If set to <c>true</c> in pay collect.</param>
    /// <param name="inCallback">In callback.</param>
    public void RequestToyCollect(ToyPlaceHolder inPlaceHolder, bool inPayCollect, Action<bool, ResponseToyCollect> inCallback)
    {
        // Reads inPlaceHolder.Index directly, so unlike RequestToyActive this needs a non-null
        // placeholder; inPayCollect is sent as flag 1 or 0.
        RequestToyCollect inRequest = new RequestToyCollect();
        inRequest.index = inPlaceHolder.Index;
        inRequest.flag = (inPayCollect == true) ? 1 : 0;
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("toy/receive", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            ResponseToyCollect inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseToyCollect>(inResultJson);
            if ((inResponse == null) || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
                return;
            }
            else
            {
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyCollect.ToString(), inPlaceHolder.ShopItem.Name, (long)inResponse.index);
                // Update data.
                ManagerSave.Player.Buffs.SetToyBuff(inResponse.index, null);
                // The difference must be taken before the saved total is overwritten on the next
                // line; for example, 100 crystals held locally and 130 from the server give a
                // CrystalDiff of 30.
                inResponse.CrystalDiff = inResponse.crystal - ManagerSave.Player.PlayerCrystal;
                ManagerSave.Player.PlayerCrystal = inResponse.crystal;

				// Update visual stat.
				InspectPanel inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
				DockPanel dockPanel = CanvasControl.Instance.FindPanel<DockPanel>();
				// The effect starts from the toy icon's world position, captured once and shared
				// by whichever case runs.
				Vector3 effectPosition = inPlaceHolder.ToyStatus.ImageIcon.transform.position;
				// type selects which counter the server amount replaces: 1 coin, 2 feed, 3 award.
				// Each case uses the same subtract-then-assign order as crystals and plays its own
				// effect. Any other value touches no counter and leaves AmountDiff as
				// deserialized.
				switch (inResponse.type)
                {
					case 1:	// Coin.
						inResponse.AmountDiff = inResponse.amount - ManagerSave.Player.PlayerCoin;
						ManagerSave.Player.PlayerCoin = inResponse.amount;
						// Coin plays on the inspect panel and refreshes its count when the effect
						// finishes, while feed and award play on the dock panel and refresh its
						// interactive display.
						inspectPanel.FocusEffectCoin.Play(effectPosition, inspectPanel.UpdateCount);
                        Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.GetToyCoin.ToString(), inPlaceHolder.ShopItem.Name, (long)inResponse.AmountDiff);
                        break;
                    case 2:	// Feed.
						inResponse.AmountDiff = inResponse.amount - ManagerSave.Player.InteractiveData.FeedCount;
						ManagerSave.Player.InteractiveData.FeedCount = inResponse.amount;
						dockPanel.FocusEffectFeed.Play(effectPosition, () =>
                        {
							dockPanel.RefreshInteractive(true);
						});
                        Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.GetToyFeed.ToString(), inPlaceHolder.ShopItem.Name, (long)inResponse.AmountDiff);
                        break;
                    case 3:	// Award.
						inResponse.AmountDiff = inResponse.amount - ManagerSave.Player.InteractiveData.AwardCount;
						ManagerSave.Player.InteractiveData.AwardCount = inResponse.amount;
						dockPanel.FocusEffectAward.Play(effectPosition, () =>
                        {
							dockPanel.RefreshInteractive(true);
						});
                        Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.GetToyAward.ToString(), inPlaceHolder.ShopItem.Name, (long)inResponse.AmountDiff);
                        break;
				}

				// Type 4 shows no floating number; every other type, including ones the switch
				// does not handle, shows AmountDiff.
				if (inResponse.type != 4) {
					inPlaceHolder.FloatText.ShowNumber(inResponse.AmountDiff, inResponse.type);
				}
                if (inCallback != null)
                {
                    inCallback(true, inResponse);
                }
                return;
            }
        }, true);
    }

    /// <summary>
    /// Requests the timer reward.
    /// </summary>
    public void RequestTimerReward(unitActivity inActivity, Action<bool, ResponseTimerReward> inCallback)
    {
        // Sends an empty request, so the server alone decides whether the timed reward can be
        // claimed; inActivity is used only for its name in the analytics event on success.
        RequestTimerReward inRequest = new RequestTimerReward();
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("activity/timereward", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            ResponseTimerReward inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTimerReward>(inResultJson);
            if ((inResponse == null) || inError.IsError)
            {
                // Try adjust error local time.
                if((inResponse != null) && (inError.Code == 2025))
                {
                    // On failure, when a body came back and the error code is 2025, the local
                    // last-reward time is replaced with the server's value before the callback
                    // reports false.
                    ManagerSave.Player.LastTimerReward = DateTimeHelper.GetDateTime(inResponse.last_time_reward);
                }
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
                return;
            }
            else
            {
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.TimerReward.ToString(), inActivity.Name, string.Empty, 0);
                // On success the local last-reward time is set from the server value before the
                // reward is applied.
                ManagerSave.Player.LastTimerReward = DateTimeHelper.GetDateTime(inResponse.last_time_reward);
                ManagerSave.Player.UpdateReward(inResponse.reward);

                // Collected.
                if (inCallback != null)
                {
                    inCallback(true, inResponse);
                }
                return;
            }
        }, true);
    }

    /// <summary>
    /// Requests the praise.
    /// </summary>
    public void RequestPraise(Action<bool, ResponsePraise> inCallback)
    {
        // Sends an empty request. Once the call succeeds the callback gets true, and the analytics
        // event fires only when the response's pipigood.Allow is true.
        RequestPraise inRequest = new RequestPraise();
        JsonObject serializeJson = JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest);
        ConnectInfo.serverConnect.JsonConnectNew("register/pipigood", E_ConnectType.Post, serializeJson, (inError, inResultJson) =>
        {
            ResponsePraise inResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponsePraise>(inResultJson);
            if ((inResponse == null) || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, inResponse);
                }
				return;
            }
            else
            {
                if (inResponse.pipigood.Allow)
                {
                    Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.CBSpecial.ToString(), "木桶集氣讚", string.Empty, 0);
                }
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
