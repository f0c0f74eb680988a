/*
 * Shows a ticket's count and its recharge countdown. Refresh binds a ticket ID, loads its icon and
 * renders it through OnTicketRenew. While the component is enabled, UpdateCountdown runs once per
 * second and re-renders recharging tickets. The static helpers work out the count the client
 * should show: the saved count plus every full recharge interval elapsed since last_time, capped
 * at MaxCount. They also give the time to the next ticket and the milliseconds until the ticket is
 * full.
 */
using UnityEngine; 
using UnityEngine.UI;
using ZalviMex.NetworkData;
using System;
using Util;

namespace UGui
{
    //
    // UI-Element
    //

    public class TicketUI : MonoBehaviour
    {
        public enum ETicketShowMode
        {
            Count_Max=0, //(1/30)
            Cost_Count,  //(5/1)
            CountOnly,   //1
            CostOnly,     //5
        }

        public const string TicketFormat = "{0}/{1}";
        public Button ButtonAdd;
        public Text TextCount;
        public TextColor TextColorCount;
        public ETicketShowMode ShowMode;
        public Text TextCountdown;
        public Image TicketIcon;
        public Image ImageAdd;
        public ParticleSystem GetVfx;
        
        
        public int TicketId { get; protected set; }
        public baseTicket Data { get; protected set; }
        public int CostCount { get; protected set; }

        public int TicketCount { get; protected set; }

        void Awake()
		{
            TextColorCount = TextCount.GetComponent<TextColor>();
        }
        void OnEnable()
        {
            // The IsInvoking check stops a second schedule. The first call runs at once, then
            // every second. The method is named by a string, so renaming it breaks the timer
            // silently.
            if(!IsInvoking("UpdateCountdown"))
                InvokeRepeating("UpdateCountdown",0, 1);
        }

		void OnDisable()
        {
            if (IsInvoking("UpdateCountdown"))
                CancelInvoke("UpdateCountdown");
        }
		
		void UpdateCountdown()
		{
            if (Data == null)
                return;
            // Non-recharging tickets are not re-rendered by the timer; they change only when
            // Refresh or OnTicketRenew is called.
            if (!Data.Recharge)
            {
                return;
            }
			OnTicketRenew();
		}
        
        public bool UseForceColor
        {
            get
            {
                return TextColorCount != null && TextColorCount.UseForceColor;
            }
            set
            {
                UIHelper.SetForceColor(TextColorCount, value);
            }
        }
        
        /// <summary>
        /// For an unknown ID this returns 0 and Data stays null, so OnTicketRenew and the timer do
        /// nothing.
        /// </summary>
        public int Refresh(int inTicketId, int inCostCount = 0)
        {
            CostCount = inCostCount;
            TicketId = inTicketId;
            Data = ManagerData.GameData.GetTicket(inTicketId);
            if (Data == null)
                return 0;
            ManagerBundle.GameBundle.GetSpriteAsync(Data.IconId, E_BundleKind.Icon_Tickets, TicketIcon, true);
            OnTicketRenew();
            return TicketCount;
        }
        
        public void OnBuyTicketClicked()
        {
            //不足導至商店
            MessageBoxHelper.ShowTicketNotEnougth(Data.Id, (ret) =>
            {
                // The effect plays only when the dialog reports success.
                if (ret)
                {
                    ShowGetVfx(true);
                }
            });
        }
        
        public void OnTicketRenew()
        {
            if (Data == null)
                return;
            // Recomputed from saved data and the current time rather than read from a stored
            // value.
            TicketCount = ClientTicketCount(TicketId);
            switch (ShowMode)
            {
                case ETicketShowMode.Count_Max:
                    // For example, 3 tickets with MaxCount 30 shows "3/30"; Cost_Count with cost 5
                    // and 1 ticket shows "5/1".
                    UIHelper.SetText(TextCount, string.Format("{0}/{1}", TicketCount, Data.MaxCount));
                    break;
                case ETicketShowMode.Cost_Count:
                    UIHelper.SetText(TextCount, string.Format("{0}/{1}", CostCount, TicketCount));
                    break;
                case ETicketShowMode.CountOnly:
                    UIHelper.SetText(TextCount, TicketCount.ToString());
                    break;
                case ETicketShowMode.CostOnly:
                    UIHelper.SetText(TextCount, CostCount.ToString());
                    break;
            }

            
            //更新充值時間
            UIHelper.SetText(TextCountdown, TicketCountdownString(TicketId));

            //增幅顯示
            bool bAdd = Data.Enable && TicketCount <= 0 && Data.CanBuy;
            // The add icon and button are on only for an enabled, buyable ticket whose count is
            // zero or less.
            UIHelper.SetActive(ImageAdd, bAdd);

            //增幅按鈕
            UIHelper.SetInteractable(ButtonAdd, bAdd);

        }
        
