/*
 * One guild member from the server, with getters that the member lists use. The three nested info
 * objects are created empty on first access when they are missing, so Level and LoginTime never
 * read through a null object. LoginTime gives DateTime.MinValue for a null time string and throws
 * on one it cannot parse.
 */
namespace ZalviMex.NetworkData
{
    using System;

    /// <summary>
    /// 公會成員
    /// </summary>
    [Serializable]
    public class GuildMemberInfo
    {
        public string player_id;
        public int member_lv;
        public int donation;
        public SimplePlayerInfo playerinfo;
        public SimpleCharacterInfo character;
        public SimpleEquipInfo equip;

        public SimplePlayerInfo ItsPlayerInfo { get { return playerinfo ?? (playerinfo = new SimplePlayerInfo()); } }
        public SimpleCharacterInfo ItsCharacter { get { return character ?? (character = new SimpleCharacterInfo()); } }
        public SimpleEquipInfo ItsEquip { get { return equip ?? (equip = new SimpleEquipInfo()); } }
        /// <summary>
        /// A member_lv of 0 is Leader and 3 is Member.
        /// </summary>
        public eGuildMemberClass ClassType { get { return (eGuildMemberClass)member_lv; } }
        // what the member lists sort by (SortHelper.SortGuildMembers)
        public int Class { get { return member_lv; } }
        public int Donation { get { return donation; } }
        public int Level { get { return ItsCharacter.character_level; } }
        public DateTime LoginTime { get { return Convert.ToDateTime(ItsPlayerInfo.player_logintime); } }
    }
}
