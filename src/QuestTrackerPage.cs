/*
 * Shows the missions of one kind as a list of tracker rows. It fetches the missions from the save
 * flags and gets as many row components as there are missions from the container. Each row is
 * filled by its position in that list, an empty-state text shows when there are no missions, and
 * the rows are then sorted by Finished and ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UGui;

public class QuestTrackerPage : MonoBehaviour
{
    public GridLayoutGroup QuestTrackerPageContainer;
    public UGui.GeneralQuestTackerInfo QuestTrackerInfoPrefab;
    public List<UGui.GeneralQuestTackerInfo> QuestTackerInfos;

    public ScrollRect QuestTackerInfoScrollRect;
    public Text EmptyInfoText;

    public void Refresh(int missionkind)
    {
        List<unitMission> data = new List<unitMission>();
        ManagerSave.Flags.GetMissionByKind(missionkind, ref data);

        int Count = data.Count;

        // The rows are filled by index into data, so the returned list must not hold more entries
        // than the mission count passed in.
        QuestTackerInfos = QuestTrackerPageContainer.gameObject.GetComponentsInChildren<UGui.GeneralQuestTackerInfo>(QuestTrackerInfoPrefab, Count);

        if (Count > 0)
        {
            for (var i = 0; i < QuestTackerInfos.Count; i++)
            {
                QuestTackerInfos[i].RefreshGeneralQuestTackerInfo(data[i].ID);
            }
        }

        // The empty-state text shows only when the fetch returned zero missions.
        UIHelper.SetActive(EmptyInfoText, Count > 0 ? false : true);

        var sortOption = new SortOption()
        {
            FieldNames = new string[] { "Finished", "ID" }
        };

        // Sorting runs after every row is filled, so it orders the rows by their new data. Rows
        // sort ascending by Finished, and rows with equal Finished values sort by ID.
        QuestTrackerPageContainer.gameObject.SortChilds<UGui.GeneralQuestTackerInfo, unitMission>(sortOption, ESortDirection.Asc);
    }

}
