//---require reply---

namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class DecorationData
    {
        public int id;
    }

    [Serializable]
    public class CosplayData
    {
        /// <summary>
        /// Constant string equal to the name of the id field below.
        /// </summary>
        public const string KeyData = "id";
        public int id;
    }




    //獎勵總集

    [Serializable]
    public class RewardData
    {
        //原本背包有的獎勵(沒用了)
        public List<EquipData> equips;
        public List<ItemData> items;
        public List<MaterialData> materials;

        //-------------------------------
        //新的獎勵寫這裡
        public List<ShopItemData> shopitems;

        //---
        public List<CharacterData> characters;
        public List<MixData> mix;
        public List<CharacterExpData> characters_exp;
        public List<CharacterFragmentData> character_fragment;
        public List<TicketData> ticket;
        public List<DecorationData> decorations;
        public List<CosplayData> cosplay;
        public List<List<int>> info; //({ kind , id , changevalue}) * n (有n種獎勵)
        public List<List<int>> player; //({ kind ,changevalue}) * n (有n種獎勵)

        /// <summary>
        /// Builds one localized line per info row, in row order, through GetRewardInfo. A null info
        /// list gives an empty result.
        /// </summary>
        public List<string> ToRewardStrings()
        {
            List<string> result = new List<string>();
            List<ZalviMex.NetworkData.RewardInfo> insRewardInfos = GetRewardInfos();

            foreach (var info in insRewardInfos)
            {
                result.Add(GetRewardInfo(info));
            }

            return result;
        }

        public RewardInfo GetInfo(int inIndex)
        {
            // Requires info to be non-null. An index outside 0 to Count-1 returns null instead of
            // throwing. Each call wraps a fresh copy of the row.
            if (inIndex < info.Count && inIndex >= 0)
            {
                return new RewardInfo(info[inIndex]);
            }
            return null;
        }

        public List<RewardInfo> GetRewardInfos()
        {
            return JsonInfoToRewardInfo(info);
        }

        /// <summary>
        /// Wraps each info row for the UI. For experience rewards it also attaches the
        /// characters_exp entry whose character_id matches the row's id; that entry stays null when
        /// none matches.
        /// </summary>
        public List<UGui.OwnerKindData> GetOwnerKindDatas()
        {
            List<UGui.OwnerKindData> result = new List<UGui.OwnerKindData>();
            List<RewardInfo> insRewardInfos = GetRewardInfos();

            foreach (RewardInfo info in insRewardInfos)
            {
                UGui.OwnerKindData newOne = new UGui.OwnerKindData(info);
                if (newOne.Kind == E_OwnerKind.Exp && characters_exp != null)
                    newOne.CharacterExp = characters_exp.Find(x => x.character_id == newOne.Id);

                result.Add(newOne);
            }
            return result;
        }

        public static List<RewardInfo> JsonInfoToRewardInfo(List<List<int>> inJsonInfo)
        {
            List<RewardInfo> result = new List<RewardInfo>();
            if (inJsonInfo == null)
            {
                return result;
            }

            // Row length is not checked here. RewardInfo later reads indexes 0 to 2 from each row.
            foreach (var value in inJsonInfo)
            {
                result.Add(new RewardInfo(value));
            }

            return result;
        }

        public List<PlayerValue> GetPlayerValues()
        {
            return JsonPlayerToRewardPlayer(player);
        }

        public static List<PlayerValue> JsonPlayerToRewardPlayer(List<List<int>> inJsonPlayer)
        {
            List<PlayerValue> result = new List<PlayerValue>();
            if (inJsonPlayer == null)
            {
                return result;
            }

            foreach (var value in inJsonPlayer)
            {
                result.Add(new PlayerValue(value));
            }

            return result;
        }

        public static RewardData JsonToRewardData(JSONObject inRewardJson)
        {
            // Maps the JSON onto this class's fields by name through Util.JsonHelper.
            return Util.JsonHelper.JSONObjectToObject<RewardData>(inRewardJson);
        }

        public static string GetRewardInfo(RewardInfo inInfo)
        {
            // The template key ends in the numeric owner kind; for example, a kind with value 3
            // uses "OwnerKind_Get_3". Placeholder {0} receives the kind's display name from
            // OwnerKindHelper, and {1} receives the change value.
            return string.Format(LocalizeManager.Instance.GetMessage("OwnerKind_Get_" + ((int)inInfo.Kind)),
                                 Util.OwnerKindHelper.GetKindName(inInfo.Kind, inInfo.Id),
                                 inInfo.ChangeValue);
        }

        public static List<List<int>> JsonToListListInt(JSONObject inJsonObject)
        {
            List<List<int>> result = new List<List<int>>();
            if (inJsonObject == null)
            {
                return result;
            }

            // Reads a JSON array of arrays into nested int lists, element by element through
            // IntNum. Example: [[1,5,100],[2,7,3]] gives two lists, {1,5,100} and {2,7,3}.
            for (int i = 0; i < inJsonObject.Count; i++)
            {
                List<int> newList = new List<int>();

                JSONObject list = inJsonObject[i];
                for (int j = 0; j < list.Count; j++)
                {
                    newList.Add(list[j].IntNum);
                }
                result.Add(newList);
            }

            return result;
        }

        public static List<ZalviMex.NetworkData.RewardInfo> GetRewardInfos(JSONObject inRewardJson)
        {
            // A null reward object, or one without an "info" field, gives an empty list.
            // GetRewardPlayerValues follows the same rule for "player".
            if (inRewardJson == null || !inRewardJson.HasField("info"))
            {
                return new List<RewardInfo>();
            }

            List<List<int>> info = JsonToListListInt(inRewardJson["info"]);
            return JsonInfoToRewardInfo(info);
        }

        public static List<PlayerValue> GetRewardPlayerValues(JSONObject inRewardJson)
        {
            if (inRewardJson == null || !inRewardJson.HasField("player"))
            {
                return new List<PlayerValue>();
            }

            List<List<int>> player = JsonToListListInt(inRewardJson["player"]);
            return JsonPlayerToRewardPlayer(player);
        }
    }
}
