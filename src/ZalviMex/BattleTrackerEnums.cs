namespace ZalviMex
{
    // GA 事件的 Action 名稱
    public enum eBattleAction { AdviceItem, FriendPet, FriendEquip, UsingItem, AdventurePet, UsingEquip, PveLeader, BattleWin, BattleRestart, CostToContinue, CostLottery }

    /// <summary>
    /// Action values for PVP battles, kept separate from the PVE actions in eBattleAction.
    /// </summary>
    public enum ePvpAction { PvpLeader, PvpMemeber, PvpEquip, WinCatFull, LoseCatFull, WinCatLeader, LoseCatLeader, WinRound, LoseRound, WinItem, LoseItem, WinningStreak, LosingStreak }

    // 玩家 Buff 的 buff_kind 與 buff_type
    public enum eBuffType { BattleEffect }

    public enum eBuffEffectType { ExpUp }
}
