/*
 * Requests one page of an event's ranking from the server, stores the player's own score and rank
 * along with the page in ManagerSave.Player, and reports through the callback whether more pages
 * remain. Init must run first, because the request goes through the static serverConnect field
 * that Init sets.
 */
using SimpleJson;
using System;
using UnityEngine;

public class ConnectActivityRankInfo : MonoBehaviour
{
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }


    /// <summary>
    /// 이벤트에 대한 역대 랭킹
    /// </summary>
    public void GetActivityRankingTop(int EventID, int start, int size, Action<bool,bool> _callback)
    {
        JSONObject body = new JSONObject();
        body.AddField("id", EventID.ToString());
        body.AddField("start", start);
        body.AddField("size", size);

        serverConnect.JsonConnect(E_ConnectKind.ActivityRankInfo, E_ConnectChoose.Info_ActivityRank, E_ConnectType.Post, body, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("GetActivityRankingTop", _value, ManagerInfo.LogType.Normal);

            // On a failed server check the callback gets (false, false) and nothing is written to
            // the save data.
            if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("BattleMenuPanel_ActivityRank"), _value))
            {
                _callback(false, false);
                return;
            }

            ManagerSave.Player.SetRankingInfo(EventID, _value["my_score"].IntNum, _value["my_rank"].IntNum);
            // A request starting at 1 replaces the stored ranking data, and any later start merges
            // its page into what is already stored.
            if (start == 1)
                ManagerSave.Player.SetRankingData(EventID, _value);
            else
                ManagerSave.Player.UpdataRankingData(EventID, _value);

            // The second flag is true when the page came back short. For example, with size 20 and
            // 12 entries in "list" it is true, which marks the last page.
            _callback(true, _value["list"].Count < size);
        });
    }
}
