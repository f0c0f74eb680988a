/// <summary>
/// Connection kinds numbered Login 0 through Guild 14, plus E_ConnectType's Get (0) and Post (1).
/// </summary>
public enum E_ConnectKind
{
    Login,
    Info,
    Item,
    Mail,
    Revision,
    Shop,
    Event,
    Friend,
    Friendly,
    Battle,
    Album,
    ActivityRankInfo,
    SyncMapInfo,
    Despatch,
    Guild,
}

public enum E_ConnectType
{
    Get,
    Post,
}
