/*
 * CostParam carries a price in an owner kind plus an optional ticket price, and CostUI turns it
 * into one visible cost display. Refresh stores the parameters and calls OnDataRenew. OnDataRenew
 * decides between tickets and the original currency, then runs ShowCostKind and ShowTicket; only
 * the active branch of the two fills PlayerHaveCount and IsEnough. CheckAllowTrade reads these
 * computed values, so it is only meaningful after a Refresh. It returns true for the tutorial-free
 * case and otherwise appends a coloured price message to the caller's string.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    /// <summary>
    /// 投入用參數。
    /// </summary>
    public class CostParam
    {
        /// <summary>
        /// Single backing store for both OriginOwnerKind and OriginCostKind, so setting either
        /// property overwrites the other.
        /// </summary>
        private E_OwnerKind _originKind;

        public E_OwnerKind OriginOwnerKind { get { return _originKind; } set { _originKind = value; } }
        /// <summary>
        /// Converts through ManagerInfo both ways; reading gives whatever cost kind
        /// OwnerKindToCostKind maps the stored owner kind to.
        /// </summary>
        public E_CostKind OriginCostKind { get { return ManagerInfo.OwnerKindToCostKind(_originKind); } set { _originKind = ManagerInfo.CostKindToOwnerKind(value); } }
        /// <summary>
        /// 原始金額。
        /// </summary>
        public int OriginPrice = 0;
        /// <summary>
        /// 體驗金額。
        /// </summary>
        public int Price = 0;
        /// <summary>
        /// Only a value above zero makes OnDataRenew consider paying with tickets.
        /// </summary>
        public int TicketId = 0;
        public int OriginTicketCount = 0;
        /// <summary>
        /// Compared against the player's tickets in OnDataRenew and ShowTicket, and reported by
        /// CostCount when tickets are used.
        /// </summary>
        public int TicketCount = 0;
        /// <summary>
        /// When true, an unfinished Gacha tutorial makes the cost free.
        /// </summary>
        public bool CheckTutorial = false;
    }

    /// <summary>
    /// [使用說明]
    /// 1.呼叫Refresh設定參數
    /// </summary>
    public class CostUI : MonoBehaviour
    {
        public GameObject CostKindRoot = null;

        public TicketUI TicketUi = null;
        public EnumIcon CostIcon = null;
        public TextColor TextCostColor = null;
        public Text TextCost = null;
        public EnumButtonSprites EnumButton = null;
        /// <summary>
        /// 投入用參數。
        /// </summary>
        public CostParam Param { get; protected set; }
        /// <summary>
        /// 是否使用票卷，否則使用原始花費。
        /// </summary>
        public bool UseTicket { get; protected set; }
        /// <summary>
        /// 花費是否足夠。
        /// </summary>
        public bool IsEnough { get; protected set; }
        /// <summary>
        /// 持有數量。
        /// </summary>
        public int PlayerHaveCount { get; protected set; }
        /// <summary>
        /// 實際花費。
        /// </summary>
        public int CostCount
        {
            // Param is null until Refresh, so reading this earlier fails.
            get { return UseTicket ? Param.TicketCount : Param.Price; }
        }
        /// <summary>
        /// 教學用抽卡判斷。
        /// 是否要進行教學用免費。
        /// </summary>
        public bool FreeOnTutorial { get; protected set; }
        /// <summary>
        /// Reports Ticket whenever tickets are used; otherwise the stored owner kind.
        /// </summary>
        public E_OwnerKind FinalKind { get { return (E_OwnerKind)(UseTicket ? E_OwnerKind.Ticket : Param.OriginOwnerKind); } }

        /// <summary>
        /// 重新計算資料，在程式需要面板刷新時。
        /// </summary>
        /// <param name="inParam">投入用參數</param>
        public void Refresh(CostParam inParam)
        {
            Param = inParam;
            OnDataRenew();
        }

        /// <summary>
        /// 在Data刷新後，資料重新刷新。
        /// </summary>
        public void OnDataRenew()
        {
            UseTicket = false;
            // Free only when the parameters ask for the check and the Gacha tutorial flag is not
            // finished.
            FreeOnTutorial = Param.CheckTutorial && !FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Gacha);

            // A free cost never switches to tickets.
            if (Param.TicketId > 0 && FreeOnTutorial == false)
            {
                int ticketNeed = TicketUI.ClientTicketCount(Param.TicketId);
                // Tickets win if the original kind is already Ticket, or if the returned count is
                // at least TicketCount. For example, with TicketCount 2, a count of 3 gives true
                // and a count of 1 gives false.
                UseTicket = Param.OriginOwnerKind == E_OwnerKind.Ticket || ((ticketNeed < Param.TicketCount) == false);
            }

            // Reset so that only the branch shown below sets it.
            PlayerHaveCount = 0;
            // Exactly one of the currency and ticket displays is active after these two calls.
            ShowCostKind(!UseTicket);
            ShowTicket(UseTicket);

            UIHelper.SetEnum(EnumButton, UseTicket ? 1 : 0);
        }

        /// <summary>
        /// 顯示原始金錢。
        /// </summary>
        private void ShowCostKind(bool inOnOff)
        {
            UIHelper.SetActive(CostKindRoot, inOnOff);
            if (inOnOff == true)
            {
                // The icon's enum index is the cost kind's numeric value.
                UIHelper.SetEnum(CostIcon, (int)Param.OriginCostKind);
                UIHelper.SetActive(CostIcon, FreeOnTutorial == false);

                // Cost kinds not listed here leave PlayerHaveCount at 0, so IsEnough holds only
                // when Price is 0 or less.
                switch (Param.OriginCostKind)
                {
                    case E_CostKind.Coin:
                        PlayerHaveCount = ManagerSave.Player.PlayerCoin;
                        break;
                    case E_CostKind.Crystal:
                        PlayerHaveCount = ManagerSave.Player.PlayerCrystal;
                        break;
                    case E_CostKind.FriendCoin:
                        PlayerHaveCount = ManagerSave.Player.FriendCoin;
                        break;
                }
                // Compared against Price, not OriginPrice.
                IsEnough = PlayerHaveCount >= Param.Price;

                // The warning colour is forced only when the player is short and the cost is not
                // free.
                if (TextCostColor != null)
                    TextCostColor.UseForceColor = IsEnough == false && FreeOnTutorial == false;

                // For a free cost, localized text replaces the number. Otherwise N0 adds group
                // separators, e.g. 12345 becomes "12,345" in an English culture.
                UIHelper.SetText(TextCost, FreeOnTutorial ? LocalizeManager.Instance.GetMessage("GachaPanel_FirstShot") : string.Format("{0:N0}", Param.Price));
            }
        }

        /// <summary>
        /// 顯示票卷。
        /// </summary>
        /// <param name="inOnOff"></param>
        private void ShowTicket(bool inOnOff)
        {
            UIHelper.SetActive(TicketUi, inOnOff);
            if (inOnOff == true)
            {
                // The count returned by TicketUi.Refresh becomes PlayerHaveCount.
                PlayerHaveCount = TicketUi.Refresh(Param.TicketId, Param.TicketCount);
                IsEnough = PlayerHaveCount >= Param.TicketCount;
                TicketUi.UseForceColor = IsEnough == false && FreeOnTutorial == false;
            }
        }

        /// <summary>
        /// 檢查是否足夠，並刷新交易訊息。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="inTradeCount"></param>
        public bool CheckAllowTrade(ref string info, int inTradeCount)
        {
            // A tutorial-free cost skips the enough check and leaves info untouched.
            if (FreeOnTutorial == true)
                return true;

            // Returns false without adding any text.
            if (IsEnough == false)
                return false;

            string resName = string.Empty;
            if (UseTicket)
            {
                baseTicket ticket = ManagerData.GameData.GetTicket(Param.TicketId);
                resName = ticket.Name;
            }
            else
            {
                resName = OwnerKindHelper.GetCostKindName(Param.OriginCostKind);
            }

            // Appends the amount and resource name inside a red rich-text tag, then the localized
            // message formatted with inTradeCount. For example, Price 300 gives
            // "<color=#FF0000>300" plus the name.
            info += "<color=#FF0000>" + (UseTicket ? Param.TicketCount : Param.Price) + resName + "</color>" +
                string.Format(LocalizeManager.Instance.GetMessage("GachaPanel_DoShot"), inTradeCount);

            return true;
        }
    }
}
