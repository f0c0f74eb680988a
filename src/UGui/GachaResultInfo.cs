/*
 * Fills one gacha result entry from a JSON array: element 0 is the owner kind, element 1 the
 * record id, element 2 the count and element 3 the star value. The kind image and stars are always
 * set first. Then, for equipment, items and materials only, the matching game-data record supplies
 * the background enum, the asynchronously loaded icon, the name and the count label. Other kinds
 * stop after the kind image and stars.
 */
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class GachaResultInfo : MonoBehaviour
    {
        public EnumIcon GachaResultInfoBG;
        public EnumIcon GachaResultKindImage;
        public Image GachaResulticon;
        public Text GachaResultInfoNameText;
        public Text GachaResultInfoCountText;
        public StarUI StarUi;


        /// <summary>
        /// Expects at least four elements in resultinfo. The same integer at index 0 drives both
        /// the kind image and the switch below.
        /// </summary>
        public void RefreshGachaData(JSONObject resultinfo)
        {
            UIHelper.SetEnum(GachaResultKindImage, resultinfo[0].IntNum);
            StarUi.SetStar(resultinfo[3].IntNum);

            E_OwnerKind ownerkind = (E_OwnerKind)resultinfo[0].IntNum;
            switch (ownerkind)
            {
                case E_OwnerKind.Equip:
                    var tmpEquip = ManagerData.GameData.GetEquip(resultinfo[1].IntNum);
                    // A record ID of 0 is treated as not found. The background, icon, name and
                    // count then keep whatever they held before, which matters when this component
                    // is reused.
                    if (tmpEquip.ID != 0)
                    {
                        // The record's Property value picks the background variant through the
                        // enum icon.
                        UIHelper.SetEnum(GachaResultInfoBG, (int)tmpEquip.Property);
                        ManagerBundle.GameBundle.GetSpriteAsync(tmpEquip.IconID, E_BundleKind.Icon_Equips, GachaResulticon);
                        GachaResultInfoNameText.text = tmpEquip.Name;
                        var count = resultinfo[2].IntNum;
                        // A count of 1 or less hides the label; a count of 5 shows "X5".
                        if (count <= 1)
                        {
                            UIHelper.SetActive(GachaResultInfoCountText, false);
                        }
                        else
                        {
                            UIHelper.SetActive(GachaResultInfoCountText, true);
                            GachaResultInfoCountText.text = "X" + count.ToString();
                        }
                    }
                    break;
                case E_OwnerKind.Item:
                    var tmpItem = ManagerData.GameData.GetItem(resultinfo[1].IntNum);
                    // Same steps as the equipment case, but the icon comes from the item icon
                    // bundle.
                    if (tmpItem.ID != 0)
                    {
                        UIHelper.SetEnum(GachaResultInfoBG, (int)tmpItem.Property);
                        ManagerBundle.GameBundle.GetSpriteAsync(tmpItem.IconID, E_BundleKind.Icon_Items, GachaResulticon);
                        GachaResultInfoNameText.text = tmpItem.Name;
                        var count = resultinfo[2].IntNum;
                        if (count <= 1)
                        {
                            UIHelper.SetActive(GachaResultInfoCountText, false);
                        }
                        else
                        {
                            UIHelper.SetActive(GachaResultInfoCountText, true);
                            GachaResultInfoCountText.text = "X" + count.ToString();
                        }
                    }
                    break;
                case E_OwnerKind.Material:
                    // Same steps again, with material records and the material icon bundle.
                    var tmpMaterial = ManagerData.GameData.GetMaterial(resultinfo[1].IntNum);
                    if (tmpMaterial.ID != 0)
                    {
                        UIHelper.SetEnum(GachaResultInfoBG, (int)tmpMaterial.Property);
                        ManagerBundle.GameBundle.GetSpriteAsync(tmpMaterial.IconID, E_BundleKind.Icon_Materials, GachaResulticon);
                        GachaResultInfoNameText.text = tmpMaterial.Name;
                        var count = resultinfo[2].IntNum;
                        if (count <= 1)
                        {
                            UIHelper.SetActive(GachaResultInfoCountText, false);
                        }
                        else
                        {
                            UIHelper.SetActive(GachaResultInfoCountText, true);
                            GachaResultInfoCountText.text = "X" + count.ToString();
                        }
                    }
                    break;          
            }
        }
    }
}
