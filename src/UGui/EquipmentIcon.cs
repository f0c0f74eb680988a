/*
 * Shows one equipment item in a tile: element icon, image, level, name, description and stars.
 * Refresh stores the data and turns all of these parts on or off together. Equiped and Selected
 * have no backing field; they read and write whether their marker object is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipmentIcon : MonoBehaviour
    {
        public EnumIcon PropertyIcon;
        public Image ImageEquip;
        public Text TextLevel;
        public Text TextName;
        public Text TextDesc;
        public StarUI StarUi;
        public Image ImageSelected;
        public GameObject EquipedObject;

        #region Property

        public bool Equiped
        {
            get
            {
                return UIHelper.GetActive(EquipedObject);
            }
            set
            {
                UIHelper.SetActive(EquipedObject, value);
            }
        }

        public bool Selected
        {
            get
            {
                return UIHelper.GetActive(ImageSelected);
            }
            set
            {
                UIHelper.SetActive(ImageSelected, value);
            }
        }

        public unitEquip Data { get; protected set; }

        #endregion

        public void Refresh(unitEquip inData)
        {
            Data = inData;

            // A DataID of 0 counts as empty, the same as null. Because ImageSelected follows
            // hasData, Selected reads true after filling until a caller sets it. EquipedObject is
            // never changed here.
            bool hasData = Data != null && Data.DataID != 0;
            UIHelper.SetActive(PropertyIcon, hasData);
            UIHelper.SetActive(ImageEquip, hasData);
            UIHelper.SetActive(TextLevel, hasData);
            UIHelper.SetActive(TextName, hasData);
            UIHelper.SetActive(TextDesc, hasData);
            UIHelper.SetActive(ImageSelected, hasData);
            UIHelper.SetActive(StarUi, hasData);
            if (!hasData)
            {
                return;
            }

            UIHelper.SetEnum(PropertyIcon, (int)Data.Property);
            UIHelper.SetText(TextLevel, "Lv." + Data.Level);
            UIHelper.SetText(TextName, Data.Name);
            UIHelper.SetText(TextDesc, Data.Description);
            StarUi.SetStar(Data.Star);
            ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Equips, ImageEquip, true);
        }
    }
}
