namespace ZalviMex.NetworkData
{
    using System;
    [Serializable]
    public class PraiseData
    {
        public int game;    //game=1 => 本日可讚，0則無法
        public int player;  //player=1 玩家給予讚 , 0不管了
        /// <summary>
        /// Depends only on player being 1; the game field plays no part in this value.
        /// </summary>
        public bool Allow { get { return this.player == 1; } }
    }

    [Serializable]
    public class RequestPraise
    {

    }

    [Serializable]
    public class ResponsePraise
    {
        public PraiseData pipigood;
    }

}
