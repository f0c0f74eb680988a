// 戰鬥助陣好友的類型
public enum eFriendType { Player, STRANGER, GODDOG }
