/*
 * Handles purchases and cosmetic changes through the baseConnect on the same GameObject, which
 * Init stores in a static field shared by all instances. Typed requests serialize a request
 * object, post it with JsonConnectNew and deserialize the reply. On success they fold tickets,
 * purchase records, costs, rewards or applied decorations into ManagerSave.Player before calling
 * back. Product and decoration requests log an analytics event as soon as a reply arrives, before
 * it is checked. Ticket-use and decoration requests show a server error message on failure, and a
 * failed call still hands the deserialized response, possibly null, to the callback.
 */
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using Util;
using Obrivel;
using ZalviMex;

public class ConnectShop : MonoBehaviour
{
    /// <summary>
    /// Static and null until some instance calls Init.
    /// </summary>
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// 數據上有誤 - 目前0350未進
    /// </summary>
    /// <param name="_json"></param>
    /// <param name="_callback"></param>
    public void DoBuyBiscuit(JSONObject _json, Action<JSONObject> _callback)
    {
        // Raw route: the caller's JSON goes out unchanged and the unchecked reply comes back;
        // _callback must not be null.
        serverConnect.JsonConnect(E_ConnectKind.Shop,
                                  E_ConnectChoose.Shop_Biscuit, E_ConnectType.Post,
                                  _json, (JSONObject _value) =>
        {
            _callback(_value);
        }, true);
    }

