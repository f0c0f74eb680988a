/*
 * Shows one prerequisite's name in green when learned, white when learnable and red otherwise. A
 * null argument hides the slot, so the panel can keep a fixed number of slots.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
	public class RecipePreSkill:MonoBehaviour
	{
		public Image		ImageBg;
		public Text			TextName;

		public void Refresh(RecipeData inPreSkillData)
		{
			var hasData = (inPreSkillData != null);
			ImageBg.SetActive(hasData);
			TextName.SetActive(hasData);
			if(!hasData){return;}

			TextName.SetText(inPreSkillData.ItemData.Name);
			Color color;
			if(inPreSkillData.Learned)
			{
				color = ColorSetting.Instance.GetTextColor("TextGreen");
			}
			else if(inPreSkillData.CheckCanLearn())
			{
				color = ColorSetting.Instance.GetTextColor("TextWhite");
			}
			else
			{
				color = ColorSetting.Instance.GetTextColor("TextRed");
			}
			TextName.SetColor(color);
			ImageBg.SetColor(color);
		}
	}
}
