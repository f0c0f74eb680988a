/// <summary> 好友清單的種類(Info_Friends 的 action) </summary>
public enum eFriendAction { FriendList, Search, WaitList }

/// <summary> 援軍的種類(FriendType)：0 是 E 狗，1 好友，2 路人 </summary>
public enum eFriendType { GODDOG, Player, STRANGER }

/// <summary> 援軍名字的顏色 </summary>
public enum E_FriendColor { Player, Guest }
