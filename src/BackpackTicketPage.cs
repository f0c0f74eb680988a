/*
 * Shows the player's lottery-use tickets as gacha-style icons and lets the focused one be spent.
 * Refresh filters a copy of the saved ticket list, builds the icons through its own Refresh<T>
 * override, hides sorting and wires the function button to OnButtonUseClicked. A successful use
 * request opens the gacha result panel, and closing that panel runs Refresh again so used-up
 * tickets drop out.
 */
using System.Collections.Generic;
using UGui;
using ZalviMex.NetworkData;

public class BackpackTicketPage : UGui.BaseBackpackPage
{
    public List<unitTicket> Tickets;

    #region Override BaseBackpackPage

    protected override void Refresh<T>(List<T> inSources)
    {
        if (inSources == null)
            Icons = IconContainer.gameObject.GetComponentsInChildren<UGui.GeneralIcon>(IconPrefab, 0);
        else
        {
            Icons = IconContainer.gameObject.GetComponentsInChildren<UGui.GeneralIcon>(IconPrefab, inSources.Count);
            for (int i = 0; i < inSources.Count; i++)
            {
                UGui.GeneralIcon icon = Icons[i];
                T source = inSources[i];

                // Gacha is used here where the base page uses Normal, so ticket icons are drawn in
                // their gacha style.
                icon.UseCase = UGui.GeneralIcon.EUseCase.Gacha;
                icon.Refresh(source);

                icon.ButtonIcon.onClick.RemoveAllListeners();
                icon.ButtonIcon.onClick.AddListener(() => { SetFocusIcon(icon); });
                icon.Selected = false;
                icon.Focus = false;
                icon.name = "Icon_" + typeof(T).Name + "_" + i;
                icon.ReSort(PanelCanvas);
            }
        }

        RefreshEmpty();
        // Passing the previous FocusIcon keeps focus on the same ticket, matched by DataId, across
        // refreshes. On the first refresh FocusIcon is null, so the first icon is focused instead.
        // If the focused ticket was used up and filtered out, no icon is focused and RefreshButton
        // disables the button.
        AutoFocus(FocusIcon);
    }

    public override void Refresh()
    {
        Tickets = new List<unitTicket>(ManagerSave.Player.Tickets);
        // Tickets of any other use type, and stacks with a count of 0, are dropped. Because
        // Tickets is a copy made on the line above, the saved list is not touched.
        Tickets.RemoveAll(x => x.Info.UseType != ETicketUseType.Lottery || x.Count == 0);
        Refresh(Tickets);

        SortUi.SetActive(false);
        ButtonFunc.onClick.RemoveAllListeners();
        ButtonFunc.onClick.AddListener(OnButtonUseClicked);
    }

    protected override void OnIconFocused(UGui.GeneralIcon inIcon)
    {
        RefreshButton(inIcon);
    }

    #endregion

    protected void RefreshButton(UGui.GeneralIcon inIcon)
    {
        if (inIcon == null)
        {
            ButtonFunc.interactable = false;
            return;
        }

        ButtonFunc.interactable = true;
    }

    protected void OnButtonUseClicked()
    {
        if (FocusIcon == null || FocusIcon.Data == null)
            return;

		//抽卡劵的ID
        int id = FocusIcon.DataId;

        ManagerConnect.Shop.RequestUseTicket(id, (bool inResult, ResponseUseTicket inResponse) =>
        {
            if (inResult)
            {
                var param = new UGui.GachaSourceParam
                {
                    Type = UGui.GachaSourceParam.EGachaSourceType.Ticket,
                    Id = id,
                    Action = 0
                };

                var panel = UGui.CanvasControl.Instance.ShowPanel<UGui.GachaResultPanel>("UGuiPrefabs/GachaResultPanel");
                panel.Refresh(inResponse.reward, param);
                panel.CloseCallback = Refresh;
            }
        });
    }
}
