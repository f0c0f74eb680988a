/*
 * Draws one slot of the prepared-item grid. RefreshImage stores the unitItem that GetDataID later
 * reports, and it picks the background, mask and button sprites from the item's Property.
 * RefreshPrepareCount, RefreshMask and SetCountActive redraw the count and the masked state.
 * PrepareItemGrid uses these calls to fill, clear and read the slot.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PrepareItemUnit : MonoBehaviour
    {
        /// <summary>
        /// Prefix for MaxCountText, giving text such as Max:5.
        /// </summary>
        public static string MaxString = "Max:";
        public Image BackImage;
        public Image ButtonImage;
        public Image ItemImage;

        public Text CountText;
        public Text MaxCountText;
        public Image MaskImage;
        public Button ButtonBtn;

        /// <summary>
        /// ItemFull colours a positive count and ItemEmpty a zero one.
        /// </summary>
        public Color ItemNormal;
        public Color ItemFull;
        public Color ItemEmpty;

        public Sprite BackSpriteIce;
        public Sprite BackSpriteFire;
        public Sprite BackSpriteEarth;
        public Sprite BackSpriteThunder;
        public Sprite BackSpriteNormal;
        
        public Sprite ButtonSpriteIce;
        public Sprite ButtonSpriteFire;
        public Sprite ButtonSpriteEarth;
        public Sprite ButtonSpriteThunder;
        public Sprite ButtonSpriteNormal;

        /// <summary>
        /// The last item drawn. It is null until the first RefreshImage, and until then GetDataID
        /// reports 0.
        /// </summary>
        private unitItem tempData;

        public void RefreshImage(unitItem inData)
        {
            tempData = inData;
            // With no Picture both images are hidden; otherwise the back image shows only for
            // attack-type items.
            if (string.IsNullOrEmpty(inData.Picture))
            {
                UIHelper.SetEnable(ItemImage, false);
                UIHelper.SetEnable(BackImage, false);
            }
            else
            {
                UIHelper.SetEnable(BackImage, inData.IsAttackTypeIcon);
                UIHelper.SetEnable(ItemImage, true);

                // The sprite is loaded asynchronously only when the shown one is missing or named
                // differently from inData.Icon, so redrawing the same item does not load it again.
                if (ItemImage == null || ItemImage.sprite == null || ItemImage.sprite.name != inData.Icon)
                {
                    ManagerBundle.GameBundle.GetSpriteAsync(inData.Icon, E_BundleKind.Icon_Items, ItemImage, true);
                }
            }

            // Sprites are set for every item, including empty ones. The mask reuses the button
            // sprite of the same property, and any property other than the four listed gets the
            // Normal set.
            switch (inData.Property)
            {
                case E_Property.Earth:
                    BackImage.sprite = BackSpriteEarth;
                    MaskImage.sprite = ButtonSpriteEarth;
                    ButtonImage.sprite = ButtonSpriteEarth;
                    break;
                case E_Property.Fire:
                    BackImage.sprite = BackSpriteFire;
                    MaskImage.sprite = ButtonSpriteFire;
                    ButtonImage.sprite = ButtonSpriteFire;
                    break;
                case E_Property.Ice:
                    BackImage.sprite = BackSpriteIce;
                    MaskImage.sprite = ButtonSpriteIce;
                    ButtonImage.sprite = ButtonSpriteIce;
                    break;
                case E_Property.Thunder:
                    BackImage.sprite = BackSpriteThunder;
                    MaskImage.sprite = ButtonSpriteThunder;
                    ButtonImage.sprite = ButtonSpriteThunder;
                    break;
                default:
                    BackImage.sprite = BackSpriteNormal;
                    MaskImage.sprite = ButtonSpriteNormal;
                    ButtonImage.sprite = ButtonSpriteNormal;
                    break;
            }
        }

        public void RefreshPrepareCount(unitItem inData)
        {
            // Null data shows 0 of 0, and the owned count is clamped to 0..MaxCounts: owning 7
            // with a maximum of 5 shows 5 and Max:5.
            int iCount = inData != null ? Mathf.Clamp(inData.OwnerCount, 0, inData.MaxCounts) : 0;
            int iMaxCount = inData != null ? inData.MaxCounts : 0;

            // Both branches show the same texts and differ only in colour: ItemEmpty for zero,
            // ItemFull otherwise.
            if (iCount <= 0)
            {
                UIHelper.SetText(CountText, iCount.ToString());
                UIHelper.SetColor(CountText, ItemEmpty);
                UIHelper.SetActive(MaxCountText, true);
                UIHelper.SetText(MaxCountText, MaxString + iMaxCount.ToString());
            }
            else
            {
                UIHelper.SetText(CountText, iCount.ToString());
                UIHelper.SetColor(CountText, ItemFull);
                UIHelper.SetActive(MaxCountText, true);
                UIHelper.SetText(MaxCountText, MaxString + iMaxCount.ToString());
            }
        }

        public void RefreshMask(bool bActive)
        {
            UIHelper.SetEnable(MaskImage, bActive);
        }

        public void SetCountActive(bool bActive)
        {
            UIHelper.SetActive(CountText, bActive);
        }

        /// <summary>
        /// Returns 0 when no item has been drawn; the grid treats 0 as an empty slot.
        /// </summary>
        public int GetDataID()
        {
            if (tempData == null)
            {
                return 0;
            }

            return tempData.DataID;
        }
    }
}
