/*
 * Reward icon for a PrizeData entry. SetPrize stores the data, resets the optional widgets and
 * sets the background enum from the prize kind. It then fills icon, name and count for that kind,
 * either through GeneralIcon with a freshly built unit or through the Show methods below. A final
 * check blanks the count for amounts of 1 or less.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;

namespace UGui
{
    public class PrizeIcon : MonoBehaviour
    {
        #region Auto Field

        public GeneralIcon PrizeGeneralIcon;
        public Image PrizeImage;
        public Image PrizeType;
        public StarUI PrizeStar;

        public EnumIcon EnumTypeBg;
        public EnumText EnumTypeText;
        public EnumIcon EnumTypeIcon;

        public EnumIcon PropertyIcon;

        public Text Name;
        public Text Count;
        public Image ImageExpUp;
        public Image ImageLevelUp;
        public Text TextLevelUp;
        public EnumIcon FragmentFrame;
        public Image FragmentMask;

        public string MixItemNameKey;
        public string FragmentNameKey;

        #endregion

        #region Properties

        /// <summary>
        /// Set only by SetPrize, so it holds the last prize shown.
        /// </summary>
        public PrizeData Data
        {
            get;
            protected set;
        }

        #endregion

        #region UnityMethods


        #endregion

        #region Logic Methods

        public void SetPrize(PrizeData inData)
        {
            Data = inData;
            // Reset must run before the kind-specific code so a reused icon does not keep a name,
            // fragment frame or level-up marker from the previous prize.
            Reset();

            int iKind = (int)inData.eKind;

            // 等級
            UIHelper.SetEnum(EnumTypeBg, iKind);

            switch (inData.eKind)
            {
                case E_OwnerKind.Character:
                    ShowCharacter(inData);
                    break;
                case E_OwnerKind.Equip:
                    // Equip info comes from the prize ID alone, and the property icon shows the
                    // equip's Property value.
                    unitEquip unitEquip = new unitEquip();
                    unitEquip.Equip_SetInfo(inData.ID);
                    PrizeGeneralIcon.Refresh(unitEquip);

                    // 屬性
                    UIHelper.SetActive(PropertyIcon, true);
                    UIHelper.SetEnum(PropertyIcon, (int)unitEquip.Property);
                    break;
                case E_OwnerKind.Item:
                    // Item, material and shop item units carry the prize count into GeneralIcon
                    // and hide the property icon.
                    unitItem unitItem = new unitItem();
                    unitItem.Item_SetInfo(inData.ID);
                    unitItem.OwnerCount = inData.Count;
                    PrizeGeneralIcon.Refresh(unitItem);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
                case E_OwnerKind.Material:
                    unitMaterial unitMaterial = new unitMaterial();
                    unitMaterial.Material_SetInfo(inData.ID);
                    unitMaterial.Count = inData.Count;
                    PrizeGeneralIcon.Refresh(unitMaterial);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
                case E_OwnerKind.ShopItem:
                    unitShopItem unitShopItem = new unitShopItem();
                    unitShopItem.SetInfo(inData.ID);
                    unitShopItem.Count = inData.Count;
                    PrizeGeneralIcon.Refresh(unitShopItem);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
                case E_OwnerKind.MixList:
                    ShowMixItem(inData);
                    break;

                case E_OwnerKind.Exp:
                    ShowExp(inData);
                    break;

                case E_OwnerKind.CharacterFragment:
                    ShowCharacterFragment(inData);
                    break;

                case E_OwnerKind.None:
                default:
                    // Kinds without their own branch show only the count plus the text and icon
                    // enums for that kind.
                    UIHelper.SetText(Count, inData.Count.ToString());
                    UIHelper.SetEnum(EnumTypeText, iKind);
                    UIHelper.SetEnum(EnumTypeIcon, iKind);

                    UIHelper.SetActive(PropertyIcon, false);
                    break;
            }

            // Runs after every branch and overrides counts they set. A fragment or exp prize with
            // Count 1 shows no number, even when ShowExp wrote TotalExpDiff.
            if (inData.Count <= 1) {
                UIHelper.SetText(Count, string.Empty);
            }
        }

        /// <summary>
        /// Returns the shared widgets to a neutral state: empty name and count, count and prize
        /// image visible, no stars, no exp, level-up or fragment markers, and the fragment mask
        /// disabled.
        /// </summary>
        void Reset() {
            UIHelper.SetText(Name, string.Empty);
            UIHelper.SetText(Count, string.Empty);
            UIHelper.SetActive(Count, true);
            UIHelper.SetStar(PrizeStar, 0);
            UIHelper.SetActive(PrizeImage, true);
            UIHelper.SetActive(ImageExpUp, false);
            UIHelper.SetActive(ImageLevelUp, false);
            UIHelper.SetActive(TextLevelUp, false);
            UIHelper.SetActive(FragmentFrame, false);
            UIHelper.SetEnable(FragmentMask, false);
        }

        public void ShowCharacterFragment(PrizeData inData) {
            baseCharacter unit = ManagerData.GameData.GetCharacter(inData.ID);
            ManagerBundle.GameBundle.GetSpriteAsync(unit.IconID, E_BundleKind.Icon_Characters, PrizeImage);

            // The name comes from a localized format, FragmentNameKey or the default
            // "FragmentName", with the character name as {0}. The frame enum follows the
            // character's JoinType.
            string s_FragmentNameKey = string.IsNullOrEmpty(FragmentNameKey) ? "FragmentName" : FragmentNameKey;
            string iName = string.Format(LocalizeManager.Instance.GetMessage(s_FragmentNameKey), unit.Name);
            UIHelper.SetText(Name, iName);

            UIHelper.SetActive(PropertyIcon, false);
            UIHelper.SetEnum(FragmentFrame, (int)unit.JoinType);
            UIHelper.SetActive(FragmentFrame, true);
            UIHelper.SetEnable(FragmentMask, true);

            UIHelper.SetText(Count, inData.Count.ToString());
        }

        public void ShowCharacter(PrizeData inData) {
            baseCharacter unit = ManagerData.GameData.GetCharacter(inData.ID);
            ManagerBundle.GameBundle.GetSpriteAsync(unit.IconID, E_BundleKind.Icon_Characters, PrizeImage);
            UIHelper.SetText(Name, unit.Name);

            UIHelper.SetActive(PropertyIcon, false);
        }

        public void ShowMixItem(PrizeData inData) {
            baseMix unitMix = ManagerData.GameData.GetMix(inData.ID);
            // A mix prize is shown as the item its gift produces. The mix's GiftID picks the item
            // whose icon and name are used, with the name wrapped in the MixItemNameKey format or
            // "MixItemName".
            int iItemID = unitMix.Gift.GiftID;
            baseItem unitItem = ManagerData.GameData.GetItem(iItemID);
            ManagerBundle.GameBundle.GetSpriteAsync(unitItem.IconID, E_BundleKind.Icon_Items, PrizeImage);

            string s_MixItemNameKey = string.IsNullOrEmpty(MixItemNameKey) ? "MixItemName" : MixItemNameKey;
            string iName = string.Format(LocalizeManager.Instance.GetMessage(s_MixItemNameKey), unitItem.Name);
            UIHelper.SetText(Name, iName);

            UIHelper.SetActive(PropertyIcon, false);
        }

        public void ShowExp(PrizeData inData) {
            baseCharacter unit = ManagerData.GameData.GetCharacter(inData.ID);
            // A null CharacterExp counts as no level-up.
            bool isLevelUp = inData.CharacterExp != null && inData.CharacterExp.IsLevelUp;
            ManagerBundle.GameBundle.GetSpriteAsync(unit.IconID, E_BundleKind.Icon_Characters, PrizeImage);
            UIHelper.SetActive(ImageLevelUp, isLevelUp);
            UIHelper.SetActive(TextLevelUp, isLevelUp);
            UIHelper.SetActive(ImageExpUp, !isLevelUp);
            // A level-up shows the level-up image and "+LevelDiff", e.g. LevelDiff 2 gives "+2".
            // Otherwise the exp-up image shows with the gained exp, or with Count when
            // CharacterExp is null.
            if (isLevelUp)
            {
                UIHelper.SetText(TextLevelUp, "+" + inData.CharacterExp.LevelDiff);
            } else {
                // 如果scrollgiftpanel[只有OTHER個的]暫時改顯示獲得exp的治
                UIHelper.SetText(Count, inData.CharacterExp == null ? inData.Count.ToString() : inData.CharacterExp.TotalExpDiff.ToString());
            }
            UIHelper.SetText(Name, unit.Name);
            UIHelper.SetActive(PropertyIcon, false);
        }
        #endregion
    }
}
