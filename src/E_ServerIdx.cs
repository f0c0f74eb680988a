// ManagerMain.ServerIpList的索引
public enum E_ServerIdx
{
    /// <summary>
    /// The only member; its value 0 selects the first list entry.
    /// </summary>
    Default
}
