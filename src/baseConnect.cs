/*
 * Sends JSON requests to the game server with UnityWebRequest and hands the reply to a callback.
 * Both public entry points run the same coroutine. It adds the player id and token headers, and it
 * shows the connect panel while any request that asked for the panel is in flight. A failed
 * request reaches the first entry point as an empty JSONObject and the second as a NetworkError
 * with code 404.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// 與伺服器的連線：{server}/{kind}/{choose} 或 {server}/{path}，傳送與回應皆為 JSON
/// </summary>
public class baseConnect : MonoBehaviour
{
    /// <summary>
    /// Counts the panel-showing requests in flight. The first one opens the panel and the last one
    /// to finish closes it, so overlapping requests share one panel.
    /// </summary>
    private int panelCount;

    public void JsonConnect(E_ConnectKind inKind, E_ConnectChoose inChoose, E_ConnectType inType, JSONObject inData, Action<JSONObject> inCallback, bool bShowConnectPanel = true)
    {
        // The path is the two enum names joined by a slash. inData is serialised even for GET,
        // where Connect ignores the body.
        StartCoroutine(Connect(inKind + "/" + inChoose, inType, inData.ToString(), bShowConnectPanel, (string inText) =>
        {
            inCallback(inText == null ? new JSONObject() : new JSONObject(inText));
        }));
    }

    public void JsonConnectNew(string inPath, E_ConnectType inType, SimpleJson.JsonObject inData, Action<NetworkError, SimpleJson.JsonObject> inCallback, bool bShowConnectPanel = true)
    {
        // A leading slash is trimmed because Connect already adds one after the server address.
        StartCoroutine(Connect(inPath.TrimStart('/'), inType, inData.ToString(), bShowConnectPanel, (string inText) =>
        {
            if (inText == null)
            {
                // Code 404 here stands for any failure: a network error or any status other than
                // 200.
                inCallback(new NetworkError() { Code = 404 }, new SimpleJson.JsonObject());
                return;
            }
            var json = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(inText);
            inCallback(Util.JsonSerializer.s_JsonSerializer.Deserialize<NetworkError>((SimpleJson.JsonObject)json["error"]), json);
        }));
    }

    /// <summary>
    /// 送出請求；失敗(無連線或非200)時回傳 null
    /// </summary>
    private IEnumerator Connect(string inPath, E_ConnectType inType, string inBody, bool bShowConnectPanel, Action<string> inCallback)
    {
        UnityWebRequest request = new UnityWebRequest(ManagerMain.GameMain.GetServerIP + "/" + inPath, inType == E_ConnectType.Post ? "POST" : "GET");
        if (inType == E_ConnectType.Post)
        {
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(inBody));
            request.SetRequestHeader("Content-Type", "application/json");
        }
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("playerId", ManagerMain.GameMain.PlayerID);
        request.SetRequestHeader("token", ManagerMain.GameMain.Token);

        // Post-increment: the panel opens only when the count was 0 before this request.
        if (bShowConnectPanel && panelCount++ == 0)
            CanvasControl.Instance.ShowPanel<ConnectPanel>(ConnectPanel.Name, null);
        yield return request.SendWebRequest();
        if (bShowConnectPanel && --panelCount == 0)
            CanvasControl.Instance.HidePanel<ConnectPanel>();

        inCallback(request.isNetworkError || request.responseCode != 200 ? null : request.downloadHandler.text);
    }
}
