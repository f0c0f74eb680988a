/*
 * Friend and helper selection icons. FriendIcon.Refresh stores fields from a Hashtable and calls
 * OnRefresh. OnRefresh toggles every child widget on whether Data is set, then fills portrait,
 * property, mood rank, friendship exp, name, level, equipment, type and name colour.
 * FriendIconListUI builds one icon per hashtable in Container, shuffles their sibling order and
 * keeps focus by FriendID across refreshes. Clicking the focused icon, or remove with nothing
 * focused, confirms the open PrepareFriendPanel. Otherwise focus moves and OnIconSelectedCallback
 * fires. RemoveFocus is shown only while no icon is focused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex;
using System.Collections.Generic;
using System;

namespace UGui
{
    public class FriendIcon : BaseChildComponent
    {
        /// <summary>
        /// Equipment level format; a level of 12 shows as "Lv.12".
        /// </summary>
        public const string LvFormat = "Lv.{0}";
        public Image ImageIcon;
        public Image ImageFocus;
        public Button ButtonIcon;
        public EnumIcon PropertyIcon;
        public EnumIcon FriendShipRankIcon;
        public EnumColor NameColor;

        public Text TextName;
        public Text LabelLevel;
        public Text TextLevel;
        public Text TextFriendship;
        public Text TextEquipLv;
        public Text TextEqupiName;

        public EnumIcon TypeIcon;
        public EnumIcon CharType;
        public EnumIcon EquipType;
        public Image EquipImage;

        /// <summary>
        /// Called by SetFocus with the icon and its new focus state.
        /// </summary>
        public Action<FriendIcon, bool> FocusChangeNotify;

        public unitEquip EquipData;

        #region Property
        public unitCharacter Character
        {
            get
            {
                // Casts the base Data, so it is valid only while Data holds a unitCharacter.
                return (unitCharacter)this.Data;
            }
        }

        public unitEquip Equip
        {
            get
            {
                return this.EquipData;
            }
        }

        public bool ShowFriendShipRank
        {
            get
            {
                return UIHelper.GetActive(this.FriendShipRankIcon);
            }
            set
            {
                UIHelper.SetActive(this.FriendShipRankIcon, value);
            }
        }

        /// <summary>
        /// Focus has no field of its own. It is simply whether ImageFocus is active.
        /// </summary>
        public bool Focus
        {
            get
            {
                return UIHelper.GetActive(this.ImageFocus);
            }
            set
            {
                UIHelper.SetActive(this.ImageFocus, value);
            }
        }
        #endregion

        #region Override

        public override void OnRefresh()
        {
            // With no Data, every widget is hidden and the method returns before any data is read.
            bool isEnable = this.Data != null;

            UIHelper.SetActive(this.PropertyIcon, isEnable);
            UIHelper.SetActive(this.ImageIcon, isEnable);
            UIHelper.SetActive(this.FriendShipRankIcon, isEnable);
            UIHelper.SetActive(this.ImageFocus, isEnable);
            UIHelper.SetActive(this.ButtonIcon, isEnable);
            UIHelper.SetActive(this.LabelLevel, isEnable);
            UIHelper.SetActive(this.TextLevel, isEnable);
            UIHelper.SetActive(this.TextFriendship, isEnable);
            UIHelper.SetActive(this.TextName, isEnable);
            UIHelper.SetActive(this.TextEqupiName, isEnable);
            UIHelper.SetActive(this.TextEquipLv, isEnable);
            UIHelper.SetActive(this.EquipImage, isEnable);

            if (!isEnable)
            {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(this.Character.Icon, E_BundleKind.Icon_Characters, this.ImageIcon, true );

            // The property icon follows the equipment's property, not the character's. With no
            // equipment it shows E_Property.None.
            int property = this.EquipData != null ? (int)this.EquipData.Property : (int)E_Property.None;
            UIHelper.SetEnum(this.PropertyIcon, property);
            UIHelper.SetEnum(this.FriendShipRankIcon, (int)this.Character.Mood);

            int curRankExp = 0;
            int nextRankExp = 0;
            // GetMoodRank fills the current and next rank exp, shown as for example "40/100".
            this.Character.GetMoodRank(out curRankExp, out nextRankExp);
            UIHelper.SetText(this.TextFriendship, curRankExp + "/" + nextRankExp);
            UIHelper.SetText(this.TextName, this.FriendName);
            UIHelper.SetText(this.TextLevel, this.Character.Level.ToString());

            // Equipment with DataID 0 is treated like no equipment: blank level, the localized
            // no-equipment text, and the image's enabled flag off (its active state is untouched).
            if (this.EquipData != null && this.EquipData.DataID != 0)
            {
                UIHelper.SetText(this.TextEquipLv, string.Format(LvFormat, this.EquipData.Level));
                UIHelper.SetText(this.TextEqupiName, this.EquipData.Name);
                UIHelper.SetEnable(this.EquipImage, true);
            }
            else
            {
                UIHelper.SetText(this.TextEquipLv, string.Empty);
                UIHelper.SetText(this.TextEqupiName, LocalizeManager.Instance.GetMessage("PrepareFriendPanel_NoEquip"));
                UIHelper.SetEnable(this.EquipImage, false);
            }

            UIHelper.SetEnum(this.TypeIcon, (int)FriendType);
            UIHelper.SetEnum(this.CharType, (int)this.Character.Feature);
            // Player friends get the Player name colour; every other friend type gets Guest.
            UIHelper.SetEnum(this.NameColor, this.FriendType == eFriendType.Player ? (int)E_FriendColor.Player : (int)E_FriendColor.Guest);

            ManagerBundle.GameBundle.GetSpriteAsync(EquipData.Icon, E_BundleKind.Icon_Equips, this.EquipImage, true);



        }

        #endregion	

        public string FriendID;

        public string FriendName;

        public eFriendType FriendType;

        public int[] FriendSkillLv = new int[3];

        public int CosplayId;

        /// <summary>
        /// PlayerID, PlayerName, Character, Equip, EquipLv, FriendType and cosplay are read
        /// unconditionally. character_rank_skill is optional; when it is absent, FriendSkillLv
        /// keeps its previous array. EquipLv is written into the unitEquip instance taken from the
        /// table. FriendType is stored as a boxed int, hence the double cast.
        /// </summary>
        public void Refresh(Hashtable inHashtable)
        {
            this.FriendID = (string)inHashtable["PlayerID"];
            this.FriendName = (string)inHashtable["PlayerName"];
            this.Data = (unitCharacter)inHashtable["Character"];
            this.EquipData = (unitEquip)inHashtable["Equip"];
            this.EquipData.Level = (int)inHashtable["EquipLv"];
            this.FriendType = (eFriendType)(int)inHashtable["FriendType"];
            if (inHashtable.ContainsKey("character_rank_skill"))
            {
                this.FriendSkillLv = (int[])inHashtable["character_rank_skill"];
            }
            this.CosplayId = (int)inHashtable["cosplay"];
            this.OnRefresh();
        }

        /// <summary>
        /// Sets the visual state first, then passes the read-back value to the listener.
        /// </summary>
        public void SetFocus(bool inValue)
        {
            this.Focus = inValue;

            if (this.FocusChangeNotify != null)
            {
                this.FocusChangeNotify(this, this.Focus);
            }
        }
    }

    public class FriendIconListUI : MonoBehaviour
    {
        /// <summary>
        /// FriendID of the focused friend. It lets focus survive a Refresh that reassigns every
        /// icon.
        /// </summary>
        public string FocusFriend { get; private set; }

        public FriendIcon FocusIcon { get; private set; }

        public FriendIcon IconPrefab;

        public Transform ObjectRemove;

        public Transform RemoveFocus;

        public GameObject Container;

        public ScrollRect ScrollRect;

        public List<FriendIcon> Icons { get; protected set; }

        public List<unitCharacter> Datas { get; protected set; }

        public System.Action<FriendIcon> OnIconSelectedCallback;

        #region Focus
        /// <summary>
        /// A null icon clears focus, sets FocusFriend to empty and shows RemoveFocus. Every other
        /// icon in Icons is unfocused, and each one fires its own FocusChangeNotify.
        /// </summary>
        public FriendIcon SetFocus(FriendIcon inIcon)
        {
            this.FocusIcon = inIcon;
            this.FocusFriend = inIcon != null ? inIcon.FriendID : string.Empty;

            foreach (FriendIcon icon in Icons)
            {
                if (icon != null)
                {
                    icon.SetFocus(icon == this.FocusIcon);
                }
            }

            UIHelper.SetActive(this.RemoveFocus, this.FocusIcon == null);

            return FocusIcon;
        }

        /// <summary>
        /// Matches on FriendID and returns the first hit. Returns null when Icons has not been
        /// built or nothing matches.
        /// </summary>
        public FriendIcon GetFocusIcon()
        {
            if (this.Icons == null)
            {
                return null;
            }

            foreach (FriendIcon icon in Icons)
            {
                if (icon != null && icon.FriendID == this.FocusFriend)
                {
                    return icon;
                }
            }

            return null;
        }

        #endregion

        #region Refresh
        public void Refresh(Hashtable[] inHashTable)
        {
            // Null or empty input leaves the icons and focus as they were.
            if (inHashTable == null || inHashTable.Length == 0)
            {
                return;
            }

            Icons = GameObjectExtensions.GetComponentsInChildren(this.Container, this.IconPrefab, inHashTable.Length);
            for (int i = 0, max = Icons.Count; i < max; i++)
            {
                Icons[i].Refresh(inHashTable[i]);
                // Random.Range with ints excludes max, so each icon moves to an index from 0 to
                // max-1 and the order is shuffled on every Refresh.
                Icons[i].transform.SetSiblingIndex(UnityEngine.Random.Range(0, max));
            }

            // Place frame first item
            if (ObjectRemove != null)
                ObjectRemove.SetAsFirstSibling();

            UIHelper.SetActive(this.Container, false);
            UIHelper.SetActive(this.Container, true);

            if (Icons.Count > 0)
            {
                // An icon whose FriendID matches the remembered one is refocused and scrolled to.
                FriendIcon focusIcon = GetFocusIcon();

                if (focusIcon == null)
                {
                    // With no remembered friend, the child at index 1 is focused. ObjectRemove was
                    // just moved to index 0, so when it exists this is the first icon after the
                    // shuffle. The view then scrolls to RemoveFocus.
                    SetFocus(Container.transform.GetChild(1).GetComponent<FriendIcon>());
                    ScrollToIcon(null);
                }
                else
                {
                    SetFocus(focusIcon);
                    ScrollToIcon(focusIcon);
                }
            }
            else
            {
                SetFocus(null);
            }
        }
        #endregion
        public void HideList()
        {
            // Requests zero icons from the same helper that Refresh uses with the hashtable count.
            GameObjectExtensions.GetComponentsInChildren(this.Container, this.IconPrefab, 0);
        }

        // sort
        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // Icons are sorted by their unitCharacter data. The remove frame then goes last,
            // whereas Refresh puts it first.
            GameObjectExtensions.SortChilds<FriendIcon, unitCharacter>(Container, inSortOption, inSortDir, false);

            // Place frame last item
            if (ObjectRemove != null)
                ObjectRemove.SetAsLastSibling();
        }

        public void OnIconClicked(FriendIcon inIcon)
        {
            // 已選入隊伍
            if (this.FocusIcon == inIcon)
            {
                // Clicking the already-focused icon confirms the panel instead of unfocusing it.
                this.CloseFriendPanel();
                return;
            }
            
            this.SetFocus(inIcon);

            if (this.OnIconSelectedCallback != null)
            {
                this.OnIconSelectedCallback(inIcon);
            }
        }

        /// <summary>
        /// With nothing focused, remove confirms the panel. Otherwise it only clears focus and the
        /// panel stays open.
        /// </summary>
        public void OnRemoveClicked()
        {
            if (this.FocusIcon == null)
            {
                this.CloseFriendPanel();
                return;
            }

            this.SetFocus(null);
        }


        /// <summary>
        /// Converts the target's anchored position into normalized scroll values: horizontal is x
        /// over content width, vertical is 1 minus (-y over content height). A null target scrolls
        /// to RemoveFocus. For example, y = -300 in content 1200 high gives 0.75. Without a
        /// ScrollRect nothing happens.
        /// </summary>
        public void ScrollToIcon(FriendIcon inIcon)
        {
            if (this.ScrollRect == null)
            {
                return;
            }

            RectTransform content = this.Container.GetComponent<RectTransform>();
            RectTransform target = inIcon != null ? inIcon.GetComponent<RectTransform>() : this.RemoveFocus.GetComponent<RectTransform>();

            this.ScrollRect.horizontalNormalizedPosition = target.anchoredPosition.x / content.GetWidth();
            this.ScrollRect.verticalNormalizedPosition = 1 - (-target.anchoredPosition.y / content.GetHeight());
        }


        /// <summary>
        /// Plays the sound, then confirms through PrepareFriendPanel if one is found; otherwise
        /// nothing more happens.
        /// </summary>
        public void CloseFriendPanel()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            PrepareFriendPanel panel = CanvasControl.Instance.FindPanel<PrepareFriendPanel>();
            if (panel != null)
            {
                panel.OnConfirmClick(); 
            }
        }
    }
}
