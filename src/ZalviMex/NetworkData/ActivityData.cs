/*
 * Parses activity ranking entries out of a JSONObject into RankData rows held in ActivityRankData.
 * SetData rebuilds the list from a response. Updata merges a further response into the existing
 * list and skips ranks it already holds. Both read the same fields: rank, score, player_name and
 * the nested info object's character and equip values.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;
    using Util;

    //--- 活動 ---
    //工作室個人排行
    public class RankData
    {
        public int rank;            //排行
        public int score;               //評分
        public int character_id;    //角色ID 對應Info.json中的character_id 
        public int character_level; //玩家等級
        public int equip_id;        //裝備ID 對應Info.json中的equip_id
        public int equip_level;     //裝備等級
        /// <summary>
        /// Starts as an empty string, so a RankData that has not been filled from JSON still has a
        /// non-null name.
        /// </summary>
        public string playername = string.Empty;    //遊客名稱
    }

    //活動排名
    public class ActivityRankData
    {
        public int rank_id;
        public List<RankData> rankdata_list;

        /// <summary>
        /// Always replaces rankdata_list with a new empty list first, so a response without "list",
        /// or with an empty one, leaves no rows from an earlier call.
        /// </summary>
        public void SetData(JSONObject inJson)
        {
            rankdata_list = new List<RankData>();

            if(!inJson.HasField("list")) { return; }

            JSONObject json = inJson["list"];

            if (json.Count <= 0)
                return;

            for (int i = 0; i < json.Count; i++)
            {
                RankData one = new RankData();
                one.character_id = json[i]["info"]["character_id"].IntNum;
                one.character_level = json[i]["info"]["character_level"].IntNum;
                one.equip_id = json[i]["info"]["equip_id"].IntNum;
                one.equip_level = json[i]["info"]["equip_level"].IntNum;
                one.rank = json[i]["rank"].IntNum;
                one.playername = json[i]["player_name"].str;
                one.score = json[i]["score"].IntNum;

                rankdata_list.Add(one);
            }
        }


        /// <summary>
        /// Creates the list only if none exists, then appends to it. A row is added only when no
        /// held row has the same rank, so the first row seen for a rank is kept. Example: holding
        /// ranks 1 to 10, a page with ranks 9 to 20 adds only 11 to 20.
        /// </summary>
        public void Updata(JSONObject inJson)
        {
            if(rankdata_list == null)
            {
                rankdata_list = new List<RankData>();
            }

            if(!inJson.HasField("list")) { return; }

            JSONObject json = inJson["list"];

            if(json.Count <= 0)
                return;

            for(int i = 0; i < json.Count; i++)
            {
                RankData one = new RankData();
                one.character_id = json[i]["info"]["character_id"].IntNum;
                one.character_level = json[i]["info"]["character_level"].IntNum;
                one.equip_id = json[i]["info"]["equip_id"].IntNum;
                one.equip_level = json[i]["info"]["equip_level"].IntNum;
                one.rank = json[i]["rank"].IntNum;
                one.playername = json[i]["player_name"].str;
                one.score = json[i]["score"].IntNum;

                if(rankdata_list.Find(x => x.rank == one.rank) == null)
                {
                    rankdata_list.Add(one);
                }
            }
        }
    }
}
