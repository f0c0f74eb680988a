/*
 * Shows one raid battle entry. Refresh clears the widget, stores the network data, and looks up
 * the raid event and boss in game data by their ids. It goes on to the countdown only when both
 * are found. The countdown root stays visible while the data reports seconds left, and a timer is
 * set up when the end time is still ahead.
 */
using UnityEngine;
using Util;
using UGui;
using UnityEngine.UI;

public class RaidBattleUI : MonoBehaviour
{
    public baseRaidEvent RaidEvent { get; protected set; }
    public baseRaidBoss RaidBoss { get; protected set; }
    public ZalviMex.NetworkData.RaidBattleData Data { get; protected set; }

    public Image ImageBattle;
    public Button ButtonUi;
    public Button ButtonGoBattle;
    public Button ButtonGetReward;

    /// <summary>
    /// Reads and writes the active state of FocusObject, so reading it reflects whatever last set
    /// that object.
    /// </summary>
    public bool Focus
    {
        get { return UGui.UIHelper.GetActive(FocusObject); }
        set { UGui.UIHelper.SetActive(FocusObject, value); }
    }

    public GameObject FocusObject;

    public Text TextName;
    public Text TextPlayers;
    public Text TextFinder;
    public RaidBossHpUI HpUi;

    public GameObject CountdownRoot;
    public TimerUI TimerUi;

    public void Refresh(ZalviMex.NetworkData.RaidBattleData inData)
    {
        // Resetting first means null data or an unknown event or boss leaves the entry blank
        // instead of showing stale values.
        HideAll();

        this.Data = inData;
        if (this.Data == null)
        {
            return;
        }

        RaidEvent = ManagerData.GameData.GetRaidEvent(Data.RaidEventId);
        RaidBoss = ManagerData.GameData.GetRaidBoss(Data.RaidBossId);

        if (RaidEvent == null || RaidBoss == null)
        {
            return;
        }

        RefreshCountdown();

        var endTime = Data.GetEndTime();
        if (DateTimeHelper.DateTimeNow < endTime)
        {
            // Hands RefreshCountdown to the timer as its callback; RefreshCountdown reads Data
            // directly, so it relies on Refresh having stored non-null data. If the end time has
            // already passed, no timer is set.
            TimerUi.SetCountdownDateTime(endTime, RefreshCountdown);
        }
    }

    public void HideAll()
    {
        UIHelper.SetActive(CountdownRoot, false);
        UIHelper.SetActive(ButtonGoBattle, false);
        UIHelper.SetActive(ButtonGetReward, false);
        UIHelper.SetActive(HpUi, false);

        UIHelper.SetText(TextName,      string.Empty);
        UIHelper.SetText(TextPlayers,   "0");
        UIHelper.SetText(TextFinder,    string.Empty);
    }

    public void RefreshCountdown()
    {
        UIHelper.SetActive(CountdownRoot, Data.GetLeftSeconds() > 0);
    }
}
