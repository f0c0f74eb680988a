/*
 * Raid event panel that, on Refresh, binds to the currently active raid event. It then shows
 * either the ticket counter or the biscuit counter, depending on whether the event has a ticket.
 * The battle click handlers receive the RaidBattleUI that was clicked.
 */
using UnityEngine;
using Util;
using UGui;
using ZalviMex;
using UnityEngine.UI;

public class RaidEventPanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/RaidEventPanel";

    public RaidBattleUI RaidBattlePrefab;
    public GridLayoutGroup RaidBattleContainer;

    public RaidBattleUI FocusUi { get; protected set; }

    public baseRaidEvent RaidEvent { get; protected set; }

    public BiscuitUI BiscuitUi;

    public TicketUI TicketUi;

    public void Refresh()
    {
        this.RaidEvent = FrameworkManager.GetFramework<RaidEventManager>().GetActiveEvent();

        // Opening with no active event is logged as an error, and the panel closes itself.
        if (RaidEvent == null)
        {
            Debug.LogError("Open RaidEventPanel,but no active RaidEvent!!!");
            ClosePanel();
            return;
        }

        // A positive TicketId selects the ticket counter, refreshed with that id and 0; zero or a
        // negative id falls back to the biscuit counter.
        if (RaidEvent.TicketId > 0)
        {
            UIHelper.SetActive(BiscuitUi, false);
            UIHelper.SetActive(TicketUi, true);
            TicketUi.Refresh(this.RaidEvent.TicketId, 0);
        }
        else
        {
            UIHelper.SetActive(BiscuitUi, true);
            UIHelper.SetActive(TicketUi, false);
        }           
    }

    public void OnRaidBattleUiClicked(RaidBattleUI inRaidBattle)
    {

    }

    public void OnButtonGoBattleClicked(RaidBattleUI inRaidBattle)
    {

    }

    public void OnButtonGetRewardClicked(RaidBattleUI inRaidBattle)
    {
    }

    public void OnButtonCloseCliced()
    {
        ClosePanel();
    }
}