    /// <summary>
    /// 請求購買商品
    /// </summary>
    public void RequestShopBuy(ShopProduct inProduct, Action<bool, ResponseShopBuy> inCallback)
    {
        // Only the product id is sent; name and price stay local and feed only the analytics
        // event.
        ReqeustShopBuy request = new ReqeustShopBuy()
        {
            id = inProduct.Id,
        };
        SimpleJson.JsonObject inSendData = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        serverConnect.JsonConnectNew("/revision/shopping", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            //商內購買事件
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Shop.ToString(), eShopAction.ShopBuy.ToString()
                , inProduct.LocalizeName.Msg0, (int)inProduct.Price
            );

            // The purchase event above is logged before this check, so it is recorded even when
            // the request failed; the price is cast to int, dropping any fraction.
            ResponseShopBuy response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseShopBuy>(inResultJson);

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, response);
                }
                return;
            }
            //船票資訊
            if (response.ticket != null)
            {
                // Tickets, purchase records and rewards are each applied only when the reply
                // includes them, so a reply carrying only a reward leaves tickets and records
                // unchanged.
                ManagerSave.Player.UpdateTicket(response.ticket);
            }
            //購買次數
            if (response.record != null)
            {
                ManagerSave.Player.UpdateShopRecord(response.record);
            }
            // 改成統一處理
            if (response.reward != null)
            {
                // The reward log carries only the ShopBuy action; event, label and value are left
                // empty or zero here.
                ManagerSave.Player.UpdateReward(response.reward, new LogParam()
                {
                    Event = string.Empty,
                    Action = eShopAction.ShopBuy.ToString(),
                    Label = string.Empty,
                    Value = 0,
                });
            }

            if (inCallback != null)
            {
                inCallback(true, response);
            }
        }, true);
    }

    /// <summary>
    /// 请求购买船票
    /// </summary>
    public void RequestBuyTicket(int inTicketId, int inPrice, Action<bool, ResponseBuyTicket> inCallback)
    {

        SimpleJson.JsonObject inSendData = new SimpleJson.JsonObject();
        // inPrice is not sent to the server; it is used only for the log value below.
        inSendData.Add("id", inTicketId);

        serverConnect.JsonConnectNew("/ticket/buy", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseBuyTicket response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseBuyTicket>(inResultJson);

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError || response.cost == null)
            {
                // A reply without cost also counts as a failure, since the cost drives both the
                // update and the log value below.
                if (inCallback != null)
                {
                    inCallback(false, response);
                }
                return;
            }


            List<PlayerValue> costPlayerValueList = response.cost.GetPlayerValues();
            // The currency kind comes from the first cost entry, or None when the list is null or
            // empty.
            E_OwnerKind costKind = costPlayerValueList != null && costPlayerValueList.Count > 0
                ? costPlayerValueList[0].Kind : E_OwnerKind.None;
            // The cost is applied through UpdateReward with a log value of inPrice only for
            // Crystal: a first entry of kind Crystal with inPrice 300 logs 300, any other kind
            // logs 0.
            ManagerSave.Player.UpdateReward(response.cost, new LogParam()
            {
                Event = eTrackerEvent.Shop.ToString(),
                Action = eShopAction.ShopBuy.ToString(),
                Label = inTicketId.ToString(),
                Value = costKind == E_OwnerKind.Crystal ? inPrice : 0,
            });

            // The ticket is written on every success, without the presence check used in the other
            // shop requests.
            ManagerSave.Player.UpdateTicket(response.ticket);

            if (inCallback != null)
            {
                inCallback(true, response);
            }
            return;

        }, true);
    }

    /// <summary>
    /// 请求使用船票
    /// </summary>
    public void RequestUseTicket(int inTicketId, Action<bool, ResponseUseTicket> inCallback)
    {

        RequestUseTicket request = new RequestUseTicket() { id = inTicketId };
        SimpleJson.JsonObject inSendData = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        serverConnect.JsonConnectNew("/ticket/use", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseUseTicket response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseUseTicket>(inResultJson);

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                // Failures show the server error message through ManagerInfo before the callback
                // runs.
                ManagerInfo.ShowServerErrorMessage(inError);
                if (inCallback != null)
                {
                    inCallback(false, response);
                }
                return;
            }

            //船票資訊
            if (response.ticket != null)
            {
                ManagerSave.Player.UpdateTicket(response.ticket);
            }

            if (response.reward != null)
            {
                // Ticket use logs the reward as a lottery action with the ticket id as label and a
                // value of 1 per use.
                ManagerSave.Player.UpdateReward(response.reward, new LogParam
                {
                    Event = eTrackerEvent.UseTicket.ToString(),
                    Action = eUseTicketAction.Lottery.ToString(),
                    Label = inTicketId.ToString(),
                    Value = 1
                });
            }

            if (inCallback != null)
            {
                inCallback(true, response);
            }

        }, true);
    }

    /// <summary>
    /// 請求購買布娃娃皮膚
    /// </summary>
    public void RequestDecorationBuy(baseDecoration inDecoration, Action<bool, ResponseDecorationBuy> inCallback)
    {

        RequestDecorationBuy request = new RequestDecorationBuy() { id = inDecoration.Id };
        SimpleJson.JsonObject inSendData = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        serverConnect.JsonConnectNew("/decoration/buy", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // Track event(布娃娃外觀)
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Decoration.ToString(), 
                eDecorationAction.Buy.ToString(), inDecoration.Id.ToString(), 1);

            // The decoration event above is logged with value 1 for every reply, failed or not.
            ResponseDecorationBuy response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseDecorationBuy>(inResultJson);

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                ManagerInfo.ShowServerErrorMessage(inError);
                if (inCallback != null)
                {
                    inCallback(false, response);
                }
                return;
            }

            //貨幣
            if (response.cost != null)
            {
                // Currency spent is applied through UpdateCost, separately from the granted
                // decoration reward below.
                ManagerSave.Player.UpdateCost(response.cost);
            }
            if (response.reward != null)
            {
                ManagerSave.Player.UpdateReward(response.reward, new LogParam()
                {
                    Event = string.Empty,
                    Action = eDecorationAction.Buy.ToString(),
                    Label = string.Empty,
                    Value = 0,
                });
            }

            if (inCallback != null)
            {
                inCallback(true, response);
            }
        }, true);
    }

    /// <summary>
    /// 请求选用布娃娃皮肤
    /// </summary>
    /// <param name="inDecoration"></param>
    /// <param name="inCallBack"></param>
    public void RequestDecorationApply(baseDecoration inDecoration, Action<bool, ResponseDecorationApply> inCallback)
    {

        RequestDecorationApply request = new RequestDecorationApply() { id = inDecoration.Id };
        SimpleJson.JsonObject inSendData = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        serverConnect.JsonConnectNew("/decoration/setup", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // Track event(布娃娃外觀)
            GoogleAnalyticsSingleton.Instance.LogEvent(
                eTrackerEvent.Decoration.ToString(), eDecorationAction.Apply.ToString(), inDecoration.Id.ToString(), 1
            );

            // As with buying, the apply event is logged before this line, regardless of outcome.
            ResponseDecorationApply response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseDecorationApply>(inResultJson);

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                ManagerInfo.ShowServerErrorMessage(inError);
                if (inCallback != null)
                {
                    inCallback(false, response);
                }
                return;
            }

            // 使用中的外觀
            if (response.applydecorations != null)
            {
                // The applied decorations are replaced only when the reply carries a list;
                // otherwise the cached selection stays.
                ManagerSave.Player.ApplyDecorations = response.applydecorations;
            }

            if (inCallback != null)
            {
                inCallback(true, response);
            }
        }, true);
    }
}
