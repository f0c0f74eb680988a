/*
 * Wraps the PvP server endpoints. Each public method builds a JSON body and posts it through the
 * baseConnect found on the same GameObject. It then deserializes the reply into a typed response,
 * writes the relevant parts into ManagerSave.Player and reports the outcome to an optional
 * callback. Init must run before any request, because it fills the static serverConnect shared by
 * every instance. A request counts as failed when the transport reports an error or the reply
 * deserializes to null; the callback then gets false with a null response. Starting and reporting
 * a battle both read ManagerSave.Player.PvpInfo, which RequestPvpInfo fills.
 */
using System;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using Util;

/// <summary>
/// 對戰模式相關連線
/// </summary>
public class ConnectPvp : MonoBehaviour
{
    /// <summary>
    /// Static, so every ConnectPvp instance shares whichever baseConnect the most recent Init call
    /// found; it stays null until some instance runs Init.
    /// </summary>
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// 更新並且上傳一組隊伍
    /// </summary>
    /// <param name="inNewTeamData"></param>
    public void RequestSavePvpTeam(TeamsData inNewTeamData, Action<bool, ResponseSaveTeamup> inCallback, bool bShowConnectPanel = true)
    {
        // The team data is wrapped in a RequestSaveTeamup and serialized with the shared
        // JsonSerializer, and the reply below is read back with the same serializer rather than
        // JsonUtility.
        var request = new RequestSaveTeamup()
        {
            teams = inNewTeamData,
        };
        SimpleJson.JsonObject inSendData = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        // bShowConnectPanel is forwarded as the last JsonConnectNew argument; every other request
        // in this class passes true there.
        serverConnect.JsonConnectNew("pvp/teamup", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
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
            // A successful reply without teams leaves the cached PvpTeams untouched instead of
            // clearing them.
            if (response.teams != null)
            {
                ManagerSave.Player.PvpTeams = response.teams;
            }

            if (inCallback != null)
            {
                inCallback(true, response);
            }
            return;
        }, bShowConnectPanel);
    }

    /// <summary>
    /// 請求获取玩家的极限竞速信息
    /// </summary>
    public void RequestPvpInfo(Action<bool, ResponsePvpInfo> inCallback)
    {
        // The request carries no fields; all of the player's PvP state comes back in the reply.
        serverConnect.JsonConnectNew("pvp/getinfo", E_ConnectType.Post, new SimpleJson.JsonObject(), (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponsePvpInfo response = UnityEngine.JsonUtility.FromJson<ResponsePvpInfo>(inResultJson.ToString());
            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            // Ticket data is applied first, then the whole reply replaces PvpInfo, which the
            // start, refresh and report requests in this class read from later.
            ManagerSave.Player.UpdateTicket(response.ticket);
            ManagerSave.Player.PvpInfo = response;

            if (inCallback != null)
            {
                inCallback(true, response);
            }
            return;
        }, true);
    }

    /// <summary>
    /// 请求刷新对手列表
    /// </summary>
    public void RequestRefreshOpponent(bool bFree, Action<bool, ResponseRefreshOpponent> inCallback)
    {

        SimpleJson.JsonObject inSendData = new SimpleJson.JsonObject();
        // The action field is 0 for a free refresh and 1 otherwise, e.g. bFree = false sends
        // {"action": 1}.
        inSendData.Add("action", bFree ? 0 : 1);

        serverConnect.JsonConnectNew("pvp/rebattlelist", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseRefreshOpponent response = UnityEngine.JsonUtility.FromJson<ResponseRefreshOpponent>(inResultJson.ToString());
            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }
            // When PvpInfo has not been loaded yet the new opponent list is dropped, but the
            // crystal balance below is still updated.
            if (ManagerSave.Player.PvpInfo != null)
            {
                //因為還有記錄取得對手的時間 所以只更新List部分
                ManagerSave.Player.PvpInfo.opp_list = response.opp_list;
                ManagerSave.Player.PvpInfo.opp_list_cd = response.opp_list_cd;
            }
            ManagerSave.Player.PlayerCrystal = response.crystal;

            if (inCallback != null)
            {
                inCallback(true, response);
            }
            return;
        }, true);
    }

    /// <summary>
    /// 請求開始對戰
    /// </summary>
    public void RequestStartPvp(PvpOpponent inOpponent, Action<bool, ResponseStartPvp> inCallback)
    {

        SimpleJson.JsonObject inSendData = new SimpleJson.JsonObject();
        // The opponent's EnemyId and friendship flag are the only fields sent.
        inSendData.Add("id", inOpponent.EnemyId);
        inSendData.Add("IsFriendshipGame", inOpponent.IsFriendshipGame);

        serverConnect.JsonConnectNew("pvp/startbattle", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseStartPvp response = UnityEngine.JsonUtility.FromJson<ResponseStartPvp>(inResultJson.ToString());
            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }
            ManagerSave.Player.UpdateTicket(response.ticket);

            // LastRank takes the Score.score value before score is overwritten from the reply, so
            // swapping these two lines would lose the previous value; PvpInfo must already be
            // loaded or this dereference throws.
            ManagerSave.Player.LastRank = ManagerSave.Player.PvpInfo.Score.score;
            ManagerSave.Player.PvpInfo.score = response.score;

            // The raw reply text is re-parsed into a JSONObject and attached as connectResult, so
            // the callback receives both the typed and the raw form.
            response.connectResult = new JSONObject(inResultJson.ToString());
            if (inCallback != null)
            {
                inCallback(true, response);
            }
            return;

        }, true);
    }

    /// <summary>
    /// 回報戰鬥結果
    /// </summary>
    public void RequestEndPvp(bool bVictory, Action<bool, ResponseStartPvp> inCallback)
    {
        //暫時訡不做
        if (!bVictory)
        {
            // A defeat is never sent to the server: the callback gets success with a null
            // response, so callers must not assume a response whenever the flag is true.
            if (inCallback != null)
            {
                inCallback(true, null);
            }
            return;
        }

        SimpleJson.JsonObject inSendData = new SimpleJson.JsonObject();
        // Only victories reach this point, so IsVictory is always sent as true.
        inSendData.Add("IsVictory", bVictory);

        serverConnect.JsonConnectNew("pvp/reportbattle", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseStartPvp response = UnityEngine.JsonUtility.FromJson<ResponseStartPvp>(inResultJson.ToString());

            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            // The defeated opponent's id below comes from ManagerTempInfo.Temp.NewBattleCache, so
            // that cache must still describe the battle being reported when the reply arrives.
            ManagerSave.Player.PvpInfo.score = response.score;
            //歷史勝場
            ManagerSave.Player.PvpInfo.SetOpponentWon(ManagerTempInfo.Temp.NewBattleCache.PvpData.EnemyId);
            //排名
            ManagerSave.Player.PvpInfo.rank = response.rank;

            if (inCallback != null)
            {
                inCallback(true, response);
            }

            return;
        }, true);
    }

    /// <summary>
    /// 請求極限競速排行榜資料
    /// </summary>
    public void RequestRankboard(int inPage, Action<bool, ResponseTopData> inCallback)
    {

        SimpleJson.JsonObject inSendData = new SimpleJson.JsonObject();
        // inPage is sent unchanged; no bounds are checked on the client.
        inSendData.Add("page", inPage);

        serverConnect.JsonConnectNew("pvp/top", E_ConnectType.Post, inSendData, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseTopData response = UnityEngine.JsonUtility.FromJson<ResponseTopData>(inResultJson.ToString());
            //空會直接使用UnityEngine在網路斷線時無法反序列化 -->會使UI錯誤
            if (response == null || inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            // Leaderboard data is not cached in ManagerSave; the callback is its only consumer.
            if (inCallback != null)
            {
                inCallback(true, response);
            }
            return;

        }, true);
    }


}
