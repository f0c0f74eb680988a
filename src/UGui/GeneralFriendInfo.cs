/*
 * Base row for friend lists, together with the FriendInfoData it shows. SetData parses a server
 * JSON entry into that data. Refresh stores the data and the delete and detail callbacks, then
 * calls the virtual OnRefresh. OnRefresh fills the character, equip, level, name and login fields,
 * and subclasses extend it after calling base. The delete and detail buttons pass the row's
 * PlayerID to those callbacks.
 */
using System;
using UGui;
using ObriVel.LitJson;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class GeneralFriendInfo : BaseChildComponent
    {
        public Image ImageCharacter;
        public Text TextCharacterLevel;
        public EnumIcon FeatureIcon;
        public EnumIcon PropertyIcon;
        public Image ImageEquip;
        public Text TextEquipLevel;
        public Text TextPlayerName;
        public Text TextPlayerTime;
        public Image ImageUnionIcon;
        public Text TextUnionName;

        #region Properties
        /// <summary>
        /// True only when data is present and its equip is not null or empty; it decides whether
        /// the equip level is shown.
        /// </summary>
        public bool Equiped { get; protected set; }
        public FriendInfoData InfoData { get; protected set; }
        #endregion

        #region Delegates

        /// <summary>
        /// Each receives InfoData.PlayerID; a null callback makes its button do nothing.
        /// </summary>
        public Action<string> DeleteClick;
        public Action<string> DetailClick;

        #endregion

        public class FriendInfoData
        {
            /// <summary>
            /// Null until Init or SetData runs.
            /// </summary>
            public unitCharacter Charactor { get; protected set; }
            public unitEquip Equip { get; protected set; }

            public string PlayerID { get; set; }
            public string PlayerName { get; set; }
            public string LoginTime { get; set; }

            public string GuildName { get; set; } // 길드가 가입되어있지 않으면 empty. 빈 구조체가 보내져옴
            public int GuildType { get; set; }
            public int GuildColor { get; set; }

            public int AddIndex { get; set; }
            public int IsShiny { get; set; }
            public int Supped { get; set; }
            public int IsFriend { get; set; }
            public int IsInvite { get; set; }

            /// <summary>
            /// 0 when there is no character.
            /// </summary>
            public int Level
            {
                get
                {
                    return (this.Charactor != null) ? this.Charactor.Level : 0;
                }
            }

            public DateTime Time
            {
                get
                {
                    // Parses LoginTime with the current culture; a null string gives
                    // DateTime.MinValue and an unparsable one throws FormatException.
                    return Convert.ToDateTime(LoginTime);
                }
            }

            public void Init()
            {
                // Each call replaces both objects, dropping any earlier character and equip state.
                Charactor = new unitCharacter();
                Equip = new unitEquip();
            }

            public void SetData(JSONObject _json)
            {
                // Init runs first so a reused instance starts with fresh character and equip
                // objects.
                this.Init();

                // The character and equip blocks are read unconditionally; e.g. character_level 7
                // becomes Charactor.Level 7 and later shows as "Lv.7".
                this.Charactor.Character_SetInfo(_json["character"]["character_id"].IntNum);
                this.Charactor.Level = _json["character"]["character_level"].IntNum;
                this.Charactor.MoodValue = _json.GetIntValue("character", "character_mood");

                this.Equip.Equip_SetInfo(_json["equip"]["equip_id"].IntNum);
                this.Equip.Level = _json["equip"]["equip_level"].IntNum;

                // Optional fields are read only when present; an absent field keeps the old value,
                // which on a new instance is null for strings and 0 for ints.
                if (_json.HasField("friend_id"))
                    this.PlayerID = _json["friend_id"].str;
                this.PlayerName = _json["playerinfo"]["player_name"].str;
                this.LoginTime = _json["playerinfo"]["player_logintime"].str;

                if (_json.HasField("shiny"))
                    this.IsShiny = _json["shiny"].IntNum;

                if (_json.HasField("give_flag"))
                    this.Supped = _json["give_flag"].IntNum;

                // Without a guild block GuildName stays null, which FriendInfoUI treats as no
                // guild.
                if (_json.HasField("guild"))
                {
                    if (_json["guild"].HasField("name"))
                        this.GuildName = _json["guild"]["name"].str;
                    if (_json["guild"].HasField("flag_type"))
                        this.GuildType = _json["guild"]["flag_type"].IntNum;
                    if (_json["guild"].HasField("flag_color"))
                        this.GuildColor = _json["guild"]["flag_color"].IntNum;
                }

            }
        }


        public void OnButtonDetailClick()
        {
            if (DetailClick != null)
            {
                DetailClick(InfoData.PlayerID);
            }
        }

        public virtual void OnButtonDeleteClick()
        {
            if (DeleteClick != null)
            {
                DeleteClick(InfoData.PlayerID);
            }
        }

        public void Refresh(FriendInfoData _data, Action<string> _onDeleteClick, Action<string> _onDetailClick)
        {
            // Stored both in the base Data, for code that works with the base type, and in the
            // typed InfoData.
            this.Data = this.InfoData = _data;
            this.DeleteClick = _onDeleteClick;
            this.DetailClick = _onDetailClick;

            this.OnRefresh();
        }

        public void Refresh(JSONObject _json, Action<string> _onDeleteClick, Action<string> _onDetailClick)
        {
            // A new data object is built on each call, so rows never share data.
            FriendInfoData data = new FriendInfoData();
            data.SetData(_json);

            this.Refresh(data, _onDeleteClick, _onDetailClick);
        }

        public override void OnRefresh()
        {
            // Equiped is computed before the early return, so clearing the data also resets it to
            // false.
            bool isData = !(InfoData == null);
            Equiped = (isData) && unitEquip.IsNullOrEmpty(InfoData.Equip) == false;

            if (isData == false)
                return;

            ManagerBundle.GameBundle.GetSpriteAsync(InfoData.Charactor.Icon, E_BundleKind.Icon_Characters, ImageCharacter);
            ManagerBundle.GameBundle.GetSpriteAsync(InfoData.Equip.Icon, E_BundleKind.Icon_Equips, ImageEquip);

            UIHelper.SetEnum(FeatureIcon, (int)InfoData.Charactor.Feature);
            UIHelper.SetEnum(PropertyIcon, (int)InfoData.Equip.Property);

            UIHelper.SetText(TextCharacterLevel, "Lv." + InfoData.Charactor.Level.ToString());
            // The equip level text is always written but shown only when equipped.
            UIHelper.SetText(TextEquipLevel, "Lv." + InfoData.Equip.Level);
            UIHelper.SetActive(TextEquipLevel, Equiped);

            UIHelper.SetText(TextPlayerName, InfoData.PlayerName);
            UIHelper.SetText(TextPlayerTime, DateTimeHelper.GetFriendLoginTimeText(InfoData.LoginTime));
        }
    }
}
