/*
 * A guild's record as sent by the server, with read-only views for the guild screens. The member
 * cap is read from the parameter table on every access and defaults to 30. As a result, IsFull and
 * DisplayCount follow the table without the record itself changing.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using Util;

    /// <summary>
    /// 公會資料
    /// </summary>
    [Serializable]
    public class GuildNetworkData
    {
        public int cute_id;
        public string cute_name;
        public int flag_type;
        public int flag_color;
        public string leader_name;
        public int member_count;
        public string createtime;
        public string announce_message;
        public string last_edit_announce_time;

        public static int MaxMember { get { return ManagerData.GameData.GetParameterInt("GuildMaxMember", 30); } }

        public int Uuid { get { return cute_id; } }
        public string CuteName { get { return cute_name; } }
        public int FlagType { get { return flag_type; } }
        public int FlagColor { get { return flag_color; } }
        public string LeaderName { get { return leader_name; } }
        public int MemberCount { get { return member_count; } set { member_count = value; } }
        /// <summary>
        /// With the default cap, a guild of 30 or more members counts as full.
        /// </summary>
        public bool IsFull { get { return MemberCount >= MaxMember; } }
        /// <summary>
        /// For example, 12 members with the default cap shows "12/30".
        /// </summary>
        public string DisplayCount { get { return string.Format("{0}/{1}", MemberCount, MaxMember); } }

        /// <summary>
        /// 名人堂
        /// </summary>
        public string HonorMember { get; set; }
        public string DisplayHonor { get { return HonorMember; } }

        public string DisplayAnnounce { get { return announce_message; } }

        /// <summary>
        /// 公告一天內有更新
        /// </summary>
        public bool IsAnnounceNew
        {
            // Both times come from DateTimeHelper. An empty edit time never counts as new, while
            // an edit made 23 hours ago does.
            get { return !string.IsNullOrEmpty(last_edit_announce_time) && DateTimeHelper.DateTimeNow - DateTimeHelper.GetDateTime(last_edit_announce_time) < TimeSpan.FromDays(1); }
        }

        /// <summary>
        /// 向伺服器重取成員名單來更新人數
        /// </summary>
        public void RenewMemberCount()
        {
            // Passes a null callback and does not change member_count itself.
            ManagerConnect.Guild.RequestMyMember(null);
        }
    }
}
