/*
 * Holds cost results from the server. DestroyData describes one consumed resource by kind, id or
 * uuid and the amount left. CostData turns its raw player rows into PlayerValue objects.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class DestroyData
    {
        public int kind;
        public int surplusNum;
        public int id;
        public int bef_cost;
        public string uuid;

        public E_OwnerKind OwnerKind
        {
            get { return (E_OwnerKind)kind; }
        }
    }

    [Serializable]
    public class CostData
    {
        public List<List<int>> player;

        public List<PlayerValue> GetPlayerValues()
        {
            List<PlayerValue> result = new List<PlayerValue>();

            // A null or empty player list yields an empty result rather than null. Each inner row
            // is copied by the PlayerValue constructor.
            if (player != null && player.Count > 0)
            {
                foreach (var value in player)
                {
                    result.Add(new PlayerValue(value));
                }
            }

            return result;
        }
    }

}
