/*
 * Sell request body: a kind value and the equipment uuids to sell.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RequestEquipSell
    {
        public int kind;
        public List<string> list; // equip uuid
    }
}
