/*
 * Panel listing general achievements. Refresh takes each achievement from game data and uses the
 * player's saved record when present, or a fresh record built from the data. It skips entries
 * whose prerequisite is missing or unfinished, fills one row per remaining entry and sorts rows by
 * SortOrder descending. Claiming a reward through a row reruns Refresh once the claim completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UGui
{
	public class AchievementInfoPanel : BaseUiPanel {
		public const string Name = "UGuiPrefabs/AchievementInfoPanel";

		public GridLayoutGroup AchievementPageContainer;
		public AchievementInfo AchievementPrefab;
		public List<AchievementInfo> AchievementInfos;
		public ScrollRect AchievementScrollRect;

		public void Refresh()
		{
			List<baseAchievement> list = ManagerData.GameData.GetGeneralAchievement();
			List<unitAchievement> msgList = new List<unitAchievement>();
			for (int i = 0; i < list.Count; ++i)
			{
				baseAchievement remoteFlagData = list[i];

				unitAchievement data = ManagerSave.Flags.GetAchievement(remoteFlagData.ID);
				if (data == null)
				{
					data = new unitAchievement();
					data.SetData(remoteFlagData);
				}

				// A prerequisite counts as met only when its saved record exists with Status 1 or
				// more. For example, a prerequisite at Status 0 keeps this achievement hidden.
				if (data.RequestPreAchievementID > 0)
				{
					var preAchievement = ManagerSave.Flags.GetAchievement(data.RequestPreAchievementID);
					if (preAchievement == null)
						continue;
					if (preAchievement.Status < 1)
						continue;
				}

				msgList.Add(data);
			}

			int count = msgList.Count;
			AchievementInfos = AchievementPageContainer.gameObject.GetComponentsInChildren<AchievementInfo>(AchievementPrefab, count);
			// With no entries the refresh loop is skipped, though the sort below still runs.
			if (count > 0)
			{
				for (int i = 0; i < AchievementInfos.Count; ++i)
					AchievementInfos[i].RefreshInfo(msgList[i]);
			}

			SortOption _sortOption = new SortOption();
			_sortOption.FieldNames = new string[1] { "SortOrder" };
			AchievementPageContainer.gameObject.SortChilds<AchievementInfo, unitAchievement>(_sortOption, ESortDirection.Desc, false);
		}

		public void OnGotAchievementButtonClick(AchievementInfo achievementinfo)
		{
			// Unity object truth test: false for a null or destroyed row.
			if (achievementinfo)
			{
				UIAudioHelper.Play(eAudioType.Enter);
				achievementinfo.GetAchiGift(()=>{
					Refresh();
				});
			}
		}

		public void OnCloseButtonClicked()
		{
			ClosePanel();
		}
	}
}
