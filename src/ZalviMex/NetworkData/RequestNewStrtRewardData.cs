/*
 * Request body that names an id and a difficulty type.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class RequestNewStrtRewardData
    {
        public int id;
        public int type; // 難度
    }
}
