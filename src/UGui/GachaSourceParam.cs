/*
 * Describes where a gacha draw comes from, as a source type plus an Id. It looks up the lottery or
 * ticket data from ManagerData.GameData on first read and caches the result. Assigning Type drops
 * both cached lookups; changing Id alone does not.
 */
namespace UGui
{
    public class GachaSourceParam
    {
        public enum EGachaSourceType
        {
            Lottery = 0,
            Ticket = 1
        }

        private EGachaSourceType _type;

        public EGachaSourceType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                _lotteryData = null;
                _ticketData = null;
            }
        }

        public int Id;
        public int Action;

        private baseLottery _lotteryData;

        public baseLottery LotteryData
        {
            get
            {
                switch (Type)
                {
                    case EGachaSourceType.Lottery:
                        // A null lookup is not cached, so every read retries it.
                        return _lotteryData ??
                               (_lotteryData = ManagerData.GameData.GetGacha(Id));
                    default:
                        return null;
                }
            }
        }

        private baseTicket _ticketData;
        
        public baseTicket TicketData
        {
            get
            {
                switch (Type)
                {
                    case EGachaSourceType.Lottery:
                        // A lottery with no positive TicketId has no ticket.
                        if (LotteryData == null || LotteryData.TicketId <= 0)
                            return null;
                        return _ticketData ??
                               (_ticketData = ManagerData.GameData.GetTicket(LotteryData.TicketId));
                    default:
                        // For the Ticket type, Id itself is the ticket id.
                        return _ticketData ??
                               (_ticketData = ManagerData.GameData.GetTicket(Id));
                }
            }
        }
    }
}
