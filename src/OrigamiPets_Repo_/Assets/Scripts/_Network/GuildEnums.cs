namespace ZalviMex.NetworkData
{
    /// <summary> 公會職位(Server 的 member_lv)，數字小的職位高 </summary>
    public enum eGuildMemberClass { None, Leader, ViceLeader, Senior, Member }

    /// <summary> 公會消息類型(Server 的 type) </summary>
    public enum eGuildNewsType { Create, Promote, Demote, ProductLevelUp }
}
