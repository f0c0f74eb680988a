/*
 * Simple serializable records for player, character and equip summaries. Also holds the request
 * and response types for a timed reward; the response carries the reward and the last reward time
 * as a string.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class SimplePlayerInfo
    {
        public string player_name;
        public string player_logintime;
    }

    [Serializable]
    public class SimpleCharacterInfo
    {
        public int character_id;
        public int character_level;
        public int character_mood;
    }

    [Serializable]
    public class SimpleEquipInfo
    {
        public int equip_id;
        public int equip_level;
    }

#region old

    //----------------------

    [Serializable]
    public class RequestTimerReward
    {

    }

    public class ResponseTimerReward
    {
        public RewardData reward;
        public string last_time_reward;
    }

#endregion
}
