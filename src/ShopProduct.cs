/*
 * A purchasable shop product that owns a list of ShopGood entries. It carries pricing, amounts,
 * sale limits, cost kind, in-app purchase identifiers and its sale period as text. Localization
 * keys are built from Id, while the shown name and sale info come from stored baseLocalMessage
 * values. DateTimeHelper parses the sale window from the start and end strings on each read. Each
 * good's ProductId and GoodId must match the product's Id and the good's list position; ReIndex,
 * SetGoodProductId and SetData set them. SetData copies another product and clones its goods
 * instead of sharing them.
 */
using System;
using System.Collections.Generic;
using Util;
using UnityEngine;

/// <summary>
/// 商品の特性、内含Goods (ShopGood) を保管
/// </summary>
[Serializable]
public class ShopProduct
{
    /// <summary>
    /// Product-level key formats; Id 7 gives "7_Name" and "7_OnSaleInfo".
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyOnSaleInfo = "{0}_OnSaleInfo";

    /// <summary>
    /// 名称のローカライズ情報
    /// </summary>
    public baseLocalMessage LocalizeName;

    /// <summary>
    /// 販売情報文字列のローカライズ情報
    /// </summary>
    public baseLocalMessage LocalizeOnSaleInfo;
    
    /// <summary>
    /// 商品所在する商品リストのタイプ（値はEShopType - 変更する際GameStoreクラスのコードも対応しなければならないので、ご注意してください。）
    /// </summary>
    public EShopType    ShopType = EShopType.None;
    
    /// <summary>
    /// データ上の商品ID
    /// </summary>
    public int          Id = 0;
    
    /// <summary>
    /// 商品のコストのタイプ.
    /// </summary>
    public E_CostKind   CostKind;
    
    public EIapPlatform IapPlatform = EIapPlatform.None;
    public string       IapProductId;
    
    /// <summary>
    /// 商品の要請有効状態
    /// </summary>
    public bool       Enable = false;
    
    /// <summary>
    /// 商品価格（原価）
    /// </summary>
    public float       OriginPrice = 0;
    
    /// <summary>
    /// 商品価格（現売価）
    /// </summary>
    public float       Price = 0;
    
    /// <summary>
    /// 商品の瞬間数量（原価）
    /// </summary>
    public int       OriginAmount = 0;
    
    /// <summary>
    /// 商品の瞬間数量（現数量）
    /// </summary>
    public int       Amount = 0;

    /// <summary>
    /// 商品の販売タイプ
    /// </summary>
    public EShopOnSaleType OnSale = EShopOnSaleType.None;
    
    /// <summary>
    /// 試算表商品アイテムの購入クリスタルタイプ
    /// </summary>
    public ETTCrystalType   CrystalType = ETTCrystalType.None;
    
    /// <summary>
    /// 商品アイテムの販売制限
    /// </summary>
    public bool LimitedSales = false;

    /// <summary>
    /// コストの種類.
    /// </summary>
    public int          TicketId = 0;
    public int          OriginTicketCount = 0;
    public int          TicketCount = 0;

    /// <summary>
    /// レイアウト時の並び順
    /// </summary>
    public int          SortOrder = 0;

    /// <summary>
    /// 商品アイテムの販売種類
    /// </summary>
    public EShopLimitedType LimitedType = EShopLimitedType.None;

    /// <summary>
    /// 商品の限界数量、１ですれば、１回要購入可能
    /// </summary>
    public int LimitedCount = 0;
 
    /// <summary>
    /// 商品の照片Id
    /// </summary>
    public string PictureId = string.Empty;

    /// <summary>
    /// 内含商品リスト
    /// </summary>
    public List<ShopGood> Goods = new List<ShopGood>();

    /// <summary>
    /// 販売開始時刻のタイプ(文字列)
    /// </summary>
    public string StartTimeString = string.Empty;

    /// <summary>
    /// 販売終了時刻タイプ（文字列）
    /// </summary>
    public string EndTimeString = string.Empty;



    public string KeyName
    {
        get
        {
            return string.Format( LocalizeKeyName, Id );
        }
    }
    
    /// <summary>
    /// 商品アイコンの名称
    /// </summary>
    public string Name
    {
        get
        {
            return LocalizeName.GetMessage();
        }
    }

    public string KeyOnSaleInfo
    {
        get
        {
            return string.Format( LocalizeKeyOnSaleInfo, Id );
        }
    }

    /// <summary>
    /// 商品アイテムの販売情報
    /// </summary>
    public string OnSaleInfo
    {
        get
        {
            return LocalizeOnSaleInfo.GetMessage();
        }
    }
   
