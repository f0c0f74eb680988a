// AnnounceTableData.PanelName：公告點擊後開啟的面板
public enum AnnouncePanelName
{
    /// <summary>
    /// Values follow declaration order from 0, so Announce is 0 and OpenUrl 15.
    /// </summary>
    Announce, AnnounceDetail, Battle, Adventure, Lottery, Mission, Achievement, DailyAchi, Friend, BackPack, EquipReform, Mix, Recipe,
    Despatch, Store, OpenUrl
}
