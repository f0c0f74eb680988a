/*
 * Shows one despatch member by character data id: when the player owns that character, its
 * property icon, optional up label and portrait are shown; otherwise the property icon is set to 0
 * and the portrait and label are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui
{
    public class DespatchMemberIcon : MonoBehaviour
    {
        public int CharID;

        public Image CharacterImage;

        public EnumIcon EnumProperty;

        public Text UpText;

        /// <summary>
        /// 更新派遣隊員的顯示
        /// </summary>
        /// <param name="inID">派遣隊員</param>
        public void Refresh(int inID, bool bUp = false)
        {
            CharID = inID;

            // An id the player does not own takes the empty branch, so no sprite load is started.
            unitCharacter character = ManagerSave.Player.Characters.Find(x => x.DataID == inID);

            if (character == null)
            {
                UIHelper.SetEnum(EnumProperty, 0);

                UIHelper.SetActive(UpText, false);
            }
            else
            {
                UIHelper.SetEnum(EnumProperty, (int)character.Property);

                UIHelper.SetActive(UpText, bUp);

                ManagerBundle.GameBundle.GetSpriteAsync(
                    character.Info.IconID,
                    E_BundleKind.Icon_Characters,
                    CharacterImage);
            }

            UIHelper.SetActive(CharacterImage, !(character == null));
        }
    }
}
