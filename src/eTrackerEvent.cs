// 追蹤事件(GA)的類別
public enum eTrackerEvent
{
    /// <summary>
    /// Values are numbered from 0 in declared order, so inserting a member shifts every later
    /// value.
    /// </summary>
    SignIn, Event, Battle, PVP, Pet, Friend, Mail, Shop, ShopCrystal, Iap, Gacha, Cosplay, Decoration, UseTicket, TimerReward,
    Reward, Destroy, Guild, CBSpecial, DoRecipeLearn
}
