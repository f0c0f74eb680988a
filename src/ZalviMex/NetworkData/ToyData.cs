namespace ZalviMex.NetworkData
{
    using Util;

    /// <summary>
    /// Ver.2.3
    ///
    /// 裝設玩具queue方法：
    /// 1. 將入場券給予最前面一個房間，使得該房間進入下一個Queue房間
    /// 2. 此時呼叫toyplace的api要求將action = 4, index = 0的玩具裝設上去
    /// 3. 週期性B呼叫更新toyplace, 當裝設完成時，收泡泡
    /// 4. 主要move後面的房間到前一張
    /// </summary>
    public class RequestToyPlace
    {
        /// <summary>
        /// index selects a room; per the steps above, placing at index 0 installs the front queued
        /// room.
        /// </summary>
        public int index;
        public string id = string.Empty;
    }

    public class ResponseToyPlace
    {
        public bool first;

        public BuffData buff;
        public int index;
    }



    /// <summary>
    /// Ver.2.3
    ///
    /// 靠近門口，開啟玩具隊伍
    /// </summary>
    public class RequestToyActive
    {
        public int index;
    }

    public class ResponseToyActive
    {
        public BuffData buff;
        public int coin;
        public int index;
    }




    /// <summary>
    /// Ver.2.2
    ///
    /// 裝置領取
    /// 1. 靠近門口自動打開
    /// 2. 點擊泡泡領取
    /// </summary>
    public class RequestToyCollect
    {
        /// <summary>
        /// 房間指標
        /// </summary>
        public int index;

        /// <summary>
        /// 領取動作：0：閒置裝置時領取 / 1：完成裝置領取
        /// </summary>
        public int flag;
    }

    public class ResponseToyCollect
    {
        /// <summary>
        /// 玩具放置位置
        /// </summary>
        public int index;

        /// <summary>
        /// 領取動作：0：閒置裝置時領取 / 1：完成裝置領取
        /// </summary>
        public int flag;

        public int crystal;

        /// <summary>
        /// type and amount are read together with AmountDiff, as crystal is with CrystalDiff.
        /// </summary>
        public int type;
        public int amount;

        /// <summary>
        /// These two are properties, not fields, so they sit apart from the response fields above.
        /// </summary>
        public int CrystalDiff { set; get; }
        public int AmountDiff { set; get; }
    }
}
