/*
 * Draws one guild product: its item with the count produced at the current level, a level label,
 * an experience bar and a level-up hint. Levels and experience come from the player's save by
 * product id. The last level shown is kept in PlayerPrefs under a per-product key. Refresh
 * compares the two values to decide on the level-up hint and then stores the current level, so the
 * next refresh compares against this one.
 */
#region Include
using DG.Tweening;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;
#endregion Include

namespace ZalviMex
{
    public class GuildItemIcon : MonoBehaviour
    {
        public const string LvFormat = "Lv.{0}";
        public const string LvMax = "Lv.Max";
        public const string KeyNewProduct = "LastGuildProduct";
        public GameObject LockBackground;
        public GameObject LockImage;
        public GeneralIcon ItemIcon;
        public UnityEngine.UI.Button IconButton;

        public GameObject ExpBarRoot;
        public UnityEngine.UI.Image ExpImage;
        public Text LevelText;

        public GameObject StarObject;
        public Text DescText;
        public TextColor DescColor;
        public GameObject LevelUpHint;
        public ParticleSystem Vfx;

        public GameObject FocusRect;
        public Material BlackMaterial;
        public EnumIcon PropertyIcon;

        public Image IconImage;
        /// <summary>
        /// Built from the prefix and the product id; for example, id 7 gives "LastGuildProduct7".
        /// </summary>
        public string ItsItemKey
        {
            get
            {
                return string.Format("{0}{1}", KeyNewProduct, Data.Id);
            }
        }

        #region 成員變數
        public bool Focus
        {
            set
            {
                UIHelper.SetActive(FocusRect, value);
            }
            get
            {
                // Reads back the active state of FocusRect instead of a stored flag.
                return UIHelper.GetActive(FocusRect);
            }
        }

        public unitGuildItem Data{ get; protected set; }
        public int NowLevel
        {
            get
            {
                return ManagerSave.Player.GetProductLevel(Data.Id);
            }
        }

        public int NowExp
        {
            get
            {
                return ManagerSave.Player.GetProductExp(Data.Id);
            }
        }

        public bool IsMaxlevel
        {
            get
            {
                return NowLevel >= Data.GetMaxLevel();
            }
        }
        #endregion
        #region UI物件實作區域
        public void Refresh(unitGuildItem inItem, bool bInit)
        {
            Data = inItem;
            int nowExp = NowExp;
            int nowlevel = NowLevel;
            int maxLevel = Data.GetMaxLevel();
            int nowMxp = Data.GetCuttentMaxExp(nowlevel);
            // Level 0 or below counts as locked.
            bool isLock = nowlevel <= 0;
            bool isShowLv = (nowExp > 0) && !IsMaxlevel;
            int itemLevel = PlayerPrefs.GetInt(ItsItemKey, 0);
            bool showLvup = nowlevel > itemLevel;
            unitItem itemMain = new unitItem();
            itemMain.Item_SetInfo(Data.ItemId);
            // Product counts are looked up with the level minus one, so level 1 uses entry 0;
            // locked products show 0.
            itemMain.OwnerCount = isLock ? 0 : Data.GetCurrentProductCount(nowlevel - 1);
            ItemIcon.Refresh(itemMain);
            UIHelper.SetActive(LockBackground, false);
            UIHelper.SetActive(LockImage, false);
            UIHelper.SetActive(LevelText, true);
            UIHelper.SetActive(ExpBarRoot, isShowLv);
            // Because the key must already exist, no hint appears the first time an icon is drawn,
            // even at level 1 or higher.
            UIHelper.SetActive(LevelUpHint, showLvup && PlayerPrefs.HasKey(ItsItemKey));
            if (Vfx != null)
            {
                Vfx.Stop();
            }
            if (nowMxp != 0)
            {
                if (ExpImage != null)
                {
                    // The fill is experience over the level's cap; for example, 30 of 120 gives
                    // 0.25.
                    float exp = (float)nowExp / (float)nowMxp;
                    float image = ExpImage.fillAmount;
                    if (exp >= image)
                    {
                        // A rising fill animates over 0.3 seconds.
                        ExpImage.DOFillAmount(exp, 0.3f).SetEase(Ease.OutSine);
                    }
                    else
                    {
                        // A fill lower than the one shown, as when experience restarts at a new
                        // level, snaps into place instead and raises the level-up hint outside the
                        // initial load.
                        UIHelper.SetFillAmount(ExpImage, exp);
                        if (!bInit)
                        {
                            UIHelper.SetActive(LevelUpHint, true);
                        }
                    }
                    // The particle effect plays only on a later refresh where the fill actually
                    // changed.
                    if ((exp != image) && !bInit && (Vfx != null))
                    {
                        Vfx.Play();
                    }
                }

            }
            UIHelper.SetText(LevelText, nowlevel >= maxLevel ? LvMax : string.Format(LvFormat, nowlevel));
            if (!isLock)
            {
                if (IconImage != null)
                {
                    IconImage.material = null;
                }
            }
            else
            {
                if (IconImage != null)
                {
                    // Locked products are drawn with BlackMaterial, and the property icon is reset
                    // to entry 0.
                    IconImage.material = BlackMaterial;
                }
                
                UIHelper.SetEnum(PropertyIcon, 0);
            }
            
            // Saving the level here is what lets the next refresh detect a new level.
            PlayerPrefs.SetInt(ItsItemKey, nowlevel);
        }

        #endregion
    }
}
