/*
 * Shows an equipment's icon, name, level, final HP/attack/defence, description, property and
 * stars. Refresh with null hides all these widgets and labels. With data, it shows them and fills
 * each one from the equipment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class EquipInfoUI : MonoBehaviour
	{
		public Image ImageIcon;
		public EnumIcon PropertyIcon;
		public Text TextName;
		public Text LabelLevel;
		public Text LabelProperty;
		public Text LabelHP;
		public Text LabelAtk;
		public Text LabelDef;
		public Text TextLevel;
		public Text TextHP;
		public Text TextAtk;
		public Text TextDef;
		public Text TextDesc;
		public StarUI StarUi;

		public unitEquip Data { get; protected set; }

		public void Refresh(unitEquip inEquip)
		{
			Data = inEquip;

			var isValid = Data != null;

			// Visibility is set before the early return, so a null refresh hides whatever an
			// earlier refresh showed.
			RefreshVisible(isValid);

			if (!isValid)
				return;

			ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Equips, ImageIcon, true);

			UIHelper.SetText(TextName, Data.Name);
			// Level is shown against its cap, for example "3/10".
			UIHelper.SetText(TextLevel, Data.Level + "/" + Data.MaxLevel);
			UIHelper.SetText(TextHP, Data.FinalHP.ToString());
			UIHelper.SetText(TextAtk, Data.FinalAtk.ToString());
			UIHelper.SetText(TextDef, Data.FinalDef.ToString());
			UIHelper.SetText(TextDesc, Data.Description);
			UIHelper.SetEnum(PropertyIcon, (int)Data.Property);

			if (StarUi != null)
				StarUi.SetStar(Data.Star);
		}

		/// <summary>
		/// Switches every widget in one place. A new field must be added here as well as in Refresh
		/// so that it is hidden for null data.
		/// </summary>
		private void RefreshVisible(bool inOnOff)
		{
			UIHelper.SetActive(ImageIcon, inOnOff);
			UIHelper.SetActive(PropertyIcon, inOnOff);
			UIHelper.SetActive(TextName, inOnOff);
			UIHelper.SetActive(LabelLevel, inOnOff);
			UIHelper.SetActive(LabelProperty, inOnOff);
			UIHelper.SetActive(LabelHP, inOnOff);
			UIHelper.SetActive(LabelAtk, inOnOff);
			UIHelper.SetActive(LabelDef, inOnOff);
			UIHelper.SetActive(TextLevel, inOnOff);
			UIHelper.SetActive(TextHP, inOnOff);
			UIHelper.SetActive(TextAtk, inOnOff);
			UIHelper.SetActive(TextDef, inOnOff);
			UIHelper.SetActive(TextDesc, inOnOff);
			UIHelper.SetActive(StarUi, inOnOff);
		}
	}
}
