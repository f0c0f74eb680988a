/*
 * Fills one shop good's icon, sale badge and description from a ShopGood.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ShopGoodIcon : MonoBehaviour
    {
        public GeneralIcon Icon;
        public Text TextName;
        public Text TextAmount;
        public EnumIcon IconOnSale;
        public Text TextOnSale;
        public StarUI StarUi;
        public Text TextDesc;

        public ShopGood Data { get; protected set; }

        public void Refresh(ShopGood inGood)
        {
            Data = inGood;

            // The icon is refreshed only when both the data and the icon exist.
            if(Data != null && Icon != null)
            {
                Icon.Refresh(new OwnerKindData(inGood.Gift));
            }

            // Badge and text are filled first, then shown only when OnSale is anything but None.
            UIHelper.SetEnum(IconOnSale, (int)Data.OnSale);
            UIHelper.SetText(TextOnSale, Data.OnSaleInfo);
            UIHelper.SetActive(IconOnSale, (Data.OnSale != EShopOnSaleType.None));
            UIHelper.SetActive(TextOnSale, (Data.OnSale != EShopOnSaleType.None));
            UIHelper.SetText(TextDesc, Util.OwnerKindHelper.GetKindDesc(Data.Kind, Data.Id));
        }
    }
}
