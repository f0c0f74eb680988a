/*
 * Renders one shop product as a clickable tile. Refresh stores the product, resets UseMol and sets
 * the name, then hands off by shop type to a routine that decides whether the tile is owned or
 * sold out, which picture to load and what CostUi shows; sale badges, the limited-sale end date
 * and the daily limit counter follow. RefreshMolIcon instead turns the tile into the MOL points
 * entry with an exchange-rate line. Each routine sets the visibility of the widgets it touches
 * itself, so what a tile shows depends on the last routine run on it.
 */
using Iap;
using ZalviMex.NetworkData;
using Util;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace UGui
{
    public class ShopProductIcon : MonoBehaviour
    {
        public Text TextName;
        public Image ImageBg;
		public Image ImageIcon;
        public EnumIcon IconCharacterFrame;
        public Image ImageCharacter;
        public Image ImageMolBg;
        public Image ImageMol;
        public Image ImageMolProduct;
        public EnumIcon IconOnSale;
        public Text TextOnSale;
        public Text TextLimitedSales;
        public Button ButtonIcon;
        public Image ImageDisable;
        public CostUI CostUi;
        public Text LabelSold;
        public GameObject MolRateRoot;
        public Text TextMolRate;

        /// <summary>
        /// Null after a Refresh with no product; ShopPanel routes a tile with null Data to the MOL
        /// purchase path.
        /// </summary>
        public ShopProduct Data { get; protected set; }

        /// <summary>
        /// True only after RefreshMolIcon; each Refresh sets it back to false.
        /// </summary>
        public bool UseMol { get; protected set; }

        public void Refresh(ShopProduct inProduct)
        {
            Data = inProduct;
            UseMol = false;

            // With no product the widgets keep whatever an earlier refresh set.
            if (Data == null)
                return;

            UIHelper.SetText(TextName, Data.Name);
            
            switch (Data.ShopType)
            {
                case EShopType.Character:
                    RefreshCharacterIcon();
                    break;
                case EShopType.Crystal:
                    RefreshCrystalIcon();
                    break;
                case EShopType.Cosplay:
                    RefreshCosplayIcon();
                    break;
                default:
                    RefreshDefaultIcon();
                    break;
            }
            
            UIHelper.SetEnum(IconOnSale, (int)Data.OnSale);
            UIHelper.SetText(TextOnSale, Data.OnSaleInfo);
            UIHelper.SetActive(IconOnSale, Data.OnSale != EShopOnSaleType.None);
            UIHelper.SetActive(TextOnSale, Data.OnSale != EShopOnSaleType.None);
            // The end date is formatted as two-digit month and day and placed into the localized
            // format string.
            if (Data.LimitedSales)
            {
                UIHelper.SetActive(TextLimitedSales, true);
                UIHelper.SetText(TextLimitedSales,
                    string.Format(LocalizeManager.Instance.GetMessage("ShopEndDateFormat"),
                        Data.EndTime.ToString("MM/dd")));
            }
            else
            {
                UIHelper.SetActive(TextLimitedSales, false);
            }
            RefreshLimitedCount();
        }

        public void RenewCost()
        {
            CostUi.OnDataRenew();
        }

        /// <summary>
        /// Turns the tile into the MOL points entry: always clickable, with no cost or sold label,
        /// only the MOL images and the exchange-rate line shown, and all product text, sale markers
        /// and limit counter hidden. Data is left unchanged.
        /// </summary>
        public void RefreshMolIcon()
        {
            UseMol = true;
            UIHelper.SetActive(ImageDisable, false);
            UIHelper.SetInteractable(ButtonIcon, true);
            UIHelper.SetActive(LabelSold, false);
            UIHelper.SetText(LabelSold, string.Empty);
            UIHelper.SetActive(CostUi, false);
            UIHelper.SetActive(MolRateRoot, true);
            // Shows the rate in the form 1 MYR = 10 when IapManager reports 10.
            UIHelper.SetText(TextMolRate, string.Format("1 MYR = {0}", FrameworkManager.GetFramework<IapManager>().MolExchangeRate));

            UIHelper.SetActive(IconCharacterFrame, false);
            UIHelper.SetActive(ImageMolBg, true);
            UIHelper.SetActive(ImageMol, true);
            UIHelper.SetActive(ImageMolProduct, false);
            UIHelper.SetActive(ImageBg, false);
            UIHelper.SetActive(ImageIcon, false);
			UIHelper.SetActive(Icon, false);
            UIHelper.SetText(TextName, string.Empty);
            UIHelper.SetActive(IconOnSale, false);
            UIHelper.SetActive(TextOnSale, false);
            UIHelper.SetActive(TextLimitedSales, false);
            UIHelper.SetActive(TextLimited, false);
        }

        /// <summary>
        /// Owned when the player has a character whose DataID matches the first good's id; an owned
        /// tile is greyed, disabled, labelled sold and has its cost hidden.
        /// </summary>
        protected void RefreshCharacterIcon()
        {
            UIHelper.SetActive(IconCharacterFrame, true);
            // A missing character or an empty goods list throws inside this block; the error is
            // only logged, the widgets set here keep their earlier state, and the frame and cost
            // setup below still run.
            try
            {
                baseCharacter character = ManagerData.GameData.GetCharacter(Data.Goods[0].Id);
                ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, ImageCharacter);
                bool purchased =
                    ManagerSave.Player.Characters.Exists(delegate(unitCharacter x) { return x.DataID == character.ID; });

                UIHelper.SetEnum(IconCharacterFrame, (int)character.JoinType);
                UIHelper.SetActive(ImageDisable, purchased);
                UIHelper.SetInteractable(ButtonIcon, !purchased);
                UIHelper.SetActive(LabelSold, purchased);
                UIHelper.SetText(LabelSold, LocalizeManager.Instance.GetMessage("Label_Sold"));
                UIHelper.SetActive(CostUi, !purchased);
                UIHelper.SetActive(MolRateRoot, false);
            }
            catch (System.Exception e)
            {
                Debug.Log("ShopProduct Load Character Icon failed. " + e.Message);
            }
			
            UIHelper.SetActive(ImageMolBg, false);
            UIHelper.SetActive(ImageMol, false);
            UIHelper.SetActive(ImageMolProduct, false);
            UIHelper.SetActive(ImageBg, true);
            UIHelper.SetActive(ImageIcon, false);
            UIHelper.SetActive(Icon, false);

            // Prices are cast to int, so a fractional price such as 99.5 shows as 99.
            CostParam param = new CostParam()
            {
                OriginCostKind = Data.CostKind, 
                OriginPrice = (int)Data.OriginPrice, 
                Price = (int)Data.Price, 
                TicketId = Data.TicketId, 
                OriginTicketCount = Data.OriginTicketCount, 
                TicketCount = Data.TicketCount,
            };
            CostUi.Refresh(param);
        }

        /// <summary>
        /// For Google and Apple products the tile hides its whole GameObject and stops when the IAP
        /// agent is not initialized or the store has no purchasable product for the id; other
        /// platforms skip the store lookup and leave product null.
        /// </summary>
        protected void RefreshCrystalIcon()
        {
            Product product = null;
            if (Data.IapPlatform == EIapPlatform.Google || Data.IapPlatform == EIapPlatform.Apple)
            {
                IapManager iapManager = FrameworkManager.GetFramework<IapManager>();
                if (!iapManager.IapAgent.IsInitialized)
                {
                    UIHelper.SetActive(gameObject, false);
                    return;
                }

                product = FrameworkManager.GetFramework<IapManager>().IapAgent.StoreController.products.WithID(Data.IapProductId);
                if (product == null || !product.availableToPurchase)
                {
                    UIHelper.SetActive(gameObject, false);
                    return;
                }
            }

            UIHelper.SetActive(ImageDisable, false);
            UIHelper.SetInteractable(ButtonIcon, true);
            UIHelper.SetActive(LabelSold, false);
            UIHelper.SetText(LabelSold, string.Empty);
            UIHelper.SetActive(MolRateRoot, false);

            UIHelper.SetActive(IconCharacterFrame, false);
            UIHelper.SetActive(ImageMolBg, false);
            UIHelper.SetActive(ImageMol, false);
            // The MOL product image appears only for MOL-platform products.
            UIHelper.SetActive(ImageMolProduct, Data.IapPlatform == EIapPlatform.Mol);
            UIHelper.SetActive(ImageBg, true);
            UIHelper.SetActive(ImageIcon, true);
			UIHelper.SetActive(Icon, false);
            ManagerBundle.GameBundle.GetSpriteAsync(Data.PictureId, E_BundleKind.Shops, ImageIcon);

            UIHelper.SetActive(CostUi, true);
            UIHelper.SetActive(CostUi.CostKindRoot, true);
            UIHelper.SetActive(CostUi.CostIcon, false);
            UIHelper.SetActive(CostUi.TicketUi, false);
            UIHelper.SetForceColor(CostUi.TextCostColor, false);
            // MOL prices show with two decimals, so 4.5 becomes MYR 4.50; store products show the
            // store's localized price string, which relies on the product found above.
            UIHelper.SetText(CostUi.TextCost, Data.IapPlatform == EIapPlatform.Mol ? string.Format("MYR {0:0.00}", Data.Price) : string.Format("{0}", product.metadata.localizedPriceString));
        }

        /// <summary>
        /// Sold out when the first good is a shop item and the player already holds four or more
        /// shop items with that id; for example, four owned copies grey and disable the tile and
        /// show the buy-max label. Goods of other kinds never sell out here.
        /// </summary>
        protected void RefreshDefaultIcon()
        {
            bool soldOut = Data.Goods[0].Kind == E_OwnerKind.ShopItem &&
                           ManagerSave.Player.ShopItems.FindAll(delegate(unitShopItem x) { return x.DataID == Data.Goods[0].Id; }).Count >= 4;
            UIHelper.SetActive(ImageDisable, soldOut);
            UIHelper.SetInteractable(ButtonIcon, !soldOut);
            UIHelper.SetActive(LabelSold, soldOut);
            UIHelper.SetText(LabelSold, LocalizeManager.Instance.GetMessage("Label_ShopBuyMax"));
            UIHelper.SetActive(MolRateRoot, false);
            UIHelper.SetActive(CostUi, !soldOut);
            UIHelper.SetActive(IconCharacterFrame, false);
            UIHelper.SetActive(ImageBg, true);
            UIHelper.SetActive(ImageMolBg, false);
            UIHelper.SetActive(ImageMol, false);
            UIHelper.SetActive(ImageMolProduct, false);
            // An empty PictureId or "0" means no dedicated picture, so the generic icon is built
            // from the first good's gift; otherwise the sprite loads from the shop bundle.
            if (string.IsNullOrEmpty(Data.PictureId) || Data.PictureId == "0")
            {
                UIHelper.SetActive(ImageIcon, false);
                UIHelper.SetActive(Icon, true);
                ShopGood goods2 = Data.Goods[0];
                Icon.Refresh(new OwnerKindData(goods2.Gift));
            }
            else
            {
                UIHelper.SetActive(ImageIcon, true);
                UIHelper.SetActive(Icon, false);
                ManagerBundle.GameBundle.GetSpriteAsync(Data.PictureId, E_BundleKind.Shops, ImageIcon);
            }
							
            CostParam param = new CostParam()
            {
                OriginCostKind = Data.CostKind, 
                OriginPrice = (int)Data.OriginPrice, 
                Price = (int)Data.Price, 
                TicketId = Data.TicketId, 
                OriginTicketCount = Data.OriginTicketCount, 
                TicketCount = Data.TicketCount,
            };
            CostUi.Refresh(param);
            RefreshLimitedCount();
        }

        /// <summary>
        /// Owned when the player already has the cosplay with the first good's id; an owned tile is
        /// greyed, disabled, labelled sold and has its cost hidden.
        /// </summary>
        protected void RefreshCosplayIcon()
        {
            bool have = ManagerSave.Player.HaveCosplay(Data.Goods[0].Id);
            UIHelper.SetActive(ImageDisable, have);
            UIHelper.SetInteractable(ButtonIcon, !have);
            UIHelper.SetActive(LabelSold, have);
            UIHelper.SetText(LabelSold, LocalizeManager.Instance.GetMessage("Label_Sold"));
            UIHelper.SetActive(MolRateRoot, false);
            UIHelper.SetActive(CostUi, !have);
            UIHelper.SetActive(IconCharacterFrame, false);
            UIHelper.SetActive(ImageBg, true);
            UIHelper.SetActive(ImageMolBg, false);
            UIHelper.SetActive(ImageMol, false);
            UIHelper.SetActive(ImageMolProduct, false);
            // Same picture rule as the default tile, but the generic icon is built from the good's
            // kind, amount and id, and sprites come from the cosplay bundle.
            if (string.IsNullOrEmpty(Data.PictureId) || Data.PictureId == "0")
            {
                UIHelper.SetActive(ImageIcon, false);
                UIHelper.SetActive(Icon, true);
                ShopGood goods = Data.Goods[0];
                Icon.Refresh(new OwnerKindData { Kind = goods.Kind, Count = goods.Amount, Id = goods.Id, CharacterExp = null });
            }
            else
            {
                UIHelper.SetActive(ImageIcon, true);
                UIHelper.SetActive(Icon, false);
                ManagerBundle.GameBundle.GetSpriteAsync(Data.PictureId, E_BundleKind.Cosplay, ImageIcon);
            }

            CostParam param = new CostParam()
            {
                OriginCostKind = Data.CostKind,
                OriginPrice = (int)Data.OriginPrice,
                Price = (int)Data.Price, 
                TicketId = Data.TicketId, 
                OriginTicketCount = Data.OriginTicketCount, 
                TicketCount = Data.TicketCount,
            };
            CostUi.Refresh(param);
        }
		
		
        /// <summary>
        /// Daily limit counter and generic item icon; the icon stands in for tiles without a
        /// dedicated picture.
        /// </summary>
        public Text TextLimited;
        public GeneralIcon Icon;
        
        /// <summary>
        /// Crystal, character and cosplay tiles never show the counter. For daily limits the
        /// remaining count is the limit minus the valid shop record's count, clamped to 0..limit: a
        /// limit of 3 with a count of 1 shows 2/3, and a count of 5 clamps to 0/3 in the forced
        /// color. With no record the full limit remains, and other limit types hide the counter.
        /// </summary>
        protected void RefreshLimitedCount()
        {
            switch (Data.ShopType)
            {
                case EShopType.Crystal:
                case EShopType.Character:
                case EShopType.Cosplay:
                    UIHelper.SetActive(TextLimited, false);
                    return;
            }

			switch (Data.LimitedType)
			{
				case EShopLimitedType.Day:
					UIHelper.SetActive(TextLimited, true);
					ShopRecord record = ManagerSave.Player.GetValidShopRecord(Data.Id);
					int remain = Data.LimitedCount;
					if (record != null)
						remain = Mathf.Clamp(Data.LimitedCount - record.count, 0, Data.LimitedCount);

					UIHelper.SetText(TextLimited, string.Format("{0}/{1}", remain, Data.LimitedCount));
					UIHelper.SetForceColor(TextLimited, remain <= 0);
					break;
				default:
					UIHelper.SetActive(TextLimited, false);
					break;
			}
        }
    }
}
