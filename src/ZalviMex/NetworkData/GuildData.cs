/*
 * Carries guild responses from the server and turns news entries into localized text. GuildNews
 * picks a message template by news type from LocalizeManager and fills its placeholders from the
 * four string parameters. For some types those parameters are parsed as numbers and mapped to
 * further localized names. ResponseGuildNews joins those texts. The response classes with list
 * fields create the list on first read through their properties, so callers never receive null.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;
    using Typeinfo;
    using Util;

    [Serializable]
    public class GuildNews
    {
        public int type; //訊息類型
        public string parm_0; //會長
        public string parm_1; //會員名稱
        public string parm_2; //職位
        public string parm_3; //職位

        public eGuildNewsType NewsType
        {
            get
            {
                return (eGuildNewsType)type;
            }
        }

        public string DisplayNews
        {
            get
            {
                string s = string.Empty;

                // The template key is "GuildPanel_News" followed by the enum member name, so
                // renaming an eGuildNewsType member changes which message is looked up.
                s = LocalizeManager.Instance.GetMessage("GuildPanel_News" + NewsType.ToString());

                switch(NewsType)
                {
                    case eGuildNewsType.Promote:
                    case eGuildNewsType.Demote:
                        int posold = 0;
                        int posnew = 0;
                        // parm_2 and parm_3 hold the old and new member class as numbers. Both
                        // must parse, or the generic no-news message replaces the whole text.
                        // Example: "2" and "1" become the localized names for eGuildMemberClass
                        // values 2 and 1. These fill placeholders {2} and {3}, after parm_0 and
                        // parm_1.
                        if(int.TryParse(parm_2, out posold) && int.TryParse(parm_3, out posnew))
                        {
                            string positionOld = LocalizeManager.Instance.GetMessage("GuildPosition_" + ((eGuildMemberClass)posold).ToString());
                            string positionNew = LocalizeManager.Instance.GetMessage("GuildPosition_" + ((eGuildMemberClass)posnew).ToString());

                            s = string.Format(s, parm_0, parm_1, positionOld, positionNew);
                        }
                        else
                        {
                            s = LocalizeManager.Instance.GetMessage("GuildPanel_NewsNone");
                        }
                        break;
                    case eGuildNewsType.ProductLevelUp:
                        string productName = string.Empty;
                        int product = 0;
                        // parm_0 holds a product number, and its item is found through
                        // GetGuildItemIdByProduct. The item name is used only when the item is
                        // enabled; otherwise an empty name fills placeholder {0}.
                        if(int.TryParse(parm_0, out product))
                        {
                            int itemid = ManagerData.GameData.GetGuildItemIdByProduct(product);
                            baseItem insItem = ManagerData.GameData.GetItem(itemid);
                            if(insItem.Enable)
                                productName = insItem.Name;
                        }

                        s = string.Format(s, productName, parm_1, parm_2, parm_3);
                        break;
                    case eGuildNewsType.Create:
                        // The second placeholder comes from the player's own saved guild name, not
                        // from the news parameters.
                        s = string.Format(s, parm_0, ManagerSave.Player.GuildInfo.GuildName);
                        break;
                    default:
                        // Other types pass the four parameters unchanged as placeholders {0} to
                        // {3}.
                        s = string.Format(s, parm_0, parm_1, parm_2, parm_3);
                        break;
                }

                return s;
            }
        }
    }

    [Serializable]
    public class GuildProductInfo
    {
        public int product_id;
        public int product_lv;
        public int product_exp;
        public int cute_id;
    }

    [Serializable]
    public class GuildProductReward
    {
        public int id;
        public int count;
    }

    //---公會搜尋---
    [Serializable]
    public class ResponseSearchGuild
    {
        public NetworkError error;
        public List<GuildNetworkData> list;

        public List<GuildNetworkData> GuildList
        {
            get
            {
                // Creates and stores an empty list on first read when the server sent none.
                return list ?? (list = new List<GuildNetworkData>());
            }
        }
    }

    //---一般回應---
    [Serializable]
    public class ResponseGuildCommon
    {
        public NetworkError error;
    }

    [Serializable]
    public class ResponseMyGuild
    {
        public NetworkError error;
        public GuildNetworkData guild;
        public int member_lv;
        public GuildNetworkData register_guild;
        public string re_reward_time;
        public string re_product_time;
        public bool register_tips;
        public string best_memeber;
    }

    [Serializable]
    public class ResponseGetGuildMember
    {
        public NetworkError error;
        public List<GuildMemberInfo> guild;
    }

    [Serializable]
    public class ResponseGuildNews
    {
        public NetworkError error;
        public List<GuildNews> news;

        public List<GuildNews> ItsNews
        {
            get
            {
                return news ?? (news = new List<GuildNews>());
            }
        }

        public string DisplayNewsList
        {
            get
            {
                string s = string.Empty;

                // Every entry, including the last, is followed by a newline, and an empty list
                // gives an empty string. Going through ItsNews means a null news list is treated
                // as empty.
                for(int loop = 0; loop < ItsNews.Count; loop++)
                {
                    s += ItsNews[loop].DisplayNews;
                    s+="\n";
                }

                return s;
            }
        }
    }

    [Serializable]
    public class ResponseGetProduct
    {
        public NetworkError error;
        public List<GuildProductInfo> product_list;
        public List<GuildProductReward> today_list;
        public string re_reward_time;
        public string re_product_time;
        public int crystal;
        public int coin;
    }
}
