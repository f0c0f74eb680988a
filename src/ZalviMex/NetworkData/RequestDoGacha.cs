namespace ZalviMex.NetworkData
{
    using System;

    /// <summary>
    /// Gacha draw request; the meaning of action is given on the field.
    /// </summary>
    [Serializable]
    public class RequestDoGacha
    {
        public int id; // lottery id
        public int action; // 0:單抽 1:連抽
    }
}
