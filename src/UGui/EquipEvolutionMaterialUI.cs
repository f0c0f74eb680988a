/*
 * Shows one evolution material with its icon, name, star count and a needed/owned count. Items and
 * materials are looked up in their own tables and icon bundles. Any other gift kind hides every
 * widget and returns early.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class EquipEvolutionMaterialUI : MonoBehaviour
	{
		public Image ImageIcon;
		public Text TextName;
		public Text TextCount;
		public StarUI StarUi;
		
		public baseGift Data;

		public void Refresh(baseGift inData)
		{
			Data = inData;

			var ownCount = Data.OwnerCount;
			var giftCount = Data.GiftCount;
			var star = 0;
			var value = string.Empty;

			// All widgets are switched on first, because the default case may have hidden them on
			// an earlier Refresh.
			UIHelper.SetActive(ImageIcon, true);
			UIHelper.SetActive(TextCount, true);
			UIHelper.SetActive(StarUi, true);
			UIHelper.SetActive(TextName, true);

			switch (Data.GiftKind)
			{
				case E_OwnerKind.Item:
					{
						var info = ManagerData.GameData.GetItem(Data.GiftID);
						star = info.Star;
						value = info.Name;
						ManagerBundle.GameBundle.GetSpriteAsync(info.IconID, E_BundleKind.Icon_Items, ImageIcon, true);
					}
					break;
				case E_OwnerKind.Material:
					{
						var info = ManagerData.GameData.GetMaterial(Data.GiftID);
						star = info.Star;
						value = info.Name;
						ManagerBundle.GameBundle.GetSpriteAsync(info.IconID, E_BundleKind.Icon_Materials, ImageIcon, true);
					}
					break;
				default:
					UIHelper.SetActive(ImageIcon, false);
					UIHelper.SetActive(TextCount, false);
					UIHelper.SetActive(StarUi, false);
					UIHelper.SetActive(TextName, false);
					return;
			}

			// The count is red when more are needed than owned and green otherwise. For example,
			// needing 3 with 5 owned gives a green "3" followed by "/5".
			var color = ZalviMex.ColorSetting.Instance.GetTextColor(giftCount > ownCount ? "TextRed" : "TextGreen");
			var strHex = ZalviMex.ColorSetting.ColorToHex(color);

			UIHelper.SetText(TextName, value);
			UIHelper.SetText(TextCount, "<color=#" + strHex + ">" + giftCount + "</color>/" + ownCount);

			if (StarUi != null)
				StarUi.SetStar(star);
		}
	}
}
