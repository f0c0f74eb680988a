/*
 * Wraps the three IAP server calls (product menu, receipt verification, order id) and defines the
 * data shapes they exchange. Each request object is serialized to JSON and posted through the
 * shared baseConnect that Init finds. The reply is deserialized into the matching response type,
 * and the caller's callback gets it with a success flag. Init must run before any request, because
 * _serverConnect stays null until then. Only the verify call changes game state: it writes the new
 * crystal total to the save, may show a message and refreshes an open InspectPanel.
 */
using UnityEngine;
using System.Collections.Generic;
using Obrivel;
using Util;
using SimpleJson;
using ZalviMex;
using UnityEngine.Purchasing;
using ZalviMex.NetworkData;

/// <summary>
/// IAP 相關
/// </summary>
public class ConnectIap : MonoBehaviour {

    /// <summary>
    /// Static, so every ConnectIap instance shares whichever baseConnect the most recent Init call
    /// found on its GameObject.
    /// </summary>
    static baseConnect _serverConnect = null;

    public ConnectIap()
    {

    }
    public void Init()
    {
        // GetComponent returns null when the GameObject has no baseConnect, and the Request
        // methods would then throw when they call JsonConnectNew.
        _serverConnect = gameObject.GetComponent<baseConnect>();       
    }

    /// <summary>
    /// 取得商品清單
    /// </summary>
    /// <param name="inPlatform"></param>
    /// <param name="inCallback"></param>
    public void RequestIapMenu(EIapPlatform inPlatform, System.Action<bool, Iap.ResponseIapMenu> inCallback)
    {
        Iap.RequestIapMenu request = new Iap.RequestIapMenu()
        {
            platform = (int)inPlatform,
        };

        JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        _serverConnect.JsonConnectNew(
            "/iapb/menu",
            E_ConnectType.Post,
            requestJson,
            (NetworkError inError, JsonObject inResultJson) =>
            {
                // Deserialized before the error check, so on a network error the callback may
                // still receive a non-null response alongside false.
                Iap.ResponseIapMenu response = JsonSerializer.s_JsonSerializer.Deserialize<Iap.ResponseIapMenu>(inResultJson);
                if (response == null || inError.IsError)
                {
                    if (inCallback != null)
                        inCallback(false, response);
                    return;
                }

                if (inCallback != null)
                    inCallback(true, response);
            },
            true);
    }

    /// <summary>
    /// Iap 驗證，成功後回傳玩家水晶資訊
    /// </summary>
    /// <param name="inPlatform"></param>
    /// <param name="inReceipt"></param>
    /// <param name="inCallback"></param>
    public void RequestIapVerify(EIapPlatform inPlatform, Iap.ReceiptData inReceipt, System.Action<bool, Iap.ResponseIapVerify> inCallback)
    {
        Iap.RequestIapVerify request = new Iap.RequestIapVerify()
        {
            platform = (int)inPlatform,
            receipt_data = inReceipt,
        };

        JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        _serverConnect.JsonConnectNew(
            "/iapb/verify",
            E_ConnectType.Post,
            requestJson,
            (NetworkError inError, JsonObject inResultJson) =>
            {
                Iap.ResponseIapVerify response = JsonSerializer.s_JsonSerializer.Deserialize<Iap.ResponseIapVerify>(inResultJson);
                // The transport error is copied onto the response so the caller can read its code;
                // BaseIapAgent.DoIapVerify uses it to decide on retries. When the reply can't be
                // deserialized there is nowhere to store it, and the caller gets a null response.
                if (response != null) response.Error = inError;

                if (response == null || inError.IsError)
                {
                    if (inCallback != null)
                        inCallback(false, response);
                    return;
                }

                // NOTE: 驗證成功，資料異動
                ManagerSave.Player.PlayerCrystal = response.player_crystal;

                // old marks an order the server had already verified, so a repeat of such an order
                // still syncs the crystal total but shows no success box.
                if (!response.old)
                    UGui.MessageBox.ShowMessage(
                         UGui.MessageBox.E_MessageBoxTitle.Infomation,
                         LocalizeManager.Instance.GetMessage("IAP_PURCHASE_SUCCESS"),
                         null);

                // The crystal total is saved first, then an open InspectPanel is refreshed; when
                // FindPanel returns null the refresh is simply skipped.
                UGui.InspectPanel inspect = UGui.CanvasControl.Instance.FindPanel<UGui.InspectPanel>();
                if (inspect != null)
                {
                    inspect.Refresh(false);
                }

                if (inCallback != null)
                    inCallback(true, response);
            },
            true);
    }

