/*
 * Displays a level as a number, optionally followed by a slash and the maximum, or as Max once the
 * level reaches a positive maximum.
 */
namespace UGui
{
	using UnityEngine;
	using UnityEngine.UI;

	public class LevelUI : MonoBehaviour
	{
		public Text LabelLv;
		public Text TextLevel;
		public Text LabelSlash;
		public Text TextMaxLevel;
		public bool MaxLevelUseForceColor;

		public void Refresh(int inLevel, int inMaxLevel = 0)
		{
			// For example, Refresh(5, 10) shows 5 / 10, and Refresh(10, 10) shows Max with the
			// force colour set by MaxLevelUseForceColor. Refresh(3) shows only 3.
			if (inMaxLevel > 0 && inLevel >= inMaxLevel)
			{
				UIHelper.SetActive(LabelSlash, false);
				UIHelper.SetActive(TextMaxLevel, false);
				UIHelper.SetText(TextLevel, "Max");
				UIHelper.SetForceColor(LabelLv, MaxLevelUseForceColor);
				UIHelper.SetForceColor(TextLevel, MaxLevelUseForceColor);
			}
			else
			{
				UIHelper.SetActive(LabelSlash, inMaxLevel > 0);
				UIHelper.SetActive(TextMaxLevel, inMaxLevel > 0);
				UIHelper.SetText(TextLevel, inLevel.ToString());			
				UIHelper.SetText(TextMaxLevel, inMaxLevel.ToString());
				UIHelper.SetForceColor(LabelLv, false);
				UIHelper.SetForceColor(TextLevel, false);
			}
		}
	}
}
