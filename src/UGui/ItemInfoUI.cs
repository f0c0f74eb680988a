/*
 * Fills an item detail view from a unit item: icon, name, description, level, stars, property icon
 * and a skill kind label. The level-up button is shown only below max level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class ItemInfoUI : MonoBehaviour
	{
		public Image ImageIcon;
		public EnumIcon PropertyIcon;
		public Text TextName;

		public Text LabelLevel;
		public Text LabelProperty;
		public Text LabelHP;
		public Text LabelAtk;		
		public Text LabelDef;

		public LevelUI LevelUi;
		public Text TextLevel;
		public Text TextHP;
		public Text TextAtk;		
		public Text TextDef;

		public Text TextDesc;
		public StarUI StarUi;
		public Button ButtonLevelUp;

		public unitItem Data { get; protected set; }

		public void Refresh(unitItem inItem)
		{
			Data = inItem;
			bool active = Data != null;
			RefreshVisible(active);
			// A null item hides only the icon, property icon, name, description and stars; the
			// level display, level-up button and labels keep their previous state.
			if (!active)
				return;

			ManagerBundle.GameBundle.GetSpriteAsync(Data.Picture, E_BundleKind.Items, ImageIcon);

			UIHelper.SetText(TextName, Data.Name);
			UIHelper.SetText(TextDesc, Data.Description);

			UIHelper.SetLevel(LevelUi, inItem.Level, inItem.MaxLevel);
			UIHelper.SetActive(ButtonLevelUp, !inItem.IsMaxLevel);
			UIHelper.SetEnum(PropertyIcon, (int)Data.Property);
			if (StarUi != null)
				StarUi.SetStar(Data.Star);
			// The localized label key is picked by IsAttackTypeIcon: key 0 when true, key 1
			// otherwise.
			UIHelper.SetText(LabelProperty,
				Data.IsAttackTypeIcon ? LocalizeManager.Instance.GetMessage("SkillBaseKind_0") : LocalizeManager.Instance.GetMessage("SkillBaseKind_1"));
		}

		private void RefreshVisible(bool inOnOff)
		{
			UIHelper.SetActive(ImageIcon, inOnOff);
			UIHelper.SetActive(PropertyIcon, inOnOff);
			UIHelper.SetActive(TextName, inOnOff);
			UIHelper.SetActive(TextDesc, inOnOff);
			UIHelper.SetActive(StarUi, inOnOff);
		}
	}
}
