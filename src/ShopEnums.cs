// 擁有物、花費、商店、票券與抽獎資料用的列舉

// 伺服器的獎勵/花費 [kind, id, count] 依此編號：Equip 2、Item 3、Material 4、Coin 5
public enum E_OwnerKind
{
    /// <summary>
    /// Later kinds continue the count: Crystal 6, Ticket 11, Cosplay 21.
    /// </summary>
    None, Character, Equip, Item, Material, Coin, Crystal, CreativePoint, Biscuit, FriendCoin, ShopItem, Ticket, MixList,
    CharacterFragment, Exp, FriendSlot, EquipSlot, WalkCount, FeedCount, AwardCount, Decoration, Cosplay
}

/// <summary>
/// Coin is 0, so an unset cost kind reads as Coin.
/// </summary>
public enum E_CostKind { Coin, Crystal, FriendCoin }

/// <summary>
/// CrystalPackage is 4 and Crystal 5, two distinct values.
/// </summary>
public enum EShopType { None, Character, Cosplay, CoinPackage, CrystalPackage, Crystal }

public enum EShopOnSaleType { None }

public enum EShopLimitedType { None, Day }

public enum ETTCrystalType { None }

/// <summary>
/// None is -1 so that Apple lands on 0 and Google on 1; Mol is 2.
/// </summary>
public enum EIapPlatform { None = -1, Apple, Google, Mol }  // Server: 0 APPLE, 1 GOOGLE

public enum E_ShopGoods { None }

public enum E_ShopItem { None, PetAward, PetToy }

public enum E_ShopItemEffect { None, ExpRate }

public enum ETicketUseType { Lottery }

public enum E_LotteryType { MainLottery, BattleEndLottery }

public enum E_MainLotteryKind { Basic }

public enum E_LotteryGiftKind { Equip }

public enum EDecoration { Wall, Floor }
