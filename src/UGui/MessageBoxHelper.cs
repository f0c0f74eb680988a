/*
 * Static shortcuts that show localized message boxes for common cases: work in progress, missing
 * crystals, server maintenance, crystal-spend confirmation, ticket purchase and server error
 * codes. Each looks up its text through LocalizeManager and passes the caller's callback to
 * MessageBox. The ticket helper also sends the buy request to the server when the player confirms.
 */
using ZalviMex;
using System;

namespace UGui
{
    public static class MessageBoxHelper
    {
        public static void ShowWorking(Action inCallback = null)
		{
			MessageBox.ShowMessage(
				LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
				LocalizeManager.Instance.GetMessage("MessageBox_Working"),
				inCallback
				);
		}
		public static void CrystalNotEnougth(Action inCallback = null)
		{
			MessageBox.ShowMessage(
				LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
				LocalizeManager.Instance.GetMessage("Connect_NoCrystal"),
				inCallback
				);
		}
        public static void ShowMaintains(JSONObject inJson, Action inCallback = null)
        {
            string message = LocalizeManager.Instance.GetMessage("System_ServerMaintenance");
            // A description field in the server JSON replaces the default maintenance text.
            if(inJson.HasField("description"))
            {
                message = inJson.GetStrValue("description");
            }
            MessageBox.ShowMessage(
				LocalizeManager.Instance.GetMessage("System_ServerNotification"),
                message,
				inCallback
				);
        }
        
        public static void ShowCrystalConfirm(string strEnougth, string strNotEnougth, int inCrystal, Action<bool> callback)
		{
			// The comparison is strictly less than. With 30 crystals, a cost of 50 shows the
			// not-enough box and reports false when it closes, while a cost of 30 goes on to the
			// confirm box.
			if (ManagerSave.Player.PlayerCrystal < inCrystal)
			{
				MessageBox.ShowMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
					LocalizeManager.Instance.GetMessage(strNotEnougth),
					() => callback(false));
				return;
			}

			// strEnougth and strNotEnougth are localization keys; the text found for strEnougth
			// receives inCrystal as {0}.
			string content = string.Format(LocalizeManager.Instance.GetMessage(strEnougth), inCrystal);
			MessageBox.ShowConfirmMessage(
				LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"),
				content,
				callback,
				new PlayerHaveUI.OwnerKindParam { Kind = E_OwnerKind.Crystal}
			);
		}

        public static void ShowTicketNotEnougth(int inTicketId, Action<bool> inCallback)
		{
			// ticket is the player's own record and may be null; ticketData is the static
			// definition and is dereferenced without a check.
			unitTicket ticket = ManagerSave.Player.FindTicket(inTicketId);
			baseTicket ticketData = ManagerData.GameData.GetTicket(inTicketId);
			string content = string.Empty;
			string ticketName = ticketData.Name;
			string priceName = ticketData.PriceName;
			// The price shown prefers the player's current price and falls back to FirstBuyPrice
			// when the player has no record.
			if (!ticketData.CanBuy)//不可購買
			{
				content = string.Format(
						LocalizeManager.Instance.GetMessage("Message_TicketCantBuy")
						, ticketName, priceName, ticket != null ? ticket.NowPrice : ticketData.FirstBuyPrice);
				MessageBox.ShowMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
					content,
					() => { inCallback(false); });
				return;
			}
			
			// Without a player record the buy limit counts as not reached.
			bool isOverBuyLimit = ticket != null ? ticket.IsOverBuyLimit : false;
			if (isOverBuyLimit)
			{
				content = string.Format(
						LocalizeManager.Instance.GetMessage("Message_TicketBuyLimit"), ticket.Name);
				MessageBox.ShowMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
					content,
					() => { inCallback(false); });
				return;
			}
			
			// The same nowPrice shown in the dialog is sent with the buy request.
			int nowPrice = ticket == null ? ticketData.FirstBuyPrice : ticket.NowPrice;
			content = string.Format(
					LocalizeManager.Instance.GetMessage("Message_TicketNotEnougth"), ticketName,
					priceName, nowPrice);
			MessageBox.ShowConfirmMessage(
				LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"),
				content,
				(bool ret) =>
				{
					if (ret)
					{
						ManagerConnect.Shop.RequestBuyTicket(
							inTicketId, nowPrice, 
							(bool bSuccess, ZalviMex.NetworkData.ResponseBuyTicket response) =>
							{
								// Reports the server's success flag; the response body is not used
								// here.
								inCallback(bSuccess);
							});
					}
					else
					{
						inCallback(false);
					}
				},
				new PlayerHaveUI.OwnerKindParam(ticketData.PriceType)
			);
		}

        
        public static void ShowServerErrorCode(int inCode, Action callback = null)
        {
            // For example, code 503 looks up the key "Server_503".
            string localizeKey = "Server_" + inCode;
            string message = LocalizeManager.Instance.GetMessage(localizeKey);

            MessageBox.ShowMessage( MessageBox.E_MessageBoxTitle.Infomation, message, callback);
        }

        public static void ShowLocalizeMessage(MessageBox.E_MessageBoxTitle inType, string inLocalize, Action callback = null)
        {
            string message = LocalizeManager.Instance.GetMessage(inLocalize);

            MessageBox.ShowMessage( inType, message, callback);
        }
    }
}
