/*
 * Shows the stamina or ticket cost of a hard-stage battle and keeps a shortage warning current.
 * Refresh stores the battle info, picks the ticket or biscuit icon and writes the cost. While the
 * component is enabled, a once-per-second timer reruns CheckEnough, so the warning follows the
 * player's resources. The add button opens either the ticket message or the crystal shop.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;
///
/// 挑戰困難關卡戰鬥消耗Ｕｉ，和戰鬥開始報名那邊是分開的。
/// 組裝每個元件，不同元件分開處理
///
public class BattleCostUI : MonoBehaviour 
{
    public Button ButtonAdd;
    public Image ImageAdd;			 //體力不足的時候出現
    public Image ImageBiscuit;	 
    public Image ImageTicket;	 
    public Text TextCost;			 //體力不足變紅
    public TextColor TextCostColor;  //體力

    public unitBattleInfo Data { get; protected set; }

    void OnEnable()
    {
        // The guard stops re-enabling from stacking a second repeating call; the first run is
        // immediate and later runs come once per second.
        if (!IsInvoking("UpdateCountdown"))
        {
            InvokeRepeating("UpdateCountdown", 0.0f, 1.0f);
        }
    }

    void OnDisable()
    {
        if (IsInvoking("UpdateCountdown"))
            CancelInvoke("UpdateCountdown");
    }

    void UpdateCountdown()
    {
        CheckEnough();
    }

    public void Refresh(unitBattleInfo inData)
    {
        Data = inData;

        // A positive TicketId switches the display to ticket mode; the cost text below still shows
        // Data.Biscuit in either mode.
        if (Data.TicketId > 0)
        {
            UIHelper.SetActive(ImageTicket, true);
            UIHelper.SetActive(ImageBiscuit, false);

            var lTicket = ManagerData.GameData.GetTicket(Data.TicketId);
            if (lTicket != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(lTicket.IconId, E_BundleKind.Icon_Tickets, ImageTicket, true);
            }
        }
        else
        {
            UIHelper.SetActive(ImageTicket, false);
            UIHelper.SetActive(ImageBiscuit, true);
        }

        CheckEnough();

        UIHelper.SetText(TextCost, Data.Biscuit.ToString());

    }

    public void CheckEnough()
    {
        // IDs of zero or below skip the check and leave the warning state as it was.
        if (Data.ID <= 0)
        {
            return;
        }

        bool lEnough = ZalviMex.BattlePrepareHelper.CheckCostEnough(Data.ID, Data.eDifficulty, false);

        if (TextCostColor != null)
        {
            TextCostColor.UseForceColor = lEnough == false;
        }

        // The add image and button are active only while the cost is not covered.
        UIHelper.SetActive(ImageAdd, lEnough == false);
        UIHelper.SetInteractable(ButtonAdd, lEnough == false);

    }

    public void OnButtonAddClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);

        if (Data.TicketId > 0)
        {
            MessageBoxHelper.ShowTicketNotEnougth(Data.TicketId, delegate (bool _value) { });
        }
        else
        {
            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
        }
    }
}