    /// <summary>
    /// iPhone專用 取得 OrderID
    /// </summary>
    /// <param name="inCallback"></param>
    public void RequestIapOrderId(System.Action<bool, Iap.ResponseIapOrderId> inCallback)
    {
        // The request has no fields; the server issues the id, which BaseIapAgent.BuyProduct
        // passes to the store as the purchase payload.
        Iap.RequestIapOrderId request = new Iap.RequestIapOrderId();
        JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        _serverConnect.JsonConnectNew(
            "/iapb/orderid",
            E_ConnectType.Post,
            requestJson,
            (NetworkError inError, JsonObject inResultJson) =>
            {
                Iap.ResponseIapOrderId response = JsonSerializer.s_JsonSerializer.Deserialize<Iap.ResponseIapOrderId>(inResultJson);
                if (response == null || inError.IsError)
                {
                    if (inCallback != null)
                        inCallback(false, response);
                    return;
                }

                if (inCallback != null)
                    inCallback(true, response);
            },
            true);
    }
}

namespace Iap
{
    public class ProductData
    {
        public string ProductId;
    }


    /// <summary>
    /// Field names match the keys of the receipt JSON produced by Unity IAP, so
    /// JsonUtility.FromJson can fill it; Payload holds the store-specific receipt as a string.
    /// </summary>
    public class UnityRecipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    /// <summary>
    /// For Google, Payload is itself JSON: json is the purchase data as a string and signature is
    /// the store's signature over it.
    /// </summary>
    public class GooglePayload
    {
        public string json;
        public string signature;
    }

    /// <summary>
    /// Filled from GooglePayload.json; only packageName, productId and purchaseToken are forwarded
    /// to the server.
    /// </summary>
    public class GoogleReceipt
    {
        public string packageName;
        public string productId;
        public string purchaseTime;
        public string purchaseState;
        public string purchaseToken;
    }

    /// <summary>
    /// Sent as receipt_data in RequestIapVerify. The Apple agent fills only receipt, while the
    /// Google agent fills all four fields.
    /// </summary>
    public class ReceiptData
    {
        public string productId;
        public string packageName;
        public string signature;
        public string receipt;
    }


    /// <summary>
    /// 取得 IAP 清單
    /// </summary>
    public class RequestIapMenu
    {
        /// <summary>
        /// 0:APPLE,1:GOOGLE
        /// </summary>
        public int platform;
    }
    /// <summary>
    /// menu becomes IapManager.IapProducts, and each entry's IapProductId is registered with the
    /// store as a consumable.
    /// </summary>
    public class ResponseIapMenu
    {
        public List<ShopProduct> menu;
        /// <summary>
        /// 匯率 (現在都是 1:1)
        /// </summary>
        public int exchange;
    }

    /// <summary>
    /// IAP 驗證
    /// </summary>
    public class RequestIapVerify
    {
        /// <summary>
        /// 0:APPLE,1:GOOGLE
        /// </summary>
        public int platform;

        public ReceiptData receipt_data;
    }
    public class ResponseIapVerify
    {
        /// <summary>
        /// 改變的水晶數量
        /// </summary>
        public int crystal;

        /// <summary>
        /// 玩家驗證完成後的水晶數量
        /// </summary>
        public int player_crystal;

        /// <summary>
        /// 代表此訂單已經在 Server 驗證過
        /// </summary>
        public bool old;

        /// <summary>
        /// Set by RequestIapVerify after deserializing, replacing any value parsed from the reply.
        /// </summary>
        public ZalviMex.NetworkData.NetworkError Error;
    }

    public class RequestIapOrderId
    {
    }
    public class ResponseIapOrderId
    {
        /// <summary>
        /// Orderid，iPhone需要用到此值做為 Receipt 內的 transaction_id，否則無法驗證有效的收據
        /// </summary>
        public string id;
    }
}
