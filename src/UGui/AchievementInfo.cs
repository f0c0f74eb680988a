/*
 * Achievement list row that extends the daily row with achievement and level icons, which are set
 * as their sprites load. It shows the progress slider while Status is 0 and the claim button while
 * Status is 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class AchievementInfo : DailyInfo {

		public Image AchievementIcon;
		public Image LevelIcon;

		public override void RefreshInfo(unitAchievement inAchievement)
		{
			base.RefreshInfo(inAchievement);

			inAchievement.LoadIconSprite(inSprite => {
				if (inSprite != null)
					UIHelper.SetSprite(AchievementIcon, inSprite);
			});

			inAchievement.LoadLevelSprite(inSprite => {
				if(inSprite != null)
					UIHelper.SetSprite(LevelIcon, inSprite);			
			});

			UIHelper.SetActive(SliderStep, inAchievement.Status == 0);
			UIHelper.SetActive(GotAchievementButton, inAchievement.Status == 1);
		}
	}
}
