/*
 * Holds shop item master data and a per-player wrapper around it. baseShopItem is the static
 * definition: prices, effect kind and value, icons, effect prefabs and notification keys. It
 * builds localization keys from its ID and takes its texts from stored baseLocalMessage values and
 * LocalizeManager. unitShopItem looks up a baseShopItem in ManagerData.GameData by data ID and
 * stores the owned UUID and count from a ShopItemData. It exposes the definition's fields through
 * read-only properties.
 */
using System;
using ZalviMex.NetworkData;

[Serializable]
public struct baseShopItem
{
    /// <summary>
    /// 名称（英語）キー
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";

    /// <summary>
    /// Key format for the description text; ID 5 gives "5_Description".
    /// </summary>
    public const string LocalizeKeyDescription = "{0}_Description";

    /// <summary>
    /// 名称（翻訳）
    /// </summary>
    public baseLocalMessage             LocalizeName;
    
    /// <summary>
    /// 説明文（翻訳）
    /// </summary>
    public baseLocalMessage             LocalizeDescription;

    public int ID;
	public E_ShopItem ShopKind;
	public int ShopTime;
	public int ShopValue;
	public string IconID;
	public string PictureID;
    public string PlacePictureId;               //--- 購入時に配置表す図
	public int CrystalPrice;
	public int Price;
    public int RechargeCoin;                    //--- 充値報償のコイン上限
	public bool Enable;
	public E_ShopItemEffect EffectKind;
	public int EffectValue;
	public string IdleIcon;
	public string WorkingIcon;
	public string CollectIcon;
	public string ObjectWorkingFx;
	public string ObjectCollectFx;
	public string IconWorkingFx;
	public string IconCollectFx;
	public bool UseNotification;
    public string NotificationTitleKey;
    public string NotificationMessageKey;


    /// <summary>
    /// Builds the name localization key from ID, so ID 5 gives "5_Name". Name below reads the
    /// stored LocalizeName message, not this key.
    /// </summary>
    public string KeyName
    {
        get
        {
            return string.Format( LocalizeKeyName, ID );
        }
    }
    
    /// <summary>
    /// アイテムの名称
    /// </summary>
    public string Name
    {
        get
        {
            return LocalizeName.GetMessage();
        }
    }

    public string KeyDescription
    {
        get
        {
            return string.Format( LocalizeKeyDescription, ID );
        }
    }
    
    /// <summary>
    /// アイテムの効果説明文
    /// </summary>
    public string Description
    {
        get
        {
            return LocalizeDescription.GetMessage();
        }
    }
    
    /// <summary>
    /// 獲得可能なアイテムか？
    /// </summary>
    public bool IsCollectable
    {
        get
        {
            return E_ShopItemEffect.ExpRate != EffectKind;
        }
    }
    
	/// <summary>
	/// Resets all 25 fields, the localized messages included, to zero, false, None or empty. A
	/// reused struct therefore carries nothing over from a previous item.
	/// </summary>
	public void Init()
	{
		ID							= 0;
		ShopKind					= E_ShopItem.None;
		ShopTime					= 0;
		ShopValue					= 0;
		IconID						= "";
		PictureID					= "";
		CrystalPrice				= 0;
		Price						= 0;
		EffectKind					= E_ShopItemEffect.None;
		EffectValue					= 0;
		Enable						= false;
		ObjectWorkingFx				= "";
		ObjectCollectFx				= "";
		IconWorkingFx				= "";
		IconCollectFx				= "";
        IdleIcon                    = string.Empty;
        WorkingIcon                 = string.Empty;
        CollectIcon                 = string.Empty;
        PlacePictureId              = string.Empty;
        RechargeCoin                = 0;
        UseNotification             = false;
        NotificationTitleKey        = string.Empty;
        NotificationMessageKey      = string.Empty;
        LocalizeName                = default(baseLocalMessage);
        LocalizeDescription         = default(baseLocalMessage);
	}
	
	// 通知タイトルを取得する
	public string NotificationTitle
	{
		get
		{
			// The localized title is used as a format string with Name as argument {0}, so the
			// translated text decides where the item name appears.
			return string.Format(LocalizeManager.Instance.GetMessage(NotificationTitleKey), Name);
		}
	}
	
	// 通知メッセージを取得する
	public string NotificationMessage
	{
		get
		{
			return string.Format(LocalizeManager.Instance.GetMessage(NotificationMessageKey), Name);
		}
	}
}

public class unitShopItem
{
	public const string UiIconPath = "icons/others/";
	
	public string UUID;
	public int Count;
	
	// 静的データ
	public baseShopItem Info;
	
	/// <summary>
	/// Replaces only the static definition; UUID and Count keep their current values.
	/// </summary>
	public void SetInfo(int _dataID)
	{
		Info = ManagerData.GameData.GetShopItem(_dataID);
	}
	
	public void SetData(ShopItemData inData)
	{
		Info = ManagerData.GameData.GetShopItem(inData.shopitem_id);
		UUID = inData.shopitem_uuid;
		// CountDiff is written back onto inData before Count is overwritten, so this order
		// matters. For example, holding 3 and receiving 5 stores 2. On a fresh object Count is 0,
		// so the full count is stored.
		inData.CountDiff = inData.shopitem_count - Count;
		Count = inData.shopitem_count;
	}
	
	// データID取得
	public int DataID{ get { return Info.ID; } }
	// アイテム名取得
	public string Name{ get { return Info.Name; } }
	// アイテム紹介文取得
	public string Description{ get { return Info.Description; } }
	// アイテム写真取得
	public string Picture{ get { return Info.PictureID; } }
	// アイテムアイコン取得
	public string Icon{ get { return Info.IconID; } }
	// アイテム種類取得
	public E_ShopItem ShopKind{ get { return Info.ShopKind; } }
	// アイテム時間値取得
	public int ShopTime{ get { return Info.ShopTime; } }
	// アイテム数値取得
	public int ShopValue{ get { return Info.ShopValue; } }
	// アイテムクリスタル価格取得
	public int CrystalPrice{ get { return Info.CrystalPrice; } }
	// アイテム金銭価格取得
	public int Price{ get { return Info.Price; } }
	// アイテムの有効無効取得
	public bool Enable{ get { return Info.Enable; } }
	// アイテム効果タイプ取得
	public E_ShopItemEffect EffectKind{ get { return Info.EffectKind; } }
	// アイテム効果の値取得
	public int EffectValue{ get { return Info.EffectValue; } }
	// アイテム分類順のソート
	public int SortShopItemKind{ get { return (int)ShopKind; } }
	// アイテム効果順のソート
	public int SortShopItemEffect{ get { return (int)EffectKind; } }
	
	/// <summary>
	/// True when the player's interactive data returns a slot id of 0 or more for this UUID; -1 or
	/// lower means the item is not in a toy slot.
	/// </summary>
	public bool IsInToySlot
	{
		get
		{
			return ManagerSave.Player.InteractiveData.GetToySlotId(UUID) > -1;
		}
	}
}
