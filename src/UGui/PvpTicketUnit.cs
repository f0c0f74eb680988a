/*
 * Displays a ticket count as "now/total", e.g. Refresh(3, 5) shows "3/5".
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PvpTicketUnit : MonoBehaviour
    {
        public const string TicketFormat = "{0}/{1}";

        public Button BuyButton;
        public Text TicketText;

        public void Refresh(int inNow, int inTotal)
        {
            UIHelper.SetText(TicketText, string.Format(TicketFormat, inNow, inTotal));
        }
    }
}
