/*
 * Equipment sell reply: the sold uuids and a coin value, plus a settable CoinDiff.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class ResponseEquipSell
    {
        public List<string> list; // 賣掉的 equip uuid
        public int coin;

        public int CoinDiff { get; set; }
    }
}
