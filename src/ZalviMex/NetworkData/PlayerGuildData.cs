/*
 * The player's own guild state: the current guild, a guild being registered, the rank, and the
 * reward and product times. HaveGuild needs a guild with a positive id, and GuildName assumes such
 * a guild exists. Guild ids the player applied to are kept only in this list, duplicates included,
 * until ClearApply.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;
    using Util;

    /// <summary>
    /// 玩家的公會狀態
    /// </summary>
    public class PlayerGuildData
    {
        public GuildNetworkData MyGuild;
        public GuildNetworkData RegisterGuild;
        public eGuildMemberClass ClassType;
        public string re_reward_time;
        public string re_product_time;
        public bool register_tips;

        private List<int> applies = new List<int>();

        public bool HaveGuild { get { return MyGuild != null && MyGuild.Uuid > 0; } }
        public string GuildName { get { return MyGuild.CuteName; } }
        public DateTime RewardTime { get { return DateTimeHelper.GetDateTime(re_reward_time); } }
        public DateTime InvestTime { get { return DateTimeHelper.GetDateTime(re_product_time); } }
        /// <summary>
        /// Turns true once DateTimeHelper's current time reaches re_reward_time.
        /// </summary>
        public bool CanGetReward { get { return DateTimeHelper.DateTimeNow >= RewardTime; } }

        public void AddApply(int inCuteId) { applies.Add(inCuteId); }
        public void ClearApply() { applies.Clear(); }
        public bool IsAlreadyApply(int inCuteId) { return applies.Contains(inCuteId); }
    }
}
