// 玩家增益(玩具)資料用的列舉
namespace ZalviMex.NetworkData
{
    public enum E_BuffKind { Income, Toy }

    /// <summary>
    /// ToyStatus casts raw numbers into this enum, so Idle must stay 0 and Collect must stay 2.
    /// </summary>
    public enum E_ToyStatus { Idle, Working, Collect, Invalid }

    // player_toy_layout的4個玩具位置之後
    public enum E_ToyPlace { PostMan = 4 }

    // 領取的加成：300 陪玩業績、400 好感度、500 警衛、600 裝潢
    public enum E_BuffReceive { Play = 300, Friendship = 400, Guard = 500, Decoration = 600 }
}
