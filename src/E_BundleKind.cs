/// <summary>
/// Bundle kinds numbered from 0: thirteen Icon_ kinds first, then unprefixed kinds, then four
/// upper-case kinds.
/// </summary>
public enum E_BundleKind
{
    Icon_Characters, Icon_Equips, Icon_Items, Icon_Materials, Icon_ShopItem, Icon_Others, Icon_Base, Icon_Achievement,
    Icon_Tickets, Icon_Event, Icon_RaidEvent, Icon_Chapters, Icon_Cosplay,
    Characters, Equips, Items, Materials, ShopItems, Shops, Base, Event, RaidEvent, Gacha, Chapters, Cosplay,
    ArtNickName, ScenePhotograph, Banner,
    CHARACTER_PICTURE, CHARACTER_ICON_CHAT, COSPLAY_PICTURE, COSPLAY_ICON
}
