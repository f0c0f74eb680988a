/*
 * An empty serializable network payload type that declares no fields.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class AwardBuffData
    {
    }
}
