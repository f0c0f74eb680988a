/*
 * Holds the PVP info response and gives null-safe access to it. The score, ticket and opponent
 * list properties create and store empty objects on first read. The two time strings are turned
 * into DateTime values through DateTimeHelper. Opponents can be marked as beaten locally by enemy
 * id.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;
    using Util;

    [Serializable]
    public class ResponsePvpInfo
    {
        public NetworkError error;

        public List<PvpOpponent> opp_list; // 對手名單列表
        public string opp_list_cd;         // 下次可刷新敵人時間
        public ScoreObject score;          // 自己PVP積分
        public TicketData ticket;          // 入場券總共有多少
        public string close_time;          // 這個賽季結束時間
        public int rank;                   // 排行第幾名 

        public ScoreObject Score
        {
            get
            {
                return score ?? (score = new ScoreObject());
            }
        }

        public TicketData Ticket
        {
            get
            {
                return ticket ?? (ticket = new TicketData());
            }
        }

        public bool IsNewSeason
        {
            get
            {
                // True only when the score status is -2. It reads through Score, so a missing
                // score object does not throw.
                return Score.status == -2;
            }
        }

        public List<PvpOpponent> OpponentList
        {
            get
            {
                return opp_list ?? (opp_list = new List<PvpOpponent>());
            }
        }

        public DateTime OpponentListCd
        {
            get
            {
                return DateTimeHelper.GetDateTime(opp_list_cd);
            }
        }

        public DateTime CloseTime
        {
            get
            {
                return DateTimeHelper.GetDateTime(close_time);
            }
        }

        public void SetOpponentWon(string oppId)
        {
            // Only the first opponent with a matching EnemyId is marked; an unknown id changes
            // nothing.
            PvpOpponent opp = OpponentList.Find(x => x.EnemyId == oppId);
            if (opp != null)
            {
                opp.Won = true;
            }
        }

        /// <summary>
        /// True when every opponent has been won, and also when the list is empty.
        /// </summary>
        public bool IsNoOpponent()
        {
            for (int i = 0; i < OpponentList.Count; i++)
            {
                if (!OpponentList[i].Won)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
