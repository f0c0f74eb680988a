/*
 * Displays one guild member row from the GuildMemberInfo held in the base component's Data. It
 * exposes that record's fields as properties, which the pages use for sorting, focus and requests.
 * OnRefresh redraws the row from Data and hides the row when Data is null. The ClassType setter
 * writes the position back into the record, so a later OnRefresh shows the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex;
using Util;
using ZalviMex.NetworkData;


namespace ZalviMex
{
    // 公会成员ICON.
    public class GuildMemberIcon : BaseChildComponent
    {
        public Text NameText;
        public Image FriendIcon;
        public EnumIcon ClassIcon;      // 职位图.
        public CountNumberUI DonateCount;
        public Text LastTimeText;
        public GameObject FocusRect;

        public Image CharacterIcon;
        public EnumIcon PropertyIcon;
        public Text LevelText;

        public bool Focus
        {
            // Focus state lives only in whether FocusRect is active; there is no separate flag.
            get { return UIHelper.GetActive(FocusRect); }
            set { UIHelper.SetActive(FocusRect, value); }
        }

        public GuildMemberInfo MemberInfo
        {
            // Data must hold a GuildMemberInfo for any property below to work.
            get { return (GuildMemberInfo)Data; }
        }

        // 角色等级
        public int Level
        {
            get { return MemberInfo.ItsCharacter.character_level; }
        }

        // 上次在线时间
        public System.DateTime LoginTime
        {
            get { return System.Convert.ToDateTime(MemberInfo.ItsPlayerInfo.player_logintime); }
        }

        // 职位.
        public int Class
        {
            get { return MemberInfo.member_lv; }
        }

        public eGuildMemberClass ClassType
        {
            get { return MemberInfo.ClassType; }
            set
            {
                // Only the local record changes; Class reads the same member_lv, so it reflects
                // the new value at once.
                MemberInfo.member_lv = (int)value;
                
            }
        }

        // 贡献度
        public int Donation
        {
            get { return MemberInfo.donation; }
        }

        public string PlayerId
        {
            get { return MemberInfo.player_id; }
        }

        public string PlayerName
        {
            get { return MemberInfo.playerinfo.player_name; }
        }

        public baseEquip Equip
        {
            get { return ManagerData.GameData.GetEquip(MemberInfo.ItsEquip.equip_id); }
        }

        public override void OnRefresh()
        {
            var isActive = Data != null;
            // A row with no data is hidden and nothing else is drawn.
            UIHelper.SetActive(gameObject, isActive);
            if (!isActive)
                return;

            UIHelper.SetText(NameText, MemberInfo.ItsPlayerInfo.player_name);
            UIHelper.SetActive(FriendIcon, ManagerSave.Player.IsFriend(MemberInfo.player_id));
            UIHelper.SetEnum(ClassIcon, MemberInfo.member_lv);
            if (DonateCount != null)
                DonateCount.SetNumber(MemberInfo.donation);
            UIHelper.SetText(LastTimeText, DateTimeHelper.GetLoginTimeText(MemberInfo.ItsPlayerInfo.player_logintime));

            var character = ManagerData.GameData.GetCharacter(MemberInfo.ItsCharacter.character_id);
            // The character sprite is loaded asynchronously from the character's IconID, so it can
            // appear after the rest of the row.
            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, CharacterIcon, true);
            // For example, a Level of 35 shows as Lv.35.
            UIHelper.SetText(LevelText, string.Format("Lv.{0}", Level));
            // The property icon comes from the member's equipment, looked up by equip_id in the
            // game data.
            UIHelper.SetEnum(PropertyIcon, (int)Equip.Property);
        }
    }
}