    /// <summary>
    /// 商品内部の商品はそれぞれに、ProductID とGoodID を刷新
    /// </summary>
    public void ReIndex()
    {
        // The field initializer, Init and SetData all assign a new list, so this guard only
        // matters if Goods was set to null from outside.
        if( Goods == null ){
            return;
        }
        // Numbers goods by list position, so rerun this after inserting or removing a good. With
        // Id 12 and three goods, they get ProductId 12 and GoodIds 0, 1 and 2, which gives
        // sale-info keys "12_00_OnSaleInfo" to "12_02_OnSaleInfo".
        for( int i = 0; i < Goods.Count; ++i ){
            ShopGood lGood = Goods[i];
            lGood.ProductId = Id;
            lGood.GoodId = i;
        }
    }
    
    /// <summary>
    /// 商品の開始時間をGet
    /// </summary>
    public DateTime StartTime
    {
        // Parsed again on every read, so a change to StartTimeString shows up on the next read
        // without further calls.
        get
        {
            return DateTimeHelper.GetDateTime( StartTimeString );
        }
    }
    
    /// <summary>
    /// 商品の終了時間をGet
    /// </summary>
    public DateTime EndTime
    {
        get
        {
            return DateTimeHelper.GetDateTime( EndTimeString );
        }
    }

    /// <summary>
    /// Resets every field to empty, zero or None, with two exceptions: ShopType takes the argument
    /// and CostKind defaults to Coin. Goods becomes a new empty list.
    /// </summary>
    public void Init( EShopType inShopType = EShopType.None )
    {
        ShopType        = inShopType;
        Id              = 0;
        CostKind        = E_CostKind.Coin;
        PictureId       = string.Empty;
        IapPlatform     = EIapPlatform.None;
        IapProductId    = string.Empty;
        Goods           = new List<ShopGood>();
        Enable          = false;
        StartTimeString = string.Empty;
        EndTimeString   = string.Empty;
        OriginPrice     = 0;
        Price           = 0;
        OriginAmount    = 0;
        Amount          = 0;
        OnSale          = EShopOnSaleType.None;
        LimitedSales    = false;
        TicketId        = 0;
        OriginTicketCount = 0;
        TicketCount     = 0;
        SortOrder       = 0;
        LimitedType     = EShopLimitedType.None;
        LimitedCount    = 0;
        LocalizeName            = default(baseLocalMessage);
        LocalizeOnSaleInfo      = default(baseLocalMessage);
        CrystalType     = ETTCrystalType.None;
    }
    
    /// <summary>
    /// 内含商品の商品Idを一斉リロード
    /// </summary>
    public void SetGoodProductId()
    {
        if( Goods == null ){
            return;
        }
        // Assigns the same ProductId and GoodId pairs as ReIndex does.
        for( int i = 0; i < Goods.Count; ++i ){
            Goods[i].ProductId = Id;
            Goods[i].GoodId = i;
        }
    }

    /// <summary>
    /// A null source resets this product through Init instead of throwing.
    /// </summary>
    public void SetData( ShopProduct inOther )
    {
        if( inOther == null ){
            Init( EShopType.None );
            return;
        }

        ShopType            = inOther.ShopType;
        Id                  = inOther.Id;
        CostKind            = inOther.CostKind;
        PictureId           = inOther.PictureId;
        IapPlatform         = inOther.IapPlatform;
        IapProductId        = inOther.IapProductId;
        Enable              = inOther.Enable;
        StartTimeString     = inOther.StartTimeString;
        EndTimeString       = inOther.EndTimeString;
        OriginPrice         = inOther.OriginPrice;
        Price               = inOther.Price;
        OriginAmount        = inOther.OriginAmount;
        Amount              = inOther.Amount;
        OnSale              = inOther.OnSale;
        LimitedSales        = inOther.LimitedSales;
        TicketId            = inOther.TicketId;
        OriginTicketCount   = inOther.OriginTicketCount;
        TicketCount         = inOther.TicketCount;
        SortOrder           = inOther.SortOrder;
        LimitedType         = inOther.LimitedType;
        LimitedCount        = inOther.LimitedCount;

        // The copied list holds new ShopGood objects from Clone, each stamped with this product's
        // Id. GoodId keeps the source value and is not renumbered. The loop reads inOther.Goods
        // without a null check.
        Goods = new List<ShopGood>();
        foreach( ShopGood Good in inOther.Goods ){
            ShopGood goodsdata = Good.Clone();
            goodsdata.ProductId = Id;
            Goods.Add( goodsdata );
        }

        LocalizeName        = inOther.LocalizeName;
        LocalizeOnSaleInfo  = inOther.LocalizeOnSaleInfo;
        CrystalType         = inOther.CrystalType;
    }
}
