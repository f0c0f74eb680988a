namespace ZalviMex.NetworkData
{
    //--- PVE ---

    public class RequestPveData
    {
        /// <summary>
        /// 0:一般戰鬥 10:決鬥 20:抓怪 30:好友PVE
        /// </summary>
        public int battle_id;
        public int battle_type;
        public int event_id;
        public int team_id;
        public string friend_id;
    }
}
