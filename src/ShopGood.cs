/*
 * Describes one good inside a shop product: its kind, amounts, sale type, icon, gift and a
 * localized sale-info message. ProductId and GoodId are not serialized; ShopProduct's ReIndex and
 * SetGoodProductId assign them. Together those two values build the sale-info localization key.
 * Clone makes a new instance and copies every field into it through SetData.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopGood
{
    /// <summary>
    /// Takes the product id, then the good index padded to two digits; ProductId 12 and GoodId 3
    /// give "12_03_OnSaleInfo".
    /// </summary>
    public const string LocalizeKeyOnSaleInfo = "{0}_{1:00}_OnSaleInfo";

    /// <summary>
    /// 販売情報文字列のローカライズ情報
    /// </summary>
    public baseLocalMessage     LocalizeOnSaleInfo;

    /// <summary>
    /// 商品の商品ID
    /// </summary>
    [NonSerialized]
    public int                  ProductId = 0;
    
    /// <summary>
    /// 商品の中のアイテムリストで配置されているGoodID
    /// </summary>
    [NonSerialized]
    public int                  GoodId = 0;

    /// <summary>
    /// 実際のデータ保管DBId
    /// </summary>
    public int                  Id = 0;

    /// <summary>
    /// アイテム類別
    /// </summary>
    public E_OwnerKind          Kind = E_OwnerKind.None;

    /// <summary>
    /// アイテム配布数量
    /// </summary>
    public int                  Amount = 0;

    /// <summary>
    /// 商品のオリジナル数量
    /// </summary>
    public int                  OriginAmount = 0;

    /// <summary>
    /// 商品のアイテム販売タイプ
    /// </summary>
    public EShopOnSaleType      OnSale = EShopOnSaleType.None;

    /// <summary>
    /// 商品のアイテムのIcon Id
    /// </summary>
    public string               PictureId = string.Empty;
    
    /// <summary>
    /// 内含アイテム類別の特性Gift型の類別
    /// </summary>
    public baseGift             Gift;
    
    /// <summary>
    /// 商品アイテムの販売情報
    /// </summary>
    public string KeyOnSaleInfo
    {
        get
        {
            return string.Format( LocalizeKeyOnSaleInfo, ProductId, GoodId );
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
    /// Overwrites all ten fields of this instance from inOther, including the non-serialized ids.
    /// inOther is read without a null check, so it must not be null.
    /// </summary>
    public void SetData( ShopGood inOther )
    {
        ProductId       = inOther.ProductId;
        GoodId          = inOther.GoodId;
        Id              = inOther.Id;
        Kind            = inOther.Kind;
        PictureId       = inOther.PictureId;
        Amount          = inOther.Amount;
        OriginAmount    = inOther.OriginAmount;
        OnSale          = inOther.OnSale;
        Gift            = inOther.Gift;
        LocalizeOnSaleInfo = inOther.LocalizeOnSaleInfo;
    }
    
    public ShopGood Clone()
    {
        ShopGood lResult = new ShopGood();
        lResult.SetData( this );
        return lResult;
    }
}
