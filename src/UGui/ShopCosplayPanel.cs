/*
 * Previews, buys and wears cosplay skins. Refresh logs a preview event, loads the cosplay, stores
 * the close callback, clears any reward and focuses the icon list. The icon list reports
 * selections through OnFocusNotify, which sets CosplayData, RequestIcon and ShopData.
 * OnFocusNotify also chooses button states and price through CostUI and restarts the Spine
 * preview. Buying sends a shop request; on success it keeps the reward and sends a wear request,
 * and a successful wear updates the save and closes. AfterClose then opens the reward panel and
 * reports whether a purchase happened.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class ShopCosplayPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ShopCosplayPanel";
        /// <summary>
        /// Preview cycle order; Walk and Run each appear twice, giving 12 steps.
        /// </summary>
        public static readonly E_Anim[] CosplayAnimList = new[]{
            E_Anim.Walk,
            E_Anim.Win,
            E_Anim.Idle,
            E_Anim.Atk,
            E_Anim.Run,
            E_Anim.Run,
            E_Anim.Atk2,
            E_Anim.Walk,
            E_Anim.Daze1,
            E_Anim.Daze2,
            E_Anim.Dig,
            E_Anim.Buff,
        };

        //---------------------- Serialized Fields ---------------------------//
        [Header("PlayerHave")]
        public GameObject PriceRoot;
        /// <summary>
        /// Shown under the same condition as PriceRoot in OnFocusNotify.
        /// </summary>
        public GameObject PlayerHaveRoot;

        public Text TextPlayerHave;
        public Text TextPrice;
        public TextColor TextColorPrice;

        public EnumIcon IconPlayerHave;
        public EnumIcon IconPrice;
        /// <summary>
        /// Computes price, affordability and ticket use for the focused skin.
        /// </summary>
        public CostUI ShopCost;

        [Header("Button")]
        public Button ButtonBuy;
        public Button ButtonCancel;
        public Button ButtonWear;
        public Button ButtonWearCancel;
        public EnumText EnumTextBuy;
        public EnumText EnumTextWear;

        [Header("Cosplay")]
        public Text TitleText;

        public CosplayAbilityUI AbilityUI;

        public CosplayShopIconList IconList;

        [Header("Spine")]
        public SkeletonAnimation SkeleAnim;
        /// <summary>
        /// Sorted just above this canvas by AddSortOrder.
        /// </summary>
        public MeshRenderer SkeleMesh;
        public Button InteractiveButton;

        //---------------------- Runtime Properties ---------------------------//

        /// <summary>
        /// 當前要購買的商品。
        /// </summary>
        public ShopProduct ShopData { get; protected set; }

        /// <summary>
        /// Replaced by OnFocusNotify with the selected icon's data.
        /// </summary>
        public unitCosplay CosplayData { get; protected set; }

        /// <summary>
        /// Set only by OnFocusNotify; the wear request reads its ids, so a focus must happen before
        /// buying or wearing.
        /// </summary>
        public CosplayShopIcon RequestIcon { get; protected set; }

        //---------------------- Runtime Fields ---------------------------//

        /// <summary>
        /// 要求外部呼叫此介面來關閉頁面。
        /// </summary>
        private Action<bool> _closeCallback = null;

        /// <summary>
        /// Non-null only after a successful purchase; AfterClose uses it.
        /// </summary>
        public RewardData Reward { get; protected set; }

        //---------------------- MonoBehaviour Methods ---------------------------//

        private void Awake()
        {
            // Lets the icon list report selections back to this panel.
            if (IconList != null)
                IconList.OnFocusNotify = OnFocusNotify;
        }

        public override int AddSortOrder(int inLastOrder)
        {
            // The canvas takes the next order and the skin mesh the one after. For example, 10
            // gives canvas 11 and mesh 12, and returns 12.
            PanelCanvas.sortingOrder = inLastOrder = inLastOrder + 1;

            if (SkeleMesh != null)
            {
                SkeleMesh.sortingLayerID = PanelCanvas.sortingLayerID;
                SkeleMesh.sortingOrder = inLastOrder = inLastOrder + 1;
            }

            return inLastOrder;
        }

        public void Refresh(int inCosplayId, System.Action<bool> inCloseCallback)
        {
            // Only non-zero ids are logged as a preview.
            if (inCosplayId != 0)
            {
                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(
                    eTrackerEvent.Cosplay.ToString(),
                    eCosplayAction.ShopPreview.ToString(),
                    inCosplayId.ToString(),
                    0);
            }

            CosplayData = ManagerData.GameData.GetCosplayById(inCosplayId);
            _closeCallback = inCloseCallback;
            Reward = null;

            // The icon list is hidden when no cosplay is found for the id.
            UIHelper.SetActive(IconList, CosplayData != null);
            if (IconList != null && CosplayData != null)
            {
                // Marks the requested skin before the list is rebuilt for its character.
                IconList.SetFocusTemp(inCosplayId);
                IconList.Refresh(CosplayData.CharacterId);
            }

            // ---------- 系統開關控制 ----------
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCosplay) == true)
            {
                // 面板開啟時開關被觸發
                ClosePanel();
            }
            // ---------- 系統開關控制 ----------
        }

        //---------------------- UI Event Handler ---------------------------//

        public void OnButtonBuyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Buys the product from the last focused icon.
            ManagerConnect.Shop.RequestShopBuy(ShopData, OnRequestBuySkin);
        }

        public void OnButtonCloseClicked()
        {
            // ---------- 播放聲音 ----------
            UIAudioHelper.Play(eAudioType.Cancel);
            // ---------- 播放聲音 ----------

            DoClosePanel();
        }

        public void DoClosePanel()
        {
            // Closing triggers AfterClose.
            ClosePanel();
        }

        public void OnButtonWearingClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Wears an owned skin without buying.
            SendWearSkinRequestToServer();
        }

        //---------------------- Event Delegate ---------------------------//

        private void OnRequestBuySkin(bool inResult, ResponseShopBuy inResponse)
        {
            // On failure, no reward is kept and the panel stays open.
            if (inResult == false)
                return;

            Reward = inResponse.reward;
            // A bought skin is worn straight away.
            SendWearSkinRequestToServer();
        }

        private void SendWearSkinRequestToServer()
        {
            RequestMakeUpData requestData = new RequestMakeUpData();
            // Uses the ids of the last focused icon.
            requestData.character_id = RequestIcon.CharacterId;
            requestData.cosplay_id = RequestIcon.CosplayId;

            ManagerConnect.Cosplay.RequestChangeSkin(requestData, OnRequestChangeSkinCallback, true);
        }

        private void OnRequestChangeSkinCallback(bool ret)
        {
            if (ret == false)
                return;

            // The save is updated only when CosplayData is set, but the panel closes on any
            // successful change.
            if (CosplayData != null)
            {
                // 變更存檔資料。
                RequestMakeUpData makeupData = new RequestMakeUpData();
                makeupData.character_id = RequestIcon.CharacterId;
                makeupData.cosplay_id = RequestIcon.CosplayId;
                ManagerSave.Player.CharacterChangeSkin(makeupData);
            }

            ClosePanel();
        }

        //---------------------- Overridable Methods ---------------------------//

        public override void AfterClose()
        {
            // The reward panel opens only after a purchase.
            if (Reward != null)
            {
                RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                panel.Refresh(Reward, null);
            }

            // The callback gets true when a reward exists, then is cleared so it runs once.
            if (_closeCallback != null)
                _closeCallback(Reward != null);
            _closeCallback = null;
        }

        public void OnFocusNotify(CosplayShopIcon inIcon)
        {
            CosplayData = inIcon.CosplayData;
            RequestIcon = inIcon;

            // Cosplay id 0 is the default skin and uses a localized title.
            UIHelper.SetText(TitleText, inIcon.CosplayId == 0 ? LocalizeManager.Instance.GetMessage("CosplayUI_DefaultSkin") : inIcon.CosplayData.Name);
            if (AbilityUI != null)
                AbilityUI.Refresh(inIcon.CosplayData.Ability);
            // Abilities are hidden for the default skin.
            UIHelper.SetActive(AbilityUI, inIcon.CosplayId != 0);

            if (IconList != null)
                IconList.RefreshStatus();

            // Buy requests use this product.
            ShopData = inIcon.ShopInfo;

            bool isOpen = inIcon.CouldShop;
            bool isCharacterGot = inIcon.HaveCharacter;
            bool isPlayerHave = inIcon.PlayerHaveSkin;

            // 開啟的道具才扣除。
            UIHelper.SetActive(PlayerHaveRoot, isCharacterGot && isPlayerHave == false && isOpen);
            UIHelper.SetActive(PriceRoot, isCharacterGot && isPlayerHave == false && isOpen);
            // Buy and cancel show for skins not owned; the wear pair shows for owned skins.
            UIHelper.SetActive(ButtonBuy, isPlayerHave == false);
            UIHelper.SetActive(ButtonCancel, isPlayerHave == false);
            UIHelper.SetActive(ButtonWear, isPlayerHave);
            UIHelper.SetActive(ButtonWearCancel, isPlayerHave);

            // Without the character, both actions are disabled and use text index 3.
            if (isCharacterGot == false)
            {
                UIHelper.SetInteractable(ButtonBuy, false);
                UIHelper.SetInteractable(ButtonWear, false);
                UIHelper.SetEnum(EnumTextBuy, 3);
                UIHelper.SetEnum(EnumTextWear, 3);
            }
            else if (isPlayerHave)
            {
                // Wear is disabled for the skin the character has on; the text index is 0 when
                // worn and 1 when not.
                bool isWeared = inIcon.CosplayId == ManagerSave.Player.FindCharacter(inIcon.CharacterId).CosplayId;
                UIHelper.SetInteractable(ButtonWear, isWeared == false);
                UIHelper.SetEnum(EnumTextWear, isWeared ? 0 : 1);
            }
            else if (isOpen)
            {
                // CheckTutorial stays false, so this price is never free.
                ShopCost.Refresh(new CostParam()
                {
                    OriginCostKind = ShopData.CostKind,
                    OriginPrice = (int)ShopData.OriginPrice,
                    Price = (int)ShopData.Price,
                    TicketId = ShopData.TicketId,
                    OriginTicketCount = ShopData.OriginTicketCount,
                    TicketCount = ShopData.TicketCount,
                });

                UIHelper.SetEnum(EnumTextBuy, 1);
                // Buy is enabled only when CostUI reports the cost is covered.
                UIHelper.SetInteractable(ButtonBuy, ShopCost.IsEnough);

                // Held and required amounts come from CostUI after its Refresh.
                UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ShopCost.PlayerHaveCount));
                UIHelper.SetText(TextPrice, string.Format("{0:N0}", ShopCost.CostCount));
                UIHelper.SetForceColor(TextColorPrice, !ShopCost.IsEnough);

                // With tickets, the ticket icon is loaded asynchronously into both images;
                // otherwise both use the cost kind's enum index.
                if (ShopCost.UseTicket)
                {
                    ManagerBundle.GameBundle.GetSpriteAsync(ShopCost.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPlayerHave.MyImage);
                    ManagerBundle.GameBundle.GetSpriteAsync(ShopCost.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPrice.MyImage);
                }
                else
                {
                    UIHelper.SetEnum(IconPlayerHave, (int)ShopCost.Param.OriginCostKind);
                    UIHelper.SetEnum(IconPrice, (int)ShopCost.Param.OriginCostKind);
                }
            }
            else
            { // Close!
                // Closed shop entry: text index 0 and buying disabled.
                UIHelper.SetEnum(EnumTextBuy, 0);
                UIHelper.SetInteractable(ButtonBuy, false);
            }

            // Hidden first, so it stays hidden if no skeleton asset is found.
            if (SkeleAnim != null)
                SkeleAnim.gameObject.SetActive(false);

            // 骨架動畫。
            if (SkeleAnim == null)
            {
                Debug.LogWarning("ShopCosplayPanel Skeleton Animation not found.");
            }
            else
            {
                Transform tf = SkeleAnim.transform;
                // AlbumScaleSize is a percentage; e.g. 80 gives a scale of 0.8.
                tf.localScale = Vector3.one * (inIcon.CharacterData.AlbumScaleSize / 100f);

                if (SkeleAnim.skeletonDataAsset != null)
                    SkeleAnim.Clear();

                ArtSources source = unitCharacterHelper.CosplayArtSource(inIcon.Character);
                SkeletonDataAsset asset = source.Module.SData;
                // Returning here leaves the model hidden.
                if (asset == null)
                    return;

                SkeleAnim.gameObject.SetActive(true);
                UIHelper.SetInteractable(InteractiveButton, true);
                SkeleAnim.Init(source.Module.SData, source.Module.SkinName, "Idle");

                // Starting at -1 makes the first step land on index 0, Walk.
                loopIdx = -1;
                CharacterAutoPaly();
            }
        }

        public void OnCharClick()
        {
            if (this.SkeleAnim == null)
                return;

            // A click jumps to the next animation immediately.
            CharacterAutoPaly();
        }

        /// <summary>
        /// Static, so the cycle position is shared by every instance of this panel.
        /// </summary>
        public static int loopIdx = 0;

        private void CharacterAutoPaly()
        {
            if (this.SkeleAnim == null)
                return;

            // Wraps around; e.g. 11 becomes 0.
            loopIdx = (loopIdx + 1) % CosplayAnimList.Length;
            string nextAnimName = ManagerInfo.Animation(CosplayAnimList[loopIdx]);

            // Animations the skeleton lacks are skipped by trying the next entry.
            if (!this.SkeleAnim.IsAnimationExist(nextAnimName))
            {
                CharacterAutoPaly();
                return;
            }

            // Passes itself as the completion callback, so each finished animation starts the next
            // one.
            this.SkeleAnim.PlayAnim(nextAnimName, 1f, CharacterAutoPaly);
        }
    }
}
