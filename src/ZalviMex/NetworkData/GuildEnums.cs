/*
 * Guild member ranks, which are read from member_lv ints, and the kinds of guild news entries.
 */
namespace ZalviMex.NetworkData
{
    /// <summary>
    /// 公會職位 (數字越小職位越高)
    /// </summary>
    public enum eGuildMemberClass
    {
        Leader,
        ViceLeader,
        Senior,
        Member,
    }

    public enum eGuildNewsType
    {
        Create,
        Promote,
        Demote,
        ProductLevelUp,
    }
}
