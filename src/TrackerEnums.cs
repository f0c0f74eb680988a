// 追蹤事件(GA)的動作名稱：送出的是列舉的名字

// "PetEventFlag" 訊息以數字送出：擺玩具 15，領玩具 20
public enum ePetAction
{
    None, ClickPet, DoWalk, DoFeed, DoAward, WalkReward, FeedReward, AwardReward, GetWalkExp, GetWalkMood, GetFeedExp, GetFeedMood,
    /// <summary>
    /// The explicit 15 and 20 match the implicit count (ToyRecharge is 14, GetToyFeed is 19);
    /// adding a member before ToyPlace would give two members the same number.
    /// </summary>
    GetAwardExp, GetAwardMood, ToyRecharge, ToyPlace = 15, ToyRemove, ToyCollect, GetToyCoin, GetToyFeed, GetToyAward = 20
}

public enum eShopAction { ShopBuy, ShopPageView, ShopGoodsView, ShopCharacterView, ItemSupplyReload }

public enum eCosplayAction { UseSkin, ShopPreview }

public enum eDecorationAction { Buy, Apply }

public enum eUseTicketAction { Lottery }

public enum eIapAction { IapBuy, IapBuyStoreSuccess, IapBuyStoreFailed, IapBuyStoreException, IapBuyVerifySuccess, IapBuyVerifyFailed }

public enum ELog { Despatch }