        public bool IsTicketEnougth()
        {
            // Recomputes the count instead of using the cached TicketCount, so it is current even
            // between timer ticks.
            int ticketCount = TicketUI.ClientTicketCount(TicketId);
            return ticketCount > 0;
        }
        void ShowGetVfx(bool bShow)
        {
            if (GetVfx == null)
                return;
            if (bShow)
                GetVfx.Play();
            else
                GetVfx.Stop();
        }
        
        public static int ClientTicketCount(int inTicketId)
        {
            // A ticket with no saved entry counts as full, at its MaxCount.
            unitTicket ticket = ManagerSave.Player.FindTicket(inTicketId);
            if (ticket != null)
                return ClientTicketCount(ticket);
            else
            {
                baseTicket baseTicket = ManagerData.GameData.GetTicket(inTicketId);
                return baseTicket.MaxCount;
            }
        }

        public static int ClientTicketCount(unitTicket inTicket)
        {
            //非累積型態
            if (!inTicket.Info.Recharge)
            {
                return inTicket.Count;
            }
            //已累積滿了
            if (inTicket.Count >= inTicket.Info.MaxCount)
            {
                return inTicket.Count;
            }
            // For example, with a saved Count of 2, RechargeSec of 600 and 1500 seconds elapsed,
            // floor(2.5) adds 2 and the result is 4, capped at MaxCount.
            DateTime lastDt = DateTimeHelper.MsToDateTime(inTicket.last_time);
            DateTime nowDt = DateTimeHelper.DateTimeNow;
            TimeSpan ts = nowDt - lastDt;
            int addCount = Mathf.FloorToInt((float)ts.TotalSeconds / inTicket.Info.RechargeSec);
            // The lower bound of 0 means a last_time in the future adds nothing.
            addCount = Mathf.Clamp(addCount, 0, addCount);
            return Mathf.Clamp(inTicket.Count + addCount, 0, inTicket.Info.MaxCount);
        }
        
        //以下info
        
        public static string TicketCountdownString(int inTicketId)
        {
            return TicketCountdownString(ManagerSave.Player.FindTicket(inTicketId));
        }
        
        public static string TicketCountdownString(unitTicket inTicket)
        {
            // Gives an empty string when there is no saved entry, or the ticket is disabled, not
            // recharging, or already full.
            if (inTicket == null || !inTicket.Info.Enable || !inTicket.Info.Recharge || ClientTicketCount(inTicket) >= inTicket.Info.MaxCount)
            {
                return string.Empty;
            }

            DateTime lastDt = DateTimeHelper.MsToDateTime(inTicket.last_time);
            TimeSpan ts = DateTimeHelper.DateTimeNow - lastDt;
            // Time into the current interval: 1500 seconds elapsed with a RechargeSec of 600 is
            // 300 seconds in, so 300 seconds remain.
            int tempInt = Mathf.FloorToInt((float)ts.TotalSeconds % inTicket.Info.RechargeSec);
            int count = inTicket.Info.RechargeSec - tempInt;
            return DateTimeHelper.SecondsToTimeStringShort(count);
        }

        public static long FillUpNeedMillseconds(unitTicket inTicket)
        {
            if (inTicket == null || !inTicket.Info.Enable || !inTicket.Info.Recharge)
                return 0;

            int tickettCount = ClientTicketCount(inTicket);
            if (tickettCount >= inTicket.Info.MaxCount)
            {
                //累積值已滿
                return 0;
            }
            DateTime lastDt = DateTimeHelper.MsToDateTime(inTicket.last_time);
            // Full at last_time plus one interval per missing ticket: MaxCount 30, Count 28 and
            // RechargeSec 600 give 1200 seconds after last_time.
            DateTime finishDt = lastDt.AddSeconds((inTicket.Info.MaxCount - inTicket.Count) * inTicket.Info.RechargeSec);
            // A finish time already in the past becomes 0.
            long ms = Mathf.Clamp((int)(finishDt-DateTimeHelper.DateTimeNow).TotalMilliseconds,0,int.MaxValue);
            return ms;
        }

    }
}
