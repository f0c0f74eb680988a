/*
 * Displays one icon slot for a game entry of a given E_OwnerKind: Equip, Item, Material, ShopItem,
 * Ticket, or a table-derived OwnerKindData record such as Character, Exp, CharacterFragment,
 * MixList or Cosplay. Refresh(object) picks a path by the argument's runtime type, and each
 * RefreshX method copies the source's display values into the private cache fields, Kind and the
 * public data properties. The parameterless Refresh then pushes that cache into the UI references,
 * and Show decides which widgets are visible for the current Kind. Favorite and new-marker state
 * live in ManagerSave.Player, keyed by UUID or data id depending on the kind. The focus highlight
 * objects are instantiated lazily, on the first Refresh(object) call.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// 通用的物件Icon
    /// </summary>
    public class GeneralIcon : BaseChildComponent
    {
        /// <summary>
        /// 使用的類型
        /// </summary>
        public EUseCase UseCase;

        /// <summary>
        /// 選取中的特效物件
        /// </summary>
        [Header("選取中特效物件")]
        public GameObject FocusRectPrefab;

        /// <summary>
        /// 指定使用的物件
        /// </summary>
        [HideInInspector]
        public GameObject FocusRectObject;

        /// <summary>
        /// Highlight prefab used only when Kind is Item; every other kind uses FocusRectPrefab.
        /// RefreshFocus picks between the two.
        /// </summary>
        public GameObject FocusCirclePrefab;

        /// <summary>
        /// Runtime instance of FocusCirclePrefab, created once by LoadFocusObject and placed under
        /// PropertyCircleIcon when that is assigned.
        /// </summary>
        [HideInInspector]
        public GameObject FocusCircleObject;

        #region UIRef

        /// <summary>
        /// Background frame whose enum index follows _property; Refresh resets it to index 0 when
        /// nothing is shown.
        /// </summary>
        [Header("目標底板")]
        public EnumIcon PropertyBgIcon;

        /// <summary>
        /// Frame that Show activates for every kind except Item. It is also the parent of the
        /// rectangular focus object.
        /// </summary>
        public EnumIcon PropertyRectIcon;

        /// <summary>
        /// Round frame that Show activates only for Item. It is also the parent of the circular
        /// focus object.
        /// </summary>
        public EnumIcon PropertyCircleIcon;

        /// <summary>
        /// Property enum icon; Show enables it only for Equip.
        /// </summary>
        [Header("屬性/特化相關")]
        public EnumIcon PropertyIcon;

        /// <summary>
        /// Mask keyed by _property, visible only for Item.
        /// </summary>
        public EnumIcon PropertyMask;

        /// <summary>
        /// Property text keyed by _property, visible for Equip and Item.
        /// </summary>
        public EnumText PropertyText;

        /// <summary>
        /// Attack property icon, visible only for an Item whose _isAttackItem flag is set.
        /// </summary>
        public EnumIcon AttackPropertyIcon;

        /// <summary>
        /// Enum icon driven by _equipRandomQuailty, visible only for Equip.
        /// </summary>
        public EnumIcon EquipRandomQualityIcon;

        /// <summary>
        /// Shares the visibility rule of AttackPropertyIcon: Item kind with _isAttackItem set.
        /// </summary>
        public Image ImageAttackProperty;

        /// <summary>
        /// Bar container shown for Equip, Item and Material.
        /// </summary>
        public GameObject ImageBar;

        /// <summary>
        /// 等級框 = 顯示最大等級
        /// </summary>
        public bool ShowFullLevel;

        /// <summary>
        /// 等級框 = 顯示玩家擁有的數量
        /// 有這個 item#[E_OwnerKind.Item]才有的屬性
        /// </summary>
        public bool ShowItemLevel;

        /// <summary>
        /// 等級框 = 等級
        /// </summary>
        public Text TextLevel;

        /// <summary>
        /// 等級框 = 最大等級
        /// </summary>
        public Text TextMaxLevel;

        /// <summary>
        /// 數量
        /// </summary>
        public Text TextCount;

        /// <summary>
        /// 名稱
        /// </summary>
        public Text TextName;

        /// <summary>
        /// Count label used instead of TextCount when UseCase is Gacha, and only when the count is
        /// above 1.
        /// </summary>
        public Text TextGachaCount;

        /// <summary>
        /// 如果有Key 顯示的等級是 LevelMax
        /// </summary>
        public string LevelMaxKey = string.Empty;

        /// <summary>
        /// Favorite toggle, shown only for Equip and Item, because the Favorite property stores
        /// nothing for other kinds.
        /// </summary>
        [Header("按鈕相關")]
        public Button ButtonFavorite;

        public Button ButtonIcon;

        /// <summary>
        /// Sprite target for the icon path of every sprite-based kind except ShopItem, which draws
        /// into ImageShopItem.
        /// </summary>
        [Header("主要圖片")]
        public Image ImageIcon;

        /// <summary>
        /// Target for _picturePath loaded from _bundle; Show hides it whenever IsOwnerKind is true.
        /// </summary>
        public Image ImagePicture;

        /// <summary>
        /// Star marker whose active state mirrors the Favorite property after each Refresh or
        /// button click.
        /// </summary>
        public Image ImageFavorite;

        /// <summary>
        /// Optional dedicated ShopItem image. RefreshShopItem points it at ImageIcon when it is
        /// unassigned, and from then on Show treats the two as one image.
        /// </summary>
        public Image ImageShopItem;

        /// <summary>
        /// New marker; Refresh shows it from the New property and the Focus setter hides it once
        /// the entry is focused.
        /// </summary>
        public Image ImageNew;

        /// <summary>
        /// Its active state is the backing store of the Selected property.
        /// </summary>
        public Image ImageSelected;

        /// <summary>
        /// Shows the icon of the character holding this equipment; RefreshEquipCharacter drives it.
        /// </summary>
        public Image ImageEquipCharacter;

        /// <summary>
        /// Exp bar background, shown only for Equip.
        /// </summary>
        public Image ImageExpBarBg;

        /// <summary>
        /// Fill amount comes from _expRate, which is 0..1 for Equip and 0 for every other kind.
        /// </summary>
        public Image ImageExpBar;

        /// <summary>
        /// Its active state is the backing store of the AllowUp property, which Refresh sets from
        /// _allowUp.
        /// </summary>
        public Image ImageAllowUp;

        /// <summary>
        /// Shown only for an Item whose IsEnoughMaterial flag was captured as _allowMake.
        /// </summary>
        public Image ImageAllowMake;

        /// <summary>
        /// Fallback icon for kinds outside the sprite list in Refresh; its enum index is the
        /// integer value of Kind.
        /// </summary>
        [Header("OwnerKind擴充")]
        public EnumIcon EnumImageIcon;

        /// <summary>
        /// Kind background keyed by (int)Kind. Its alpha is 1 for MixList and 0.5 for other kinds.
        /// </summary>
        public EnumIcon EnumKindBg;

        /// <summary>
        /// Exp-kind marker shown when the experience gain did not cause a level up.
        /// </summary>
        public Image ImageExpUp;

        /// <summary>
        /// Exp-kind marker shown when the experience gain did cause a level up.
        /// </summary>
        public Image ImageLevelUp;

        /// <summary>
        /// Receives the "+N" level difference string, visible only with ImageLevelUp.
        /// </summary>
        public Text TextLevelUp;

        /// <summary>
        /// Must carry an EnumIcon component, which Refresh sets from (int)JoinType. It is visible
        /// only for CharacterFragment.
        /// </summary>
        public Image FragmentFrame;

        /// <summary>
        /// Toggled with UIHelper.SetEnable rather than SetActive, so its GameObject stays active
        /// and only the component switches.
        /// </summary>
        public Image FragmentMask;

        /// <summary>
        /// Localization key for the MixList name format; when empty, RefreshKindData uses
        /// "MixItemName".
        /// </summary>
        public string MixItemNameKey;

        /// <summary>
        /// Localization key for the CharacterFragment name format; when empty, RefreshKindData uses
        /// "FragmentName".
        /// </summary>
        public string FragmentNameKey;

        /// <summary>
        /// Receives Star on each Refresh; hidden for ShopItem.
        /// </summary>
        [Header("星等")]
        public StarUI StarUi;

        /// <summary>
        /// Each of the per-kind roots below is active only for its own kind, so at most one of them
        /// shows at a time.
        /// </summary>
        [Header("數值相關")]
        public GameObject EquipPropertyRoot;

        public GameObject ItemPropertyRoot;

        public GameObject MaterialPropertyRoot;

        public GameObject ShopItemPropertyRoot;

        /// <summary>
        /// Root and TextDesc show for every kind whenever the icon is shown.
        /// </summary>
        public GameObject DescRoot;

        /// <summary>
        /// Sell price root is hidden for ShopItem and Ticket.
        /// </summary>
        public GameObject SellPriceRoot;

        public Text TextHp;

        public Text TextAtk;

        public Text TextDef;

        /// <summary>
        /// Enum index 1 for an attack-type item and 0 otherwise.
        /// </summary>
        public EnumText AttackTypeText;

        public Text TextCooldown;

        public Text TextCarryMax;

        /// <summary>
        /// Enum index from the material's Type; 0 for every other kind.
        /// </summary>
        public EnumText TextMaterialType;

        /// <summary>
        /// Enum index from the shop item's ShopKind; 0 for every other kind.
        /// </summary>
        public EnumText TextShopItemKind;

        public Text TextExp;

        public Text TextDesc;

        public Text TextSkillDesc;

        /// <summary>
        /// Text comes from _supplyDesc, which only RefreshItem computes.
        /// </summary>
        public Text TextSupplyDesc;

        public Text TextSellPrice;
        #endregion UIRef

        #region 顯示用暫存
        /// <summary>
        /// Sprite path for ImageIcon or ImageShopItem, resolved against _iconBundle.
        /// </summary>
        private string _iconPath;

        /// <summary>
        /// Sprite path for ImagePicture, resolved against _bundle.
        /// </summary>
        private string _picturePath;

        private E_BundleKind _iconBundle;

        private E_BundleKind _bundle;

        /// <summary>
        /// Master visibility flag passed to Show; false after Clear or on empty equipment.
        /// </summary>
        private bool _show;

        /// <summary>
        /// Count shown as "x" plus the number; TextCount and TextGachaCount are hidden when it is 1
        /// or less.
        /// </summary>
        private int _count;

        private string _name;

        private int _level;

        /// <summary>
        /// Shared enum index for the property, background and frame icons. Equip and Item cast
        /// their Property, and the other kinds use 1.
        /// </summary>
        private int _property;

        /// <summary>
        /// When true and LevelMaxKey is set, Refresh shows the localized max-level label instead of
        /// the number.
        /// </summary>
        private bool _isMaxLevel;

        /// <summary>
        /// Kept as a string so kinds without levels can leave it empty.
        /// </summary>
        private string _maxLevel;

        private string _exp;

        private string _hp;

        private string _atk;

        private string _def;

        /// <summary>
        /// Exp bar fill in the range 0..1, for example 30 of 120 exp gives 0.25.
        /// </summary>
        private float _expRate;

        private string _desc;

        private string _skillDesc;

        /// <summary>
        /// Copied from the item's IsAttackTypeIcon and false for every other kind.
        /// </summary>
        private bool _isAttackItem;

        /// <summary>
        /// Assigned only in RefreshItem; the other RefreshX methods leave the previous value in
        /// place.
        /// </summary>
        private string _supplyDesc;

        private string _sellPrice;

        private string _cooldown;

        private string _carryMax;

        private int _materialType;

        private int _shopItemKind;

        /// <summary>
        /// Set only for Exp and similar kind data whose CharacterExp reports a level up; it
        /// switches the Exp markers in Show.
        /// </summary>
        private bool _isLevelUp;

        /// <summary>
        /// Either "+" followed by the level difference, or empty.
        /// </summary>
        private string _levelUp;

        private bool _allowUp;

        private bool _allowMake;

        /// <summary>
        /// Random quality index from equipment; 0 for every other kind.
        /// </summary>
        private int _equipRandomQuailty;

        /// <summary>
        /// Backing field for Focus; RefreshFocus reads it to toggle the highlight objects.
        /// </summary>
        private bool _focus;
        #endregion

        #region 一般資料
        /// <summary>
        /// 資料的類型
        /// </summary>
        public E_OwnerKind Kind { get; protected set; }

        /// <summary>
        /// 資料的ID
        /// </summary>
        public int Id { get; protected set; }

        /// <summary>
        /// 資料的星等
        /// </summary>
        public int Star { get; private set; }

        /// <summary>
        /// 加入類型
        /// </summary>
        public eJoinType JoinType { get; private set; }

        /// <summary>
        /// 價格
        /// </summary>
        public int Price { get; protected set; }

        /// <summary>
        /// 這個資料是不是存放在OwnerKindData
        /// </summary>
        public bool IsOwnerKind { get; protected set; }

        /// <summary>
        /// 是不是標記為最愛
        /// </summary>
        public bool Favorite
        {
            get
            {
                bool __return = false;

                // Only Equip and Item store favorites; every other kind reports false.
                switch (Kind)
                {
                    case E_OwnerKind.Equip:
                        // Equipment favorites are keyed by the instance UUID.
                        __return = ManagerSave.Player.FavoriteEquips.Contains(EquipData.UUID);
                        break;
                    case E_OwnerKind.Item:
                        // Item favorites are also keyed by UUID, whereas the New check below keys
                        // items by DataID.
                        __return = ManagerSave.Player.FavoriteItems.Contains(ItemData.UUID);
                        break;
                }

                return __return;
            }

            set
            {
                // Writes go to ManagerSave.Player; for any kind other than Equip or Item the
                // assignment does nothing.
                switch (Kind)
                {
                    case E_OwnerKind.Equip:
                        if (value)
                        {
                            ManagerSave.Player.SetFavoriteEquip(EquipData.UUID);
                        }
                        else
                        {
                            ManagerSave.Player.RemoveFavoriteEquip(EquipData.UUID);
                        }

                        break;
                    case E_OwnerKind.Item:
                        if (value)
                        {
                            ManagerSave.Player.SetFavoriteItem(ItemData.UUID);
                        }
                        else
                        {
                            ManagerSave.Player.RemoveFavoriteItem(ItemData.UUID);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// 是不是新的
        /// </summary>
        public bool New
        {
            get
            {
                bool __return = false;

                // Each kind checks its own saved new-marker list. Null data yields false rather
                // than a lookup.
                switch (Kind)
                {
                    case E_OwnerKind.Equip:
                        if (EquipData != null)
                        {
                            // Equipment and shop items are tracked by UUID, while items, materials
                            // and tickets are tracked by data id.
                            __return = ManagerSave.Player.NewEquips.Contains(EquipData.UUID);
                        }

                        break;
                    case E_OwnerKind.Item:
                        if (ItemData != null)
                        {
                            __return = ManagerSave.Player.NewItems.Contains(ItemData.DataID);
                        }

                        break;
                    case E_OwnerKind.Material:
                        if (MaterialData != null)
                        {
                            __return = ManagerSave.Player.NewMaterials.Contains(MaterialData.DataID);
                        }

                        break;
                    case E_OwnerKind.ShopItem:
                        if (ShopItemData != null)
                        {
                            __return = ManagerSave.Player.NewShopItems.Contains(ShopItemData.UUID);
                        }

                        break;

                    case E_OwnerKind.Ticket:
                        if (TicketData != null)
                        {
                            __return = ManagerSave.Player.NewTickets.Contains(TicketData.DataId);
                        }

                        break;
                }

                return __return;
            }
        }

        /// <summary>
        /// 角色是不是被裝備了,只有E_OwnerKind.Equip是有效數值
        /// </summary>
        public bool Equiped
        {
            get
            {
                if (Kind != E_OwnerKind.Equip)
                {
                    return false;
                }

                // Any character id above 0 counts as equipped; EquipData must be set whenever Kind
                // is Equip.
                return EquipData.CharacterID > 0;
            }
        }

        /// <summary>
        /// 是不是被選中了
        /// </summary>
        public bool Selected
        {
            get
            {
                return UIHelper.GetActive(ImageSelected);
            }

            set
            {
                UIHelper.SetActive(ImageSelected, value);
            }
        }

        /// <summary>
        /// 是不是有可升級提示
        /// </summary>
        public bool AllowUp
        {
            get
            {
                return UIHelper.GetActive(ImageAllowUp);
            }

            set
            {
                UIHelper.SetActive(ImageAllowUp, value);
            }
        }

        /// <summary>
        /// 是不是正在選取
        /// </summary>
        public bool Focus
        {
            get
            {
                return this._focus;
            }

            set
            {
                // The field is stored before RefreshFocus so the highlight reflects the new value.
                this._focus = value;

                RefreshFocus();

                // Focusing an entry clears its saved new-marker for good; unfocusing leaves the
                // saved state alone.
                if (value)
                {
                    switch (Kind)
                    {
                        case E_OwnerKind.Equip:
                            // Null data passes an empty UUID or id 0 instead of throwing, which
                            // leaves the removal call to handle a missing key.
                            ManagerSave.Player.RemoveNewEquip(EquipData == null ? string.Empty : EquipData.UUID);
                            break;
                        case E_OwnerKind.Item:
                            ManagerSave.Player.RemoveNewItem(ItemData == null ? 0 : ItemData.DataID);
                            break;
                        case E_OwnerKind.Material:
                            ManagerSave.Player.RemoveNewMaterial(MaterialData == null ? 0 : MaterialData.DataID);
                            break;
                        case E_OwnerKind.ShopItem:
                            ManagerSave.Player.RemoveNewShopItem(ShopItemData == null ? string.Empty : ShopItemData.UUID);
                            break;
                        case E_OwnerKind.Ticket:
                            ManagerSave.Player.RemoveNewTicket(TicketData == null ? 0 : TicketData.DataId);
                            break;
                    }

                    // Hides the marker right away instead of waiting for the next Refresh to
                    // re-read New.
                    UIHelper.SetActive(ImageNew, false);
                }
            }
        }

        /// <summary>
        /// 重新計算顯示關係
        /// </summary>
        public void RefreshFocus()
        {
            // Only one highlight can be active: the circle for Item, the rectangle for every other
            // kind, and neither when not focused.
            UIHelper.SetActive(FocusRectObject, this._focus && !ModeEqual(E_OwnerKind.Item));
            UIHelper.SetActive(FocusCircleObject, this._focus && ModeEqual(E_OwnerKind.Item));
        }

        /// <summary>
        /// 載入指定的Object
        /// </summary>
        protected void LoadFocusObject()
        {
            // Each highlight is instantiated only once, when its instance is missing and a prefab
            // is assigned, so repeated refreshes reuse it.
            if (FocusRectObject == null && FocusRectPrefab != null)
            {
                FocusRectObject = Instantiate(FocusRectPrefab);

                // SetParent with worldPositionStays false keeps the prefab's local layout under
                // the frame, or under this icon when the frame is unassigned.
                FocusRectObject.transform.SetParent(PropertyRectIcon != null ? PropertyRectIcon.transform : transform, false);
                // The z offset of -1 moves the highlight toward the camera relative to its parent.
                FocusRectObject.transform.localPosition = new Vector3(0f, 0f, -1f);

                RectTransform rectTransform = FocusRectObject.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // Zeroing anchoredPosition centres the highlight on its parent's anchors
                    // whatever the prefab held.
                    rectTransform.anchoredPosition = Vector2.zero;
                }
            }

            if (FocusCircleObject == null && FocusCirclePrefab != null)
            {
                FocusCircleObject = Instantiate(FocusCirclePrefab);

                FocusCircleObject.transform.SetParent(PropertyCircleIcon != null ? PropertyCircleIcon.transform : transform, false);
                // As first sibling the circle draws before the other children of the round frame,
                // so it sits behind them.
                FocusCircleObject.transform.SetAsFirstSibling();
                FocusCircleObject.transform.localPosition = new Vector3(0f, 0f, -1f);

                RectTransform rectTransform = FocusCircleObject.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    rectTransform.anchoredPosition = Vector2.zero;
                }
            }

            // Applies the current _focus at once so a fresh instance does not appear while
            // unfocused.
            RefreshFocus();
        }

        /// <summary>
        /// 重新設定特效物件的Sort
        /// </summary>
        /// <param name="inCanvas"></param>
        public void ReSort(Canvas inCanvas)
        {
            // Only highlight objects that have been instantiated are re-sorted against the given
            // canvas.
            if (FocusRectObject != null)
            {
                CanvasControl.ParticleRendererResort(FocusRectObject, inCanvas);
            }

            if (FocusCircleObject != null)
            {
                CanvasControl.ParticleRendererResort(FocusCircleObject, inCanvas);
            }
        }

        /// <summary>
        /// 裝備資訊
        /// 類型不為E_OwnerKind.Equip資料為空
        /// </summary>
        public unitEquip EquipData { get; protected set; }

        /// <summary>
        /// 物品資訊
        /// 類型不為E_OwnerKind.Item資料為空
        /// </summary>
        public unitItem ItemData { get; protected set; }

        /// <summary>
        /// 素材資訊
        /// 類型不為E_OwnerKind.Material資料為空
        /// </summary>
        public unitMaterial MaterialData { get; protected set; }

        /// <summary>
        /// 商品資訊
        /// 類型不為E_OwnerKind.ShopItem資料為空
        /// </summary>
        public unitShopItem ShopItemData { get; protected set; }

        /// <summary>
        /// 票券資訊
        /// </summary>
        public unitTicket TicketData { get; protected set; }

        /// <summary>
        /// OwnerKind資訊
        /// 類型為解密或處理完成的表單資料
        /// </summary>
        public OwnerKindData KindData { get; protected set; }

        /// <summary>
        /// 回傳對應類型 資料方便取用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public object GetData<T>()
        {
            // Matching is on the exact type argument, so a derived type does not match and falls
            // through.
            if (typeof(T) == typeof(unitEquip))
            {
                return EquipData;
            }
            else if (typeof(T) == typeof(unitItem))
            {
                return ItemData;
            }
            else if (typeof(T) == typeof(unitMaterial))
            {
                return MaterialData;
            }
            else if (typeof(T) == typeof(unitShopItem))
            {
                return ShopItemData;
            }
            else if (typeof(T) == typeof(unitTicket))
            {
                return TicketData;
            }
            else if (typeof(T) == typeof(OwnerKindData))
            {
                return KindData;
            }

            // When no type matches, this returns default(T) boxed as object: null for reference
            // types, a boxed zero value for value types.
            return default(T);
        }

        /// <summary>
        /// 清除Icon的資料
        /// </summary>
        public void Clear()
        {
            // Setting Kind to None before Refresh makes Show evaluate every per-kind rule against
            // None while hiding everything.
            Kind = E_OwnerKind.None;
            this._show = false;

            // With _show false, Refresh hides the widgets, resets the four frame enums to 0 and
            // returns early.
            Refresh();
        }

        /// <summary>
        /// Returns false only for null input. Any non-null record is handled here and returns true,
        /// which stops Refresh(object) from trying other types.
        /// </summary>
        protected bool ParseKindData(OwnerKindData inData)
        {
            //如果傳進來的物件是空的那就沒必要跑底下的程式碼了
            if (inData == null)
            {
                return false;
            }

            switch (inData.Kind)
            {
                case E_OwnerKind.Equip:
                    // Table-backed kinds are rebuilt as fresh unit objects from the table id, so
                    // the icon shows catalogue values plus the counts carried by the record.
                    unitEquip tmpEquip = new unitEquip();

                    tmpEquip.Equip_SetInfo(inData.Id);
                    // The random quality and type come from the record rather than the table, so
                    // they appear on the icon.
                    tmpEquip.RandomQuality = inData.EquipRandomQuality;
                    tmpEquip.RandomType = inData.EquipRandomType;
                    RefreshEquip(tmpEquip);
                    break;
                case E_OwnerKind.Item:
                    unitItem tmpItem = new unitItem();

                    tmpItem.Item_SetInfo(inData.Id);
                    tmpItem.OwnerCount = inData.Count;
                    RefreshItem(tmpItem);
                    break;
                case E_OwnerKind.Material:
                    unitMaterial tmpMaterial = new unitMaterial();

                    tmpMaterial.Material_SetInfo(inData.Id);
                    tmpMaterial.Count = inData.Count;
                    RefreshMaterial(tmpMaterial);
                    break;
                case E_OwnerKind.ShopItem:
                    unitShopItem tmpShopItem = new unitShopItem();

                    tmpShopItem.SetInfo(inData.Id);
                    // The shop item count is fixed at 1, which keeps the count label hidden
                    // because Show requires a count above 1.
                    tmpShopItem.Count = 1;
                    RefreshShopItem(tmpShopItem);
                    break;

                case E_OwnerKind.Ticket:
                    unitTicket tmpTicket = new unitTicket();

                    // Tickets get ID and Count directly without a SetInfo call.
                    tmpTicket.ID = inData.Id;
                    tmpTicket.Count = inData.Count;
                    RefreshTicket(tmpTicket);
                    break;

                default:
                    //沒有在列表中的那就會是計算過後的資料 直接進行顯示更新
                    RefreshKindData(inData);
                    break;
            }

            return true;
        }

        /// <summary>
        /// 依照傳進來的數值面板或是Item進行自動選擇資訊來源
        /// </summary>
        /// <param name="inData"></param>
        public void Refresh(object inData)
        {
            // Runs before the null check, so the highlight objects exist even when the icon is
            // cleared.
            LoadFocusObject();

            // The raw argument is stored in Data first; RefreshIcon reads it back through another
            // icon's Data.
            Data = inData;

            // Null input clears the icon rather than keeping the previous display.
            if (Data == null)
            {
                Clear();
                return;
            }

            // Each "as" cast yields null unless Data is of that type, so at most one of these
            // casts is non-null.
            GeneralIcon tmpGeneralIcon = Data as GeneralIcon;
            unitEquip tmpEquip = Data as unitEquip;
            unitItem tmpItem = Data as unitItem;
            unitMaterial tmpMaterial = Data as unitMaterial;
            unitShopItem tmpShopItem = Data as unitShopItem;
            unitTicket tmpTicket = Data as unitTicket;
            OwnerKindData tmpOwnerKindData = Data as OwnerKindData;

            //如果元件本身就是OwnerKind型態那各自進行數值更新
            if (ParseKindData(tmpOwnerKindData))
            {
                return;
            }

            //依照不同型態進行顯示
            if (tmpGeneralIcon != null)
            {
                // Another GeneralIcon is mirrored by reading its already-parsed data.
                RefreshIcon(tmpGeneralIcon);
            }
            else if (tmpEquip != null)
            {
                RefreshEquip(tmpEquip);
            }
            else if (tmpItem != null)
            {
                RefreshItem(tmpItem);
            }
            else if (tmpMaterial != null)
            {
                RefreshMaterial(tmpMaterial);
            }
            else if (tmpShopItem != null)
            {
                RefreshShopItem(tmpShopItem);
            }
            else if (tmpTicket != null)
            {
                RefreshTicket(tmpTicket);
            }
        }

        /// <summary>
        /// 使用跟Preview相同的方式進行顯示
        /// </summary>
        public void RefreshIcon(GeneralIcon inIcon)
        {
            // Copies the source icon's Data reference so this icon's Data matches the one it
            // mirrors.
            Data = inIcon.Data;

            if (Data == null)
            {
                Clear();
                return;
            }

            // Dispatches on the source's Kind and passes its per-kind data object, without
            // rebuilding anything from tables.
            switch (inIcon.Kind)
            {
                case E_OwnerKind.Equip:
                    RefreshEquip(inIcon.EquipData);
                    break;
                case E_OwnerKind.Item:
                    RefreshItem(inIcon.ItemData);
                    break;
                case E_OwnerKind.Material:
                    RefreshMaterial(inIcon.MaterialData);
                    break;
                case E_OwnerKind.ShopItem:
                    RefreshShopItem(inIcon.ShopItemData);
                    break;

                case E_OwnerKind.Ticket:
                    RefreshTicket(inIcon.TicketData);
                    break;

                default:
                    // Kinds without their own unit type reuse the source's KindData;
                    // RefreshKindData clears the icon when that is null.
                    RefreshKindData(inIcon.KindData);
                    break;
            }
        }

        /// <summary>
        /// 共同的DataId規格
        /// </summary>
        public int DataId
        {
            get
            {
                // Each known kind returns its data object's id, or 0 when that object is null.
                switch (Kind)
                {
                    case E_OwnerKind.Equip:
                        return EquipData != null ? EquipData.DataID : 0;

                    case E_OwnerKind.Item:
                        return ItemData != null ? ItemData.DataID : 0;

                    case E_OwnerKind.Material:
                        return MaterialData != null ? MaterialData.DataID : 0;

                    case E_OwnerKind.ShopItem:
                        return ShopItemData != null ? ShopItemData.DataID : 0;

                    case E_OwnerKind.Ticket:
                        return TicketData != null ? TicketData.DataId : 0;
                }

                // Every other kind falls back to the OwnerKindData id, or 0 when there is none.
                return KindData != null ? KindData.Id : 0;
            }
        }
        #endregion

        /// <summary>
        /// Alpha for EnumKindBg on every kind except MixList.
        /// </summary>
        public const float KindBgOrigiAlpha = .5f;
        /// <summary>
        /// Full opacity used for the MixList background.
        /// </summary>
        public const float KindBgRecipeAlpha = 1f;



        /// <summary>
        /// Icon scale for every kind except MixList. It is a static field, so changing it affects
        /// every instance.
        /// </summary>
        public static Vector3 KindBgOrigiScale = Vector3.one;
        /// <summary>
        /// MixList icons shrink to 80% in x and y, and z stays at 1.
        /// </summary>
        public static Vector3 KindBgRecipeScale = new Vector3(.8f, .8f, 1);


        #region 複製用的東西
        /// <summary>
        /// 類型為E_OwnerKind.Equip更新顯示
        /// </summary>
        protected void RefreshEquip(unitEquip inEquip)
        {
            // Table-backed data keeps ImagePicture visible, because Show hides the picture only
            // when IsOwnerKind is true.
            IsOwnerKind = false;

            //如果資料是空的直接顯示空的Icon
            if (unitEquip.IsNullOrEmpty(inEquip))
            {
                this._show = false;

                Clear();

                return;
            }

            Kind = E_OwnerKind.Equip;

            EquipData = inEquip;

            this._iconPath = EquipData.Icon;
            this._picturePath = EquipData.Picture;
            this._iconBundle = E_BundleKind.Icon_Equips;
            this._bundle = E_BundleKind.Equips;
            // Always true here, because the empty check above already returned.
            this._show = EquipData != null;
            Id = EquipData.DataID;
            this._count = 0;
            this._name = EquipData.Name;
            this._desc = EquipData.Description;
            this._skillDesc = EquipData.Skill.ShowDescription;
            this._level = EquipData.Level;
            // Below max level this is "Exp/NeedExp", for example 30 and 120 give "30/120". At or
            // above max level it is "MAX".
            this._exp = EquipData.Level < EquipData.MaxLevel ? string.Format("{0}/{1}", EquipData.Exp, EquipData.NeedExp) : "MAX";
            this._property = (int)EquipData.Property;
            this._maxLevel = EquipData.MaxLevel.ToString();
            // The cast to float keeps the division fractional, so 30/120 gives 0.25 and not 0. Max
            // level gives a full bar of 1.
            this._expRate = EquipData.Level < EquipData.MaxLevel ? ((float)EquipData.Exp) / EquipData.NeedExp : 1;
            this._hp = EquipData.FinalHP.ToString();
            this._atk = EquipData.FinalAtk.ToString();
            this._def = EquipData.FinalDef.ToString();
            Star = EquipData.Star;
            this._isAttackItem = false;
            this._isMaxLevel = EquipData.IsLevelMax;
            // N0 formats with group separators and no decimals, for example 12345 becomes "12,345"
            // under an English culture.
            this._sellPrice = string.Format("{0:N0}", EquipData.Info.Price);

            // Fields this kind does not use are reset, so values from a previous kind do not carry
            // over.
            this._cooldown = string.Empty;
            this._carryMax = string.Empty;
            this._materialType = 0;
            this._shopItemKind = 0;
            this._isLevelUp = false;
            this._levelUp = string.Empty;

            Price = EquipData.Info.Price;

            //無意義
            this._allowUp = false;
            this._allowMake = false;

            this._equipRandomQuailty = EquipData.RandomQuality;

            // Equipment has no join type, so the default Bronze drives the FragmentFrame enum.
            JoinType = eJoinType.Bronze;

            // Pushes the cache to the widgets; every RefreshX method ends with this call.
            Refresh();
        }

        /// <summary>
        /// 類型為E_OwnerKind.Item更新顯示
        /// </summary>
        protected void RefreshItem(unitItem inItem)
        {
            IsOwnerKind = false;

            Kind = E_OwnerKind.Item;

            ItemData = inItem;

            this._iconPath = ItemData.Icon;
            this._picturePath = ItemData.Picture;
            this._iconBundle = E_BundleKind.Icon_Items;
            this._bundle = E_BundleKind.Items;
            this._show = ItemData != null;
            Id = ItemData.DataID;
            this._count = ItemData.OwnerCount;
            this._name = ItemData.Name;
            this._desc = ItemData.Description;
            // The description is copied into the skill text field so the skill text slot shows the
            // item description.
            this._skillDesc = ItemData.Description;// 物品沒有技能説明,但自動變化塊為了方便期間放置說明顯示所以dup一份
            this._level = ItemData.Level;
            this._exp = string.Empty;
            this._property = (int)ItemData.Property;
            this._maxLevel = ItemData.MaxLevel.ToString();
            this._hp = string.Empty;
            this._atk = string.Empty;
            this._def = string.Empty;
            this._expRate = 0f;
            Star = ItemData.Star;
            this._isAttackItem = ItemData.IsAttackTypeIcon;

            //未達攜帶上限且有配方時才顯示補充提示
            this._supplyDesc = TextSupplyDesc == null ? string.Empty : inItem.OwnerCount >= inItem.MaxCounts ? string.Empty : !ManagerSave.Flags.IsMixExist(inItem.DataID) ? string.Empty : inItem.OwnerCount <= 0 ? LocalizeManager.Instance.GetMessage("PrepareItemPanel_SupplyNone") : LocalizeManager.Instance.GetMessage("PrepareItemPanel_SupplyLow");

            this._isMaxLevel = false;
            this._sellPrice = string.Format("{0:N0}", ItemData.Info.Price);
            // The localized "Item_Cooldown" message is used as a format string, with CoolDownTime
            // in place of {0}.
            this._cooldown = string.Format(LocalizeManager.Instance.GetMessage("Item_Cooldown"), ItemData.CoolDownTime);
            this._carryMax = ItemData.MaxCounts.ToString();
            this._materialType = 0;
            this._shopItemKind = 0;
            this._isLevelUp = false;
            this._levelUp = string.Empty;

            Price = ItemData.Info.Price;

            // The upgrade and craftable hints come straight from the item's own flags.
            this._allowUp = inItem.IsAllowLevelUp;
            this._allowMake = inItem.IsEnoughMaterial;

            this._equipRandomQuailty = 0;

            JoinType = eJoinType.Bronze;

            Refresh();
        }

        /// <summary>
        /// 類型為E_OwnerKind.Material更新顯示
        /// </summary>
        protected void RefreshMaterial(unitMaterial inMaterial)
        {
            IsOwnerKind = false;

            Kind = E_OwnerKind.Material;

            MaterialData = inMaterial;

            this._iconPath = MaterialData.Icon;
            this._picturePath = MaterialData.Picture;
            this._iconBundle = E_BundleKind.Icon_Materials;
            this._bundle = E_BundleKind.Materials;
            this._show = MaterialData != null;
            Id = MaterialData.DataID;
            this._count = MaterialData.Count;
            this._name = MaterialData.Name;
            this._desc = MaterialData.Description;
            this._skillDesc = string.Empty;
            this._level = 0;
            this._exp = string.Empty;
            // Index 1 is the shared property index for every kind without its own property.
            this._property = 1;
            this._maxLevel = string.Empty;
            this._hp = string.Empty;
            this._atk = string.Empty;
            this._def = string.Empty;
            this._expRate = 0f;
            Star = MaterialData.Star;
            this._isAttackItem = false;
            this._isMaxLevel = false;
            this._sellPrice = string.Format("{0:N0}", MaterialData.Info.Price);
            this._cooldown = string.Empty;
            this._carryMax = string.Empty;
            // The material type enum is stored as an int so TextMaterialType can switch on it.
            this._materialType = (int)MaterialData.Type;
            this._shopItemKind = 0;
            this._isLevelUp = false;
            this._levelUp = string.Empty;

            Price = MaterialData.Info.Price;

            this._allowUp = false;
            this._allowMake = false;

            this._equipRandomQuailty = 0;

            JoinType = eJoinType.Bronze;

            Refresh();
        }

        /// <summary>
        /// 類型為E_OwnerKind.ShopItem更新顯示
        /// </summary>
        protected void RefreshShopItem(unitShopItem inShopItem)
        {
            IsOwnerKind = false;

            //如果專用的物件沒有指定就吧通常用的物件塞指定進去
            if (ImageShopItem == null)
            {
                ImageShopItem = ImageIcon;
            }

            Kind = E_OwnerKind.ShopItem;

            ShopItemData = inShopItem;

            this._iconPath = ShopItemData.Icon;
            this._picturePath = ShopItemData.Picture;
            this._iconBundle = E_BundleKind.Icon_ShopItem;
            this._bundle = E_BundleKind.ShopItems;
            this._show = ShopItemData != null;
            Id = ShopItemData.DataID;
            this._count = ShopItemData.Count;
            this._name = ShopItemData.Name;
            this._desc = ShopItemData.Description;
            this._skillDesc = string.Empty;
            this._level = 0;
            this._exp = string.Empty;
            this._property = 1;
            this._maxLevel = string.Empty;
            this._hp = string.Empty;
            this._atk = string.Empty;
            this._def = string.Empty;
            this._expRate = 0f;
            Star = 0;
            this._isAttackItem = false;
            this._isMaxLevel = false;
            this._sellPrice = string.Format("{0:N0}", ShopItemData.Info.Price);
            this._cooldown = string.Empty;
            this._carryMax = string.Empty;
            this._materialType = 0;
            this._shopItemKind = (int)ShopItemData.ShopKind;
            this._isLevelUp = false;
            this._levelUp = string.Empty;

            // Shop items report a Price of 0, even though the sell price text shows the table
            // price.
            Price = 0;

            this._allowUp = false;
            this._allowMake = false;

            this._equipRandomQuailty = 0;

            JoinType = eJoinType.Bronze;

            Refresh();
        }

        public void RefreshTicket(unitTicket inTicket)
        {
            IsOwnerKind = false;

            Kind = E_OwnerKind.Ticket;

            TicketData = inTicket;

            // Tickets use IconId for both the icon and the picture, from the same ticket bundle.
            this._iconPath = TicketData.IconId;
            this._picturePath = TicketData.IconId;
            this._iconBundle = E_BundleKind.Icon_Tickets;
            this._bundle = E_BundleKind.Icon_Tickets;
            this._show = TicketData != null;
            Id = TicketData.DataId;
            this._count = TicketData.Count;
            this._name = TicketData.Name;
            this._desc = TicketData.Description;
            this._skillDesc = string.Empty;
            this._level = 0;
            this._exp = string.Empty;
            this._property = 1;
            this._maxLevel = string.Empty;
            this._hp = string.Empty;
            this._atk = string.Empty;
            this._def = string.Empty;
            this._expRate = 0f;
            Star = 0;
            this._isAttackItem = false;
            this._isMaxLevel = false;
            // Always the formatted zero, "0".
            this._sellPrice = string.Format("{0:N0}", 0);
            this._cooldown = string.Empty;
            this._carryMax = string.Empty;
            this._materialType = 0;
            this._shopItemKind = 0;
            this._isLevelUp = false;
            this._levelUp = string.Empty;

            Price = 0;

            this._allowUp = false;
            this._allowMake = false;

            this._equipRandomQuailty = 0;

            JoinType = eJoinType.Bronze;

            Refresh();
        }

        /// <summary>
        /// KindData的ID
        /// </summary>
        public int KindDataId
        {
            get
            {
                // Returns 0 when no kind data is held, so the table lookups below receive id 0 in
                // that case.
                return this.KindData != null ? KindData.Id : 0;
            }
        }

        /// <summary>
        /// 類型非下列型態的E_OwnerKind更新顯示
        /// (不在資料集中的資料是透過計算加工後得到的所以另外寫起來比較好)
        /// </summary>
        public void RefreshKindData(OwnerKindData inKindData)
        {
            if (inKindData == null)
            {
                Clear();
                return;
            }

            // Marks derived data, which hides ImagePicture in Show.
            IsOwnerKind = true;

            Kind = inKindData.Kind;

            this.KindData = inKindData;
            // Paths start empty; only the cases below fill them. Kinds without a case get no
            // sprite and are drawn through EnumImageIcon.
            this._iconPath = string.Empty;
            this._picturePath = string.Empty;
            this._show = KindData != null;
            Id = KindData.Id;
            Star = 0;
            this._count = KindData.Count;
            // Name and description come from the helper by kind and id; several cases below
            // overwrite them.
            this._name = Util.OwnerKindHelper.GetKindName(Kind, KindDataId);
            this._desc = Util.OwnerKindHelper.GetKindDesc(Kind, KindDataId);
            this._level = 0;
            JoinType = eJoinType.Bronze;

            switch (Kind)
            {
                case E_OwnerKind.Exp:
                case E_OwnerKind.CharacterFragment:
                case E_OwnerKind.Character:
                    // Exp, CharacterFragment and Character all draw the character's art and take
                    // its JoinType for the fragment frame.
                    baseCharacter tmpCharacter = ManagerData.GameData.GetCharacter(KindDataId);
                    this._iconPath = tmpCharacter.IconID;
                    this._picturePath = tmpCharacter.PictureID;
                    this._iconBundle = E_BundleKind.Icon_Characters;
                    this._bundle = E_BundleKind.Characters;
                    JoinType = tmpCharacter.JoinType;

                    if (Kind == E_OwnerKind.CharacterFragment)
                    {
                        // An empty FragmentNameKey falls back to "FragmentName", and the character
                        // name fills the format's placeholder.
                        string tmpKey = string.IsNullOrEmpty(FragmentNameKey) ? "FragmentName" : FragmentNameKey;
                        this._name = string.Format(LocalizeManager.Instance.GetMessage(tmpKey), tmpCharacter.Name);
                    }

                    break;
                case E_OwnerKind.MixList:
                    // The player's saved recipe state supplies the level, while the table recipe
                    // supplies the crafted item's art and name.
                    unitMix tmpMix = ManagerSave.Flags.GetMixData(KindDataId);
                    baseMix tmpRecipe = ManagerData.GameData.GetMix(KindDataId);
                    int tmpItemId = tmpRecipe.ItemId;
                    baseItem tmpItem = ManagerData.GameData.GetItem(tmpItemId);
                    this._iconPath = tmpItem.IconID;
                    this._picturePath = tmpItem.PictureID;
                    this._iconBundle = E_BundleKind.Icon_Items;
                    this._bundle = E_BundleKind.Items;
                    Star = tmpItem.Star;

                    string tmpMixItemNameKey = string.IsNullOrEmpty(MixItemNameKey) ? "MixItemName" : MixItemNameKey;
                    this._name = string.Format(LocalizeManager.Instance.GetMessage(tmpMixItemNameKey), tmpItem.Name);
                    // A recipe with no saved state is shown at level 1, and that level selects the
                    // description text.
                    this._level = tmpMix == null ? 1 : tmpMix.Level;
                    this._desc = tmpRecipe.GetLevelDesc(this._level);

                    break;
                case E_OwnerKind.Cosplay:
                    unitCosplay tmpCosplay = ManagerData.GameData.GetCosplayById(KindDataId);

                    // A missing costume entry is replaced by a default instance so the field reads
                    // below have an object to read.
                    if (tmpCosplay == null)
                    {
                        tmpCosplay = new unitCosplay();
                    }

                    this._iconPath = tmpCosplay.Icon;
                    this._picturePath = tmpCosplay.Picture;
                    this._iconBundle = E_BundleKind.Icon_Cosplay;
                    this._bundle = E_BundleKind.Cosplay;
                    this._name = tmpCosplay.Name;
                    this._level = 0;
                    this._desc = string.Empty;
                    break;
            }

            // Common resets for derived data, applied after the per-kind switch so they hold for
            // every case.
            this._skillDesc = string.Empty;
            this._exp = string.Empty;
            this._property = 1;
            this._maxLevel = string.Empty;
            this._hp = string.Empty;
            this._atk = string.Empty;
            this._def = string.Empty;
            this._expRate = 0f;
            this._isAttackItem = false;
            this._isMaxLevel = false;
            this._sellPrice = string.Empty;
            this._cooldown = string.Empty;
            this._carryMax = string.Empty;
            this._materialType = 0;
            this._shopItemKind = 0;
            // Level-up state is read only from CharacterExp; without it the flag is false.
            this._isLevelUp = KindData != null && KindData.CharacterExp != null ? KindData.CharacterExp.IsLevelUp : false;
            string LevelDiff = KindData != null && KindData.CharacterExp != null ? "+" + KindData.CharacterExp.LevelDiff : string.Empty;
            // For example LevelDiff 2 gives "+2", but only on a level up; otherwise the text is
            // empty.
            this._levelUp = this._isLevelUp ? LevelDiff : string.Empty;

            Price = 0;
            
            // An Exp entry without a level up shows the total exp gained as its count, replacing
            // the record's Count.
            if (Kind == E_OwnerKind.Exp && KindData != null && KindData.CharacterExp != null && !this._isLevelUp)
            {
                this._count = KindData.CharacterExp.TotalExpDiff;
            }

            this._allowUp = false;
            this._allowMake = false;

            this._equipRandomQuailty = 0;

            Refresh();
        }
        #endregion

        public void Refresh()
        {
            // Visibility runs first, so widgets for the wrong kind are hidden before any content
            // is written.
            Show(this._show);

            // A hidden icon resets the four frame enums to 0 and skips every content update.
            if (!this._show)
            {
                //清掉底圖顯示
                UIHelper.SetEnum(PropertyBgIcon, 0);
                UIHelper.SetEnum(PropertyRectIcon, 0);
                UIHelper.SetEnum(PropertyCircleIcon, 0);
                UIHelper.SetEnum(PropertyIcon, 0);
                return;
            }

            RefreshFocus();

            // Sprite-based kinds load their icon asynchronously into ImageShopItem for ShopItem or
            // ImageIcon otherwise; all other kinds use the enum icon.
            switch (Kind)
            {
                case E_OwnerKind.Character:
                case E_OwnerKind.Equip:
                case E_OwnerKind.Item:
                case E_OwnerKind.Material:
                case E_OwnerKind.ShopItem:
                case E_OwnerKind.Exp:
                case E_OwnerKind.MixList:
                case E_OwnerKind.CharacterFragment:
                case E_OwnerKind.Ticket:
                case E_OwnerKind.Cosplay:
                    //一般圖片更新
                    ManagerBundle.GameBundle.GetSpriteAsync(this._iconPath, this._iconBundle, Kind == E_OwnerKind.ShopItem ? ImageShopItem : ImageIcon, true);
                    break;

                default:
                    //OwnerKind其他類型的直接抓列舉來顯示
                    UIHelper.SetEnum(EnumImageIcon, (int)Kind);
                    break;
            }

            //基本類型圖片
            ManagerBundle.GameBundle.GetSpriteAsync(this._picturePath, this._bundle, ImagePicture, true);

            //等級的顯示方式
            string tmpLevelStr = "Lv.";

            // The max-level label needs both the max flag and a non-empty LevelMaxKey; the message
            // fetched is always "Label_LevelMax".
            if (_isMaxLevel && !string.IsNullOrEmpty(LevelMaxKey))
            {
                tmpLevelStr += LocalizeManager.Instance.GetMessage("Label_LevelMax");
            }
            else
            {
                // With ShowFullLevel, level 5 and max "10" give "Lv.5/10"; without it the text is
                // "Lv.5".
                tmpLevelStr += ShowFullLevel ? _level + "/" + _maxLevel : _level.ToString();
            }

            UIHelper.SetText(TextLevel, tmpLevelStr);
            UIHelper.SetText(TextMaxLevel, _maxLevel);
            // Both count labels receive the same text; Show decides which one is visible by
            // UseCase.
            UIHelper.SetText(TextCount, "x" + this._count);
            UIHelper.SetText(TextGachaCount, "x" + this._count);
            UIHelper.SetText(TextName, this._name);
            UIHelper.SetText(TextDesc, this._desc);

            //各類型的列舉切換
            UIHelper.SetEnum(PropertyIcon, this._property);
            UIHelper.SetEnum(PropertyBgIcon, this._property);
            UIHelper.SetEnum(PropertyRectIcon, this._property);
            UIHelper.SetEnum(PropertyCircleIcon, this._property);
            UIHelper.SetEnum(AttackPropertyIcon, this._property);
            UIHelper.SetEnum(PropertyMask, this._property);
            UIHelper.SetEnum(PropertyText, this._property);

            UIHelper.SetEnum(EnumKindBg, (int)Kind);

            // MixList entries get the smaller icon and the fully opaque background; every other
            // kind uses the default scale and alpha 0.5.
            UIHelper.SetScale(ImageIcon, Kind == E_OwnerKind.MixList ? KindBgRecipeScale : KindBgOrigiScale);
            UIHelper.SetAlpha(EnumKindBg, Kind == E_OwnerKind.MixList ? KindBgRecipeAlpha : KindBgOrigiAlpha);

            UIHelper.SetText(TextHp, this._hp);
            UIHelper.SetText(TextAtk, this._atk);
            UIHelper.SetText(TextDef, this._def);
            UIHelper.SetEnum(AttackTypeText, this._isAttackItem ? 1 : 0);
            UIHelper.SetText(TextCooldown, this._cooldown);
            UIHelper.SetText(TextCarryMax, this._carryMax);
            UIHelper.SetEnum(TextMaterialType, this._materialType);
            UIHelper.SetEnum(TextShopItemKind, this._shopItemKind);
            UIHelper.SetText(TextExp, this._exp);
            UIHelper.SetText(TextDesc, this._desc);
            UIHelper.SetText(TextSkillDesc, this._skillDesc);
            UIHelper.SetText(TextSupplyDesc, this._supplyDesc);
            UIHelper.SetFillAmount(ImageExpBar, this._expRate);
            // Favorite and New are read live from the save data on each Refresh, not from the
            // cache.
            UIHelper.SetActive(ImageFavorite, Favorite);
            UIHelper.SetActive(ImageNew, New);
            UIHelper.SetText(TextSellPrice, this._sellPrice);
            UIHelper.SetText(TextLevelUp, this._levelUp);
            UIHelper.SetEnum(EquipRandomQualityIcon, this._equipRandomQuailty);

            // The frame enum follows JoinType, which is Bronze except for character-based kind
            // data.
            if (FragmentFrame != null)
            {
                EnumIcon tmpEnumIcon = FragmentFrame.GetComponent<EnumIcon>();
                UIHelper.SetEnum(tmpEnumIcon, (int)JoinType);
            }

            // Goes through the property so ImageAllowUp is toggled.
            AllowUp = this._allowUp;

            //星等顯示
            if (StarUi != null)
            {
                StarUi.SetStar(Star);
            }

            // Runs last so it can hide ImageEquipCharacter even though Show enabled it for all
            // Equip entries.
            RefreshEquipCharacter();
        }

        /// <summary>
        /// 刷新裝備上的角色圖片，跟ID跟有關
        /// </summary>
        private void RefreshEquipCharacter()
        {
            //沒裝備或是不是裝備類型就把它看不見隱藏起來
            if (!ModeEqual(E_OwnerKind.Equip) || !Equiped || ImageEquipCharacter == null)
            {
                UIHelper.SetActive(ImageEquipCharacter, false);

                return;
            }

            // Looks up the holder by CharacterID and loads its icon asynchronously from the
            // character icon bundle.
            baseCharacter tmpCharacter = ManagerData.GameData.GetCharacter(EquipData.CharacterID);

            ManagerBundle.GameBundle.GetSpriteAsync(tmpCharacter.IconID, E_BundleKind.Icon_Characters, ImageEquipCharacter, true);
            UIHelper.SetActive(ImageEquipCharacter, true);
        }

        public void OnButtonFavoriteClicked()
        {
            // The setter writes the toggled state to ManagerSave.Player, and the getter reads it
            // back for the marker.
            Favorite = !Favorite;

            UIHelper.SetActive(ImageFavorite, Favorite);
        }

        /// <summary>
        /// 檢查目前的類型 任意符合下列資料其中之一 回傳true
        /// </summary>
        /// <param name="inKinds"></param>
        /// <returns></returns>
        private bool ModeOr(params E_OwnerKind[] inKinds)
        {
            bool __return = false;

            // Any single match sets the result; an empty list returns false.
            for (int Index = 0; Index < inKinds.Length; Index++)
            {
                __return |= Kind == inKinds[Index];
            }

            return __return;
        }

        /// <summary>
        /// 檢查目前的類型 都要符合下列資料的條件 回傳true
        /// </summary>
        /// <param name="inKinds"></param>
        /// <returns></returns>
        private bool ModeAnd(params E_OwnerKind[] inKinds)
        {
            bool __return = true;

            // Every entry must equal Kind, so two different kinds always give false, and an empty
            // list gives true.
            for (int Index = 0; Index < inKinds.Length; Index++)
            {
                __return &= Kind == inKinds[Index];
            }

            return __return;
        }

        /// <summary>
        /// 檢查目前的類型是不是等於指定的類型
        /// </summary>
        /// <param name="inKind"></param>
        /// <returns></returns>
        private bool ModeEqual(E_OwnerKind inKind)
        {
            return Kind == inKind;
        }

        /// <summary>
        /// 統一控制各種UI的顯示狀態
        /// </summary>
        /// <param name="inOnOff"></param>
        private void Show(bool inOnOff)
        {
            // Frame and highlight choice use the same Item test, so a frame and its highlight
            // always appear together.
            UIHelper.SetActive(PropertyRectIcon, inOnOff && !ModeEqual(E_OwnerKind.Item));
            UIHelper.SetActive(PropertyCircleIcon, inOnOff && ModeEqual(E_OwnerKind.Item));

            // When ImageShopItem is the same object as ImageIcon both lines target one image,
            // which stays active for every kind. Otherwise ImageIcon is for non-shop kinds and
            // ImageShopItem is for ShopItem only.
            UIHelper.SetActive(ImageIcon, inOnOff && (ImageIcon == ImageShopItem || Kind != E_OwnerKind.ShopItem));
            UIHelper.SetActive(ImageShopItem, inOnOff && (ImageIcon == ImageShopItem || Kind == E_OwnerKind.ShopItem));

            UIHelper.SetActive(ImagePicture, inOnOff && !IsOwnerKind);
            // A count of 1 or less hides both count labels. TextCount is the normal label, and
            // also shows in Gacha mode when no TextGachaCount is assigned.
            UIHelper.SetActive(TextCount, inOnOff && this._count > 1 && (TextGachaCount == null || UseCase == EUseCase.Normal));
            UIHelper.SetActive(TextGachaCount, inOnOff && this._count > 1 && UseCase == EUseCase.Gacha);
            // The level shows for Equip always and for Item only when ShowItemLevel is set.
            UIHelper.SetActive(TextLevel, inOnOff && (ModeEqual(E_OwnerKind.Equip) || (ShowItemLevel && ModeEqual(E_OwnerKind.Item))));
            UIHelper.SetActive(TextName, inOnOff);
            UIHelper.SetActive(TextDesc, inOnOff);
            UIHelper.SetActive(PropertyText, inOnOff && ModeOr(E_OwnerKind.Equip, E_OwnerKind.Item));
            UIHelper.SetActive(PropertyIcon, inOnOff && ModeEqual(E_OwnerKind.Equip));
            UIHelper.SetActive(AttackPropertyIcon, inOnOff && ModeEqual(E_OwnerKind.Item) && this._isAttackItem);
            UIHelper.SetActive(ImageAttackProperty, inOnOff && ModeEqual(E_OwnerKind.Item) && this._isAttackItem);
            UIHelper.SetActive(PropertyMask, inOnOff && ModeEqual(E_OwnerKind.Item));
            UIHelper.SetActive(ImageFavorite, inOnOff && ModeOr(E_OwnerKind.Equip, E_OwnerKind.Item));
            // Enabled for any shown kind here; Refresh later sets it from New, which hides it when
            // nothing is marked.
            UIHelper.SetActive(ImageNew, inOnOff);
            UIHelper.SetActive(ButtonFavorite, inOnOff && ModeOr(E_OwnerKind.Equip, E_OwnerKind.Item));
            // Enabled here for equipment, then RefreshEquipCharacter at the end of Refresh hides
            // it when no character holds the item.
            UIHelper.SetActive(ImageEquipCharacter, inOnOff && ModeEqual(E_OwnerKind.Equip));
            UIHelper.SetActive(ImageExpBar, inOnOff && ModeEqual(E_OwnerKind.Equip));
            UIHelper.SetActive(ImageBar, inOnOff && ModeOr(E_OwnerKind.Equip, E_OwnerKind.Item, E_OwnerKind.Material));

            UIHelper.SetActive(SellPriceRoot, inOnOff && !ModeEqual(E_OwnerKind.ShopItem) && !ModeEqual(E_OwnerKind.Ticket));
            UIHelper.SetActive(EquipPropertyRoot, inOnOff && ModeEqual(E_OwnerKind.Equip));
            UIHelper.SetActive(ItemPropertyRoot, inOnOff && ModeEqual(E_OwnerKind.Item));
            UIHelper.SetActive(MaterialPropertyRoot, inOnOff && ModeEqual(E_OwnerKind.Material));
            UIHelper.SetActive(ShopItemPropertyRoot, inOnOff && ModeEqual(E_OwnerKind.ShopItem));
            UIHelper.SetActive(DescRoot, inOnOff);
            UIHelper.SetActive(TextMaxLevel, inOnOff && ModeEqual(E_OwnerKind.Equip));
            UIHelper.SetActive(ImageExpBarBg, inOnOff && ModeEqual(E_OwnerKind.Equip));
            UIHelper.SetActive(TextDesc, inOnOff);
            UIHelper.SetActive(TextSkillDesc, inOnOff && ModeOr(E_OwnerKind.Equip, E_OwnerKind.Item));
            UIHelper.SetActive(TextSupplyDesc, inOnOff && ModeEqual(E_OwnerKind.Item));
            UIHelper.SetActive(StarUi, inOnOff && !ModeEqual(E_OwnerKind.ShopItem));
            UIHelper.SetActive(FragmentFrame, inOnOff && ModeEqual(E_OwnerKind.CharacterFragment));
            // Uses SetEnable, unlike the rest, so the mask's GameObject stays active.
            UIHelper.SetEnable(FragmentMask, inOnOff && ModeEqual(E_OwnerKind.CharacterFragment));

            //經驗值
            UIHelper.SetActive(ImageLevelUp, inOnOff && ModeEqual(E_OwnerKind.Exp) && this._isLevelUp);
            UIHelper.SetActive(TextLevelUp, inOnOff && ModeEqual(E_OwnerKind.Exp) && this._isLevelUp);
            UIHelper.SetActive(ImageExpUp, inOnOff && ModeEqual(E_OwnerKind.Exp) && !this._isLevelUp);

            //特化
            UIHelper.SetActive(EquipRandomQualityIcon, inOnOff && ModeEqual(E_OwnerKind.Equip));

            //可製作
            UIHelper.SetActive(ImageAllowMake, inOnOff && ModeEqual(E_OwnerKind.Item) && this._allowMake);
        }

        //顯示方式
        public enum EUseCase
        {
            /// <summary>
            /// Normal shows counts in TextCount, and Gacha shows them in TextGachaCount.
            /// </summary>
            Normal,
            Gacha
        }
    }
}
