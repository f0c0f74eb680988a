// 玩家增益(玩具)資料用的列舉
namespace ZalviMex.NetworkData
{
    public enum E_BuffKind { Income, Toy }

    public enum E_ToyStatus { Idle, Working, Collect, Invalid }

    // player_toy_layout的4個玩具位置之後
    public enum E_ToyPlace { PostMan = 4 }
}
