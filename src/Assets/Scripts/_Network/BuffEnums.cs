namespace ZalviMex.NetworkData
{
    public enum E_BuffKind
    {
        None,
        Toy,
        Income,
    }

    public enum E_ToyStatus
    {
        Idle,
        Working,
        Collect,
        Invalid,
    }

    /// <summary>
    /// 領取的加成：300 陪玩業績、400 好感度、500 警衛、600 裝潢
    /// </summary>
    public enum E_BuffReceive
    {
        Play = 300,
        Friendship = 400,
        Guard = 500,
        Decoration = 600,
    }
}
