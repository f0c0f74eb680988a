// Stand-in for the game server: the owner kinds of rewards, costs and mail annexes ([kind, id, count]), as the client's
// E_OwnerKind numbers them. Equip 2, Item 3, Material 4 and Coin 5 are fixed by the client's code; the rest follow here.
namespace GameServer
{
	enum Kind
	{
		None, Character, Equip, Item, Material, Coin, Crystal, CreativePoint, Biscuit, FriendCoin, ShopItem, Ticket, MixList,
		CharacterFragment, Exp, FriendSlot, EquipSlot, WalkCount, FeedCount, AwardCount, Decoration, Cosplay
	}
}
