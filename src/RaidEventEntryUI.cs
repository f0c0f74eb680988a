/*
 * Entry button to the raid panel, visible only after the EditTeam tutorial step is finished and a
 * raid event is active; clicking it opens the panel and then refreshes it.
 */
using UnityEngine;
using Util;
using UGui;

public class RaidEventEntryUI : MonoBehaviour
{
    public void Refresh()
    {
        var tutorial = FrameworkManager.GetFramework<TutorialManager>();
        var raid = FrameworkManager.GetFramework<RaidEventManager>();
        UGui.UIHelper.SetActive(this, tutorial.IsTutorialFinished(E_TutorialFlag.EditTeam) && raid.IsActive());
    }

    public void OnButtonClicked()
    {
        var panel = UGui.CanvasControl.Instance.ShowPanel<RaidEventPanel>(RaidEventPanel.Name);
        panel.Refresh();
    }
}
