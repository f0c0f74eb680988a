namespace ZalviMex.NetworkData
{
    /// <summary> 領取 buff 獎勵的動作(RequestBuffReward.action) </summary>
    public enum E_BuffReceive { Play = 300, Friendship = 400, Guard = 500, Decoration = 600 }
}
