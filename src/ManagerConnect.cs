/*
 * Adds one component per server-request area to this GameObject and exposes each through a static
 * field, so other code reaches them as ManagerConnect.Login, ManagerConnect.Shop and so on. Awake
 * does this only for the first instance, guarded by the static baseConnect reference. Each
 * component's Init is called only after all components exist and all statics are set.
 */
using UnityEngine;

public class ManagerConnect : MonoBehaviour
{
    public static ConnectLogin Login;
    public static ConnectInfo Info;
    public static ConnectRevision Revision;
    public static ConnectItem Item;
    public static ConnectBattle Battle;
    public static ConnectEvent Event;
    public static ConnectMail Mail;
    public static ConnectShop Shop;
    public static ConnectFriendly Friendly;
    public static ConnectTool Tool;
    public static ConnectShopItem ShopItem;
    public static ConnectCharacter Character;
    public static ConnectActivityRankInfo ActivityRankingInfo;
    public static ConnectSyncEnterMap SyncEnterMap;
    public static ConnectGacha Gacha;
    public static ConnectFriend Friend;
    public static ConnectAlbum AlbumConnect;
    public static ConnectPvp PvpConnect;
    public static ConnectDespatch DespatchConnect;
    public static ConnectIap Iap;
    public static ConnectGuild Guild;
    public static ConnectRegister Register;
    public static ConnectCosplay Cosplay;

    /// <summary>
    /// Returns true only for result code 2031.
    /// </summary>
    public static bool IsSynchronizeFailed(int inCode)
    {
        return inCode == 2031;
    }

    /// <summary>
    /// Set by the first Awake; once it is non-null, later instances skip adding a second set of
    /// components.
    /// </summary>
    static baseConnect serverConnect = null;
    
    void Awake()
    {
        if(serverConnect != null) {
            return;
        }

        // The base component is added before any of the per-area components.
        serverConnect = gameObject.AddComponent<baseConnect>();

        Login = gameObject.AddComponent<ConnectLogin>();
        Info = gameObject.AddComponent<ConnectInfo>();
        Revision = gameObject.AddComponent<ConnectRevision>();
        Item = gameObject.AddComponent<ConnectItem>();
        Battle = gameObject.AddComponent<ConnectBattle>();
        Event = gameObject.AddComponent<ConnectEvent>();
        Mail = gameObject.AddComponent<ConnectMail>();
        Shop = gameObject.AddComponent<ConnectShop>();
        Friendly = gameObject.AddComponent<ConnectFriendly>();
        Tool = gameObject.AddComponent<ConnectTool>();
        ShopItem = gameObject.AddComponent<ConnectShopItem>();
        Character = gameObject.AddComponent<ConnectCharacter>();
        ActivityRankingInfo = gameObject.AddComponent<ConnectActivityRankInfo>();
        SyncEnterMap = gameObject.AddComponent<ConnectSyncEnterMap>();
        Gacha = gameObject.AddComponent<ConnectGacha>();
        Friend = gameObject.AddComponent<ConnectFriend>();
        AlbumConnect = gameObject.AddComponent<ConnectAlbum>();
        PvpConnect = gameObject.AddComponent<ConnectPvp>();
        DespatchConnect = gameObject.AddComponent<ConnectDespatch>();
        Iap = gameObject.AddComponent<ConnectIap>();
        Guild = gameObject.AddComponent<ConnectGuild>();
        Register = gameObject.AddComponent<ConnectRegister>();
        Cosplay = gameObject.AddComponent<ConnectCosplay>();

        // Init runs in a separate pass, so when each one runs, every static field is already
        // assigned.
        Login.Init();
        Info.Init();
        Revision.Init();
        Item.Init();
        Battle.Init();
        Event.Init();
        Mail.Init();
        Shop.Init();
        Friendly.Init();
        Tool.Init();
        ShopItem.Init();
        Character.Init();
        ActivityRankingInfo.Init();
        SyncEnterMap.Init();
        Gacha.Init();
        Friend.Init();
        AlbumConnect.Init();
        PvpConnect.Init();
        DespatchConnect.Init();
        Iap.Init();
        Guild.Init();
        Register.Init();
        Cosplay.Init();
    }
}
