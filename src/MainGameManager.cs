/*
 * On scene start, shows the loading panel with the enter-scene settings and refreshes an open
 * InspectPanel. If the Main tutorial is unfinished, it starts that tutorial and returns, skipping
 * the daily reward and announcement checks.
 */
using UGui;
using UnityEngine;
using Util;

/// <summary>
/// 主畫面(tsMainGame)的場景控制：進場轉場、更新資訊列，之後是新手教學，或每日登入獎勵與公告
/// </summary>
public class MainGameManager : MonoBehaviour
{
    void Start()
    {
        LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        panel.Refresh(LoadingParam.EnterSceneParam);

        InspectPanel inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
        if (inspect != null)
            inspect.Refresh(false);

        TutorialManager tutorial = FrameworkManager.GetFramework<TutorialManager>();
        if (!tutorial.IsTutorialFinished(E_TutorialFlag.Main))
        {
            tutorial.StartTutorial(E_TutorialFlag.Main);
            return;
        }
        ManagerInfo.CheckOpenDailyRewardPanel();
        ManagerInfo.CheckAnnouncePanel();
    }
}
