/*
 * Apple store agent that turns the receipt Unity IAP hands to ProcessPurchase into the ReceiptData
 * the server checks. It starts server verification through the base class and feeds purchase
 * analytics. Verification runs asynchronously, so OnAgentProcessPurchase returns Complete as soon
 * as the request is sent. The server reply later reaches LogSuccess or LogFailed through
 * BaseIapAgent.DoIapVerify.
 */
using System;
using Obrivel;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Iap
{
    public class AppleIapAgent : BaseIapAgent
    {
        public AppleIapAgent()
        {
            Platform = EIapPlatform.Apple;
        }

        public override PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs)
        {
            try
            {
                // Only the Payload of the Unity receipt JSON is sent; productId, packageName and
                // signature stay null for Apple.
                UnityRecipt appleReceipt = JsonUtility.FromJson<UnityRecipt>(inArgs.purchasedProduct.receipt);
                ReceiptData receiptData = new ReceiptData
                {
                    receipt = appleReceipt.Payload, // NOTE: Server  使用 Receipt.transaction_id
                };

                // Logged only after the receipt has parsed, unlike the Google agent, which logs
                // store success before parsing.
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
                    eTrackerEvent.Iap.ToString(),
                    Platform + ":" + eIapAction.IapBuyStoreSuccess.ToString(),
                    LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId,
                    1);
                
                DoIapVerify(receiptData);
            }
            catch (Exception ex)
            {
                // 加密資料有被修改
                UGui.MessageBox.ShowMessage(
                    UGui.MessageBox.E_MessageBoxTitle.Notice,
                    LocalizeManager.Instance.GetMessage("IAP_RECEIPT_ERROR"),
                    null);

                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
                    eTrackerEvent.Iap.ToString(),
                    Platform + ":" + eIapAction.IapBuyStoreException.ToString(),
                    LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId,
                    1);

                // The purchase callback is told true and cleared here, which ends the purchase
                // flow without a server verify.
                if (PurchaseCallback != null)
                    PurchaseCallback(true);
                PurchaseCallback = null;

                Singleton<GoogleAnalyticsSingleton>.Instance.LogException(
                    ex != null ? ex.Message : "IapApple",
                    false); //發生錯誤
                return PurchaseProcessingResult.Complete;
            }

            return PurchaseProcessingResult.Complete;
        }

        protected override void LogSuccess()
        {
            // LastProduct and LastShopProduct are the ones set by the latest BuyProduct; when
            // either is missing, the hits fall back to placeholder text and a zero price. The
            // transaction id is the server order id from RequestIapOrderId, not the store's own
            // id.
            ItemHitBuilder itemDataBuilder = new ItemHitBuilder()
                .SetCategory("Apple IAP")
                .SetCurrencyCode(LastProduct != null ? LastProduct.metadata.isoCurrencyCode : "None")
                .SetName(LastShopProduct != null ? LastShopProduct.LocalizeName.Msg0 : "No Name")
                .SetPrice(LastProduct != null ? (double)LastProduct.metadata.localizedPrice : 0)
                .SetQuantity(1)
                .SetSKU(LastShopProduct != null ? LastShopProduct.IapProductId : "No Id")
                .SetTransactionID(LastOrderId);

            // Track purchases with Item Hit.
            Singleton<GoogleAnalyticsSingleton>.Instance.LogItem(itemDataBuilder);

            TransactionHitBuilder transactionDataBuilder = new TransactionHitBuilder()
                .SetTransactionID(LastOrderId)
                .SetAffiliation("Apple IAP")
                .SetRevenue(LastProduct != null ? (double)LastProduct.metadata.localizedPrice : 0)
                .SetTax(0)
                .SetShipping(0)
                .SetCurrencyCode(LastProduct != null ? LastProduct.metadata.isoCurrencyCode : "None");
            Singleton<GoogleAnalyticsSingleton>.Instance.LogTransaction(transactionDataBuilder);

            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
                eTrackerEvent.Iap.ToString(),
                Platform + ":" + eIapAction.IapBuyVerifySuccess.ToString(),
                LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty,
                0);
        }
        protected override void LogFailed(int inErrorCode)
        {
            // Builds an action such as "Apple:IapBuyVerifyFailed:2022" from the platform, the
            // action name and the server error code, with value 0.
            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
                eTrackerEvent.Iap.ToString(),
                Platform + ":" + eIapAction.IapBuyVerifyFailed + ":" + inErrorCode,
                LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty,
                0);
        }
    }
}
