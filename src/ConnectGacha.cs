/*
 * Performs one gacha draw on the server, then applies its cost and reward to the local player save
 * before calling back. If the reply includes a ticket, it replaces the local ticket record.
 * Otherwise the cost is subtracted from the currency the reply names. Either way an analytics
 * event records what was spent, and the reward is applied afterwards.
 */
using UnityEngine;
using System;
using Util;
using Obrivel;
using ZalviMex.NetworkData;
using SimpleJson;
using UGui;

public class ConnectGacha : MonoBehaviour {

    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void RequestDoGacha( int inLotteryId, int inAction, Action<bool, ResponseDoGacha> inCallback )
    {
        var data = new RequestDoGacha() {
            id = inLotteryId,
            action = inAction,
        };
        JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson( data );

        serverConnect.JsonConnectNew("gacha", E_ConnectType.Post, json, 
            ( NetworkError inError, JsonObject inResultJson ) => {
            var to = JsonSerializer.s_JsonSerializer.Deserialize<ResponseDoGacha>(inResultJson);
            // On failure the local save is left untouched, and the callback receives whatever was
            // deserialized, possibly null.
            if( to == null || inError.IsError ) {
                if (inCallback != null)
                    inCallback(false, to);
                return;
            }

            if (to.ticket != null)
            {
                // Read before UpdateTicket so the difference gives the tickets used: 10 before and
                // 9 after give a cost of 1.
                int beforeTicketCount = TicketUI.ClientTicketCount(to.ticket.ticket_id);

                unitTicket ticket = ManagerSave.Player.UpdateTicket(to.ticket);

                int using_cost = beforeTicketCount - ticket.Count;

                // The label joins ticket id and action with no separator, so ticket 7 with action
                // 1 gives 71.
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Gacha.ToString(), inLotteryId.ToString(),
                                                                       string.Format("{0}{1}", to.ticket.ticket_id, inAction.ToString()), using_cost);
            }
            else
            {
                // The same cost_coin field is deducted for all three currencies; a cost kind
                // outside these cases deducts nothing but is still logged.
                switch(to.CostKind)
                {
                    case E_CostKind.Coin:
                        ManagerSave.Player.PlayerCoin -= to.cost_coin;
                        break;
                    case E_CostKind.Crystal:
                        ManagerSave.Player.PlayerCrystal -= to.cost_coin;
                        break;
                    case E_CostKind.FriendCoin:
                        ManagerSave.Player.FriendCoin -= to.cost_coin;
                        break;
                }

                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Gacha.ToString(), inLotteryId.ToString(),
                                                                       string.Format("{0}{1}", to.CostKind.ToString(), inAction.ToString()), to.cost_coin);
            }

            ManagerSave.Player.UpdateReward(
                   to.reward,
                   new LogParam()
                   {
                       Event = string.Empty,
                       Action = "DoGacha",
                       Label = string.Empty,
                       Value = 0
                   }
               );

            if (inCallback != null)
                inCallback(true, to);
        }, true );
    }
}
