/*
 * Fills one avatar slot from an AvatarSetting. It sets a leader badge and shows the character icon
 * when the ID is positive or a placeholder when it is 0. For a positive ID it also shows an
 * element icon from the equip whose id the setting holds.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class AvatarSettingIcon : MonoBehaviour
    {
        public CharacterIcon CharacterObject;
        public EnumIcon PropertyIcon;
        public GameObject NoneObject;
        public GameObject LeaderIcon;

        public AvatarSetting Data;

        //----------------------------------------

        //Method
        public void Refresh(AvatarSetting inAvatar, bool bLeader)
        {
            Data = inAvatar;

            UIHelper.SetActive(LeaderIcon, bLeader);

            // An ID below 0 would hide both the character icon and the placeholder.
            UIHelper.SetActive(CharacterObject, Data.ID > 0);
            UIHelper.SetActive(NoneObject, Data.ID == 0);

            if (inAvatar.ID > 0)
            {
                CharacterObject.Refresh(Data.NewUnitCharacter);

                var equip = ManagerData.GameData.GetEquip(inAvatar.EquipID);
                // A disabled equip shows E_Property.None instead of its property.
                PropertyIcon.SetImage((int)(equip.Enable ? equip.Property : E_Property.None));
            }
        }
    }
}
