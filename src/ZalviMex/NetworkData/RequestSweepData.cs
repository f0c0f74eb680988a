/*
 * Sweep request body that names one battle and its difficulty.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class RequestSweepData
    {
        public int battleid;
        public int type; // 難度
    }
}
