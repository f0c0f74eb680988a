using System;
using UGui;
using Util;

/// <summary>
/// Whether a system of the game is open (SystemSwitchTableData: switched on, and its event done), and the panels that
/// systems open from several places.
/// </summary>
public static class SystemSwitchHelper
{
    public static bool IsLock(eSystemSwitchType inType)
    {
        SystemSwitchTableData data = SystemSwitchTableData.GetTableData(inType.ToString());
        // A system with no table row counts as open. A row locks it when disabled, or when its
        // EventId is positive and that event is not done yet.
        return data != null && (!data.Enable || data.EventId > 0 && !EventHelper.CheckEventHasDone(data.EventId));
    }

    public static void ShowLockMessage(Action inCallback = null)
    {
        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("System_Lock"), inCallback);
    }

    /// <summary>
    /// The player has too little of inKind: coins and crystals ask to go to the shop.
    /// </summary>
    public static void ShowNotEnough(E_OwnerKind inKind)
    {
        // Coins lead to the crystal package page and crystals to the crystal page; any other kind
        // only gets a notice keyed "Connect_" plus the kind's name plus "NotEnough".
        if (inKind == E_OwnerKind.Coin)
            AskShowShopPanel("Message_Coin_Not_Enough_Recharge", ShopPanel.EShopPage.CrystalPackage, null);
        else if (inKind == E_OwnerKind.Crystal)
            AskShowShopPanel("Message_Crystal_Not_Enough_Recharge", ShopPanel.EShopPage.Crystal, null);
        else
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Connect_" + inKind + "NotEnough"));
    }

    public static void AskShowShopPanel(string inMessageKey, ShopPanel.EShopPage inPage, Action inCloseCallback)
    {
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage(inMessageKey), inResult =>
        {
            // The shop opens only on confirm; on refusal inCloseCallback is never called.
            if (inResult)
                ShowShopPanel(inPage, inCloseCallback);
        });
    }

    public static void ShowShopPanel(ShopPanel.EShopPage inPage, Action inCloseCallback = null)
    {
        CanvasControl.Instance.ShowPanel<ShopPanel>(ShopPanel.Name).Refresh(inPage, inCloseCallback);
    }

    public static void ShowBackpackPanel(BackpackPanel.eBackpackPage inPage)
    {
        CanvasControl.Instance.ShowPanel<BackpackPanel>(BackpackPanel.Name).SetDefaultPage((int)inPage);
    }

    public static void ShowEquipReformPanel()
    {
        CanvasControl.Instance.ShowPanel<EquipReformPanel>(EquipReformPanel.Name).Refresh(null, null);
    }

    /// <summary>
    /// The coins and crystals of the InspectPanel, counted to what the player has now.
    /// </summary>
    public static void RefreshInspectCount()
    {
        InspectPanel inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
        // Does nothing while no InspectPanel is found.
        if (inspect != null)
            inspect.UpdateCount();
    }
}
