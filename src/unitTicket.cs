/// <summary>
/// Holds a player's ticket state as sent by the server, joined lazily to its baseTicket definition.
/// Info looks the definition up by ticket_id on first use and caches it, using an empty baseTicket
/// when the lookup gives null. Setting ID clears that cache, which is why SetData assigns through
/// ID. NowPrice walks the tiers for the next purchase: with tiers (1, 10), (3, 20), (5, 50) and
/// buy_count 2, the third buy costs 20. IsOverBuyLimit compares buy_count with the largest tier
/// Count.
/// </summary>
public class unitTicket
{
    baseTicket _info;
    public baseTicket Info
    {
        get
        {
            return _info ?? (_info = ManagerData.GameData.GetTicket(ticket_id) ?? new baseTicket());
        }
    }
    //self
    public int ticket_id;
    public int ticket_count;
    public int buy_count;
    public string cd_finish;
    public string last_time;
    public int ID
    {
        get { return ticket_id; }
        set
        {
            ticket_id = value;
            _info = null;
        }
    }
    public int Count
    {
        get
        {
            return ticket_count;
        }
        set
        {
            ticket_count = value;
        }
    }
    //function
    public void SetData(ZalviMex.NetworkData.TicketData inData)
    {
        ID = inData.ticket_id;
        ticket_count = inData.ticket_count;
        buy_count = inData.buy_count;
        cd_finish = inData.cd_finish;
        last_time = inData.last_time;
    }

    public int DataId { get { return Info.Id; } }
    public string Name { get { return Info.Name; } }
    public string Description { get { return Info.Description; } }
    public string IconId { get { return Info.IconId; } }
    public string PriceName { get { return Info.PriceName; } }
    public int NowPrice
    {
        get
        {
            if (!Info.CanBuy) return 0;

            int price = 0;
            int currentBuyCount = buy_count + 1;
            for (int i = 0; i < Info.BuyTable.Count; i++)
            {
                if (currentBuyCount >= Info.BuyTable[i].Count) price = Info.BuyTable[i].Price;
                else break;
            }

            return price;
        }
    }
    public bool IsOverBuyLimit
    {
        get
        {
            if (!Info.CanBuy) return true;
            if (!Info.BuyLimit) return false;

            int maxCount = 0;
            for (int i = 0; i < Info.BuyTable.Count; i++)
            {
                if (maxCount < Info.BuyTable[i].Count) maxCount = Info.BuyTable[i].Count;
            }
            return buy_count >= maxCount;
        }
    }
}
