/*
 * Runs in-app purchases through Unity IAP, with the game server judging every receipt. IapManager
 * picks a platform agent, fetches the product menu from the server and hands it to the agent,
 * which registers the products and initializes Unity IAP with itself as the IStoreListener. A
 * purchase runs from BuyProduct to a server order id, then the store purchase, then
 * ProcessPurchase, which records PendingProduct and lets the agent parse the receipt. From there
 * it goes through DoIapVerify to server verification and finally ConfirmPendingPurchase. The agent
 * holds the state of one purchase at a time: a new BuyProduct overwrites it, and a pending product
 * blocks it.
 */
using System;
using System.Collections.Generic;
using Obrivel;
using ZalviMex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Iap
{
    # region BaseIapAgent

    /// <summary>
    /// Each IStoreListener event is forwarded to a virtual OnAgent method, so subclasses change
    /// behaviour while ProcessPurchase keeps the PendingProduct bookkeeping in one place.
    /// </summary>
    public abstract class BaseIapAgent : IStoreListener
    {
        /// <summary>
        /// DoIapVerify retries on error code 2022 while IapVerifyRetryCount is below this, so a
        /// receipt is sent at most three times: counts 0 and 1 trigger retries, and count 2 stops.
        /// </summary>
        public const int IapVerifyMaxRetryCount = 2;

        protected System.Action<bool> InitializeCallback;
        /// <summary>
        /// Set by BuyProduct and invoked once per purchase attempt, then nulled so later events
        /// don't fire it again.
        /// </summary>
        protected System.Action<bool> PurchaseCallback;
        protected int IapVerifyRetryCount;

        protected BaseIapAgent()
        {
        }

        #region Property

        public IStoreController StoreController { get; protected set; }          // The Unity Purchasing system.
        public IExtensionProvider StoreExtensionProvider { get; protected set; } // The store-specific Purchasing subsystems.

        /// <summary>
        /// 用來分辨 BaseStore汙染 問題
        /// </summary>
        public EIapPlatform Platform { get; protected set; }

        public Product PendingProduct { get; protected set; } // 若有值，表示還沒有向 Server 驗證過

        public virtual bool IsPending { get { return PendingProduct != null; } }

        /// <summary>
        /// Set by BuyProduct and kept afterwards; the agents' analytics read these when the server
        /// reply arrives.
        /// </summary>
        public ShopProduct LastShopProduct { get; protected set; }

        public Product LastProduct { get; protected set; }

        public string LastOrderId { get; protected set; }

        public IapManager Manager { get; set; }

        #endregion

        // NOTE: 各個 Agent 輔助實作
        public virtual void InitializePurchasing(List<ShopProduct> inProductList, System.Action<bool> inCallback = null)
        {
            // Stored first so that OnAgentInitialized or OnAgentInitializeFailed can report the
            // asynchronous result.
            InitializeCallback = inCallback;
            
            // A call after a successful start reports true at once and doesn't re-register
            // products, so menu entries added later are not added to the store.
            if (IsInitialized)
            {
                if(InitializeCallback != null)
                    InitializeCallback(true);
                InitializeCallback = null;
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // With a null or empty list the builder has no products, and Unity IAP is still
            // initialized.
            if (inProductList == null || inProductList.Count == 0)
            {
            }
            else
            {
                foreach (ShopProduct item in inProductList)
                {
                    // Each menu entry is registered as a consumable under its IapProductId, the
                    // same id BuyProduct later looks up with WithID.
                    builder.AddProduct(item.IapProductId, ProductType.Consumable);
                }
            }

            UnityPurchasing.Initialize(this, builder);
        }
        /// <summary>
        /// Both values come from OnAgentInitialized; until it runs, purchases and restores are
        /// refused.
        /// </summary>
        public virtual bool IsInitialized
        {
            get
            {
                // IAP 初始化
                return StoreController != null && StoreExtensionProvider != null;
            }
        }
        public virtual void BuyProduct(ShopProduct inProduct, System.Action<bool> inCallback = null)
        {
            // Callback and product are stored before validation, so even a null product replaces
            // LastShopProduct; the retry count restarts at zero for each purchase.
            PurchaseCallback = inCallback;
            LastShopProduct = inProduct;
            IapVerifyRetryCount = 0;

            if (inProduct == null)
            {
                Debug.Log("BaseIapAgent.BuyProduct,but ShopProduct is null");
                if(PurchaseCallback != null)
                    PurchaseCallback(false);
                PurchaseCallback = null;
                return;
            }

            if (IsInitialized)
            {
                // A product still awaiting server verification blocks new purchases until
                // DoIapVerify confirms it.
                if (IsPending)
                {
                    UGui.MessageBox.ShowMessage(
                        UGui.MessageBox.E_MessageBoxTitle.Notice,
                        LocalizeManager.Instance.GetMessage("IAP_PENDING"),
                        null);
                    
                    if (PurchaseCallback != null)
                        PurchaseCallback(false);
                    PurchaseCallback = null;

                    return;
                }

                Product product = StoreController.products.WithID(inProduct.IapProductId);
                LastProduct = product;

                if (product != null && product.availableToPurchase)
                {
                    // The store purchase starts only after the server issues an order id. That id
                    // is kept as LastOrderId for analytics and passed to InitiatePurchase as the
                    // payload.
                    ManagerConnect.Iap.RequestIapOrderId(
                        (bool inResult, Iap.ResponseIapOrderId inResponse) =>
                        {
                            if (!inResult)
                            {
                                UGui.MessageBox.ShowMessage(
                                    UGui.MessageBox.E_MessageBoxTitle.Notice, 
                                    LocalizeManager.Instance.GetMessage("IAP_MOL_ORDERID_FAILE"),
                                    null);

                                LastOrderId = string.Empty;
                                if (PurchaseCallback != null)
                                    PurchaseCallback(false);
                                PurchaseCallback = null;
                                return;
                            }

                            LastOrderId = inResponse.id;
                            Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                            StoreController.InitiatePurchase(product, inResponse.id);
                            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
                                eTrackerEvent.Iap.ToString(), 
                                Platform + ":" + eIapAction.IapBuy.ToString(),
                                inProduct.IapProductId,
                                0);
                        });
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    if (PurchaseCallback != null)
                        PurchaseCallback(false);
                    PurchaseCallback = null;
                }
            }
            else
            {
                if (PurchaseCallback != null)
                    PurchaseCallback(false);
                PurchaseCallback = null;
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        /// <summary>
        /// Iap 向 Server 驗證，若有回應，則結束鎖定狀態
        /// </summary>
        /// <param name="inReceiptData"></param>
        protected void DoIapVerify(ReceiptData inReceiptData)
        {
            // The reply's Error was copied from the transport error by RequestIapVerify, which is
            // how the error code is read here.
            ManagerConnect.Iap.RequestIapVerify(Platform, inReceiptData,
                (bool inResult, ResponseIapVerify inResponse) =>
                {
                    // A null response gives code 0, which never retries. Example: code 2022 at
                    // count 0 retries with count 1, then with count 2. A third 2022 falls through
                    // to confirm, log the failure and show the customer-service message.
                    int errorCode = inResponse != null ? inResponse.Error.Code : 0;
                    if (errorCode == 2022 && IapVerifyRetryCount < IapVerifyMaxRetryCount)
                    {
                        ++IapVerifyRetryCount;
                        DoIapVerify(inReceiptData);
                    }
                    else
                    {
                        // 解鎖，目前假設驗證錯誤，會永遠鎖著 :(
                        StoreController.ConfirmPendingPurchase(PendingProduct);
                        // PendingProduct is cleared right after it is confirmed, on success and on
                        // final failure alike, which lets BuyProduct accept a new purchase.
                        PendingProduct = null;

                        if (inResult)
                        {
                            LogSuccess();
                        }
                        else
                        {
                            LogFailed(errorCode);

                            // Only error 2022 left after the retries shows the contact message;
                            // other failure codes are only logged.
                            if (errorCode == 2022)
                            {
                                // 聯絡客服
                                string msg = LocalizeManager.Instance.GetMessage("IAP_RECEIPT_ERROR") + "\n";
                                msg += "Please contact customer service\n";
                                msg += "請聯絡客服\n";
                                msg += LocalizeManager.Instance.GetMessage("TermsOfServicePanel_CustomerService");
                                
                                UGui.MessageBox.ShowMessage(
                                    UGui.MessageBox.E_MessageBoxTitle.Warning, msg, null);
                            }
                        }

                        // The callback receives true whatever inResult was; false comes only from
                        // paths that end before a receipt reaches the server.
                        if (PurchaseCallback != null)
                            PurchaseCallback(true);
                        PurchaseCallback = null;
                    }
                });
        }

        /// <summary>
        /// Hook run when a verify round ends with success, after the purchase was confirmed; the
        /// Apple and Google agents override it for analytics.
        /// </summary>
        protected virtual void LogSuccess()
        {
            // 給小 Agent 客製用的，有一些 Agent 可能要另外 Log 資訊
        }
        /// <summary>
        /// Receives the final error code, which is 0 when the reply could not be deserialized.
        /// </summary>
        protected virtual void LogFailed(int inErrorCode)
        {
            // 給小 Agent 客製用的，有一些 Agent 可能要另外 Log 資訊
        }

        public void RestorePurchases()
        {
            if (!IsInitialized)
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // iOS and OSX only
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                IAppleExtensions apple = StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
        
        #region Agent

        // NOTE:每個小 Agent 覆寫用
        public virtual void OnAgentInitialized(IStoreController inController, IExtensionProvider inExtensions)
        {
            // Assigning both makes IsInitialized true, so later InitializePurchasing calls
            // short-circuit.
            Debug.Log("OnInitialized: PASS");
            StoreController = inController;
            StoreExtensionProvider = inExtensions;

            if(InitializeCallback != null) InitializeCallback(true);
        }
        public virtual void OnAgentInitializeFailed(InitializationFailureReason inFailureReason)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + inFailureReason);

            if(InitializeCallback != null) InitializeCallback(false);
        }
        public virtual void OnAgentPurchaseFailed(Product inProduct, PurchaseFailureReason inFailureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                inProduct.definition.storeSpecificId, inFailureReason));

            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
                eTrackerEvent.Iap.ToString(), 
                Platform + ":" + eIapAction.IapBuyStoreFailed.ToString() + ":" + inFailureReason,
                LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId,
                0);

            // Ends the purchase with false; PendingProduct is not touched here.
            if (PurchaseCallback != null)
                PurchaseCallback(false);
            PurchaseCallback = null;
        }
        public virtual PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs)
        {
            // Agents that don't override this, such as DefaultIapAgent, return Pending without
            // starting a verify, so the product stays in PendingProduct and IsPending blocks
            // further purchases.
            return PurchaseProcessingResult.Pending;
        }

        public virtual void OnUASdkPurchaseResult(string inJsonResult)
        {

        }

        #endregion

        // NOTE:不覆寫，幫小 Agent 做共同轉遞用
        #region EventHandle

        // 有實作IStoreListener 的轉遞
        public void OnInitialized(IStoreController inController, IExtensionProvider inExtensions)
        {
            OnAgentInitialized(inController, inExtensions);
        }
        public void OnInitializeFailed(InitializationFailureReason inFailureReason)
        {
            OnAgentInitializeFailed(inFailureReason);
        }
        public void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inFailureReason)
        {
            OnAgentPurchaseFailed(inProduct, inFailureReason);
        }

        // NOTE: 提高 Agent 灌入資料延遲的時間
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inArgs)
        {
            // Recorded before the agent runs so DoIapVerify can confirm this product when the
            // server answers; another ProcessPurchase before that reply replaces it.
            PendingProduct = inArgs.purchasedProduct;

            return OnAgentProcessPurchase(inArgs);
        }
        #endregion
    }

    # endregion

    # region DefaultStore
    /// <summary>
    /// Used on every platform other than iPhone and Android; it has no ProcessPurchase override, so
    /// it never verifies receipts.
    /// </summary>
    public class DefaultIapAgent : BaseIapAgent { public DefaultIapAgent() { Platform = EIapPlatform.None; } }
    # endregion

    # region IapManager

    /// <summary>
    /// 依平台選 Agent，向 Server 取得儲值商品清單(/iapb/menu)後初始化商店；購買交給 Agent(由 Server 驗證收據才算數)
    /// </summary>
    public class IapManager : Util.Framework
    {
        public BaseIapAgent IapAgent { get; protected set; }

        public List<ShopProduct> IapProducts { get; protected set; }

        /// <summary> Mol 點數匯率 </summary>
        public int MolExchangeRate { get; protected set; }

        /// <summary>
        /// The agent is created once and reused. Later calls fetch the menu again and re-run
        /// InitializePurchasing, which returns at once if the store is already up. inCallback is
        /// called without a null check, so one must be passed.
        /// </summary>
        public void Intialize(System.Action<bool> inCallback)
        {
            if (IapAgent == null)
            {
                IapAgent = Application.platform == RuntimePlatform.IPhonePlayer ? new AppleIapAgent()
                    : Application.platform == RuntimePlatform.Android ? new GoogleIapAgent() : (BaseIapAgent)new DefaultIapAgent();
                IapAgent.Manager = this;
            }

            ManagerConnect.Iap.RequestIapMenu(IapAgent.Platform, (bool inResult, ResponseIapMenu inResponse) =>
            {
                if (!inResult)
                {
                    inCallback(false);
                    return;
                }
                // Menu and exchange rate are replaced on each successful fetch, before the store
                // is initialized with that list.
                IapProducts = inResponse.menu;
                MolExchangeRate = inResponse.exchange;
                IapAgent.InitializePurchasing(IapProducts, inCallback);
            });
        }

        public void BuyProduct(ShopProduct inProduct, System.Action<bool> inCallback)
        {
            // Requires Intialize to have created the agent; before that IapAgent is null.
            IapAgent.BuyProduct(inProduct, inCallback);
        }
    }

    # endregion
}
