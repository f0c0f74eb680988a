/*
 * Request body that pairs a character with a cosplay id.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class RequestMakeUpData
    {
        public int character_id;
        public int cosplay_id;
    }
}
