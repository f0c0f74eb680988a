/*
 * Turns the reward part of a battle-end server response into a flat list of lottery cache entries.
 * CheckHaveLotteryData answers whether any of six reward fields exists. GetBattleEndReward reads
 * those fields, plus an "info" array, into LotteryCacheData records tagged with a numeric Kind.
 */
using GameCore;
using System.Collections.Generic;

public static class BattleEndHelper
{
    #region 戰鬥結算抽獎相關
    /// <summary>
    /// Returns true as soon as one of the six field names is present, whatever its content, so an
    /// empty "equips" array still counts; "info" is not looked at, and a null response gives false.
    /// </summary>
    public static bool CheckHaveLotteryData(JSONObject inJson)
    {
        if (inJson != null)
        {
            if (inJson.HasField("equips")) return true;
            if (inJson.HasField("items")) return true;
            if (inJson.HasField("materials")) return true;
            if (inJson.HasField("L_coin")) return true;
            if (inJson.HasField("L_crystal")) return true;
            if (inJson.HasField("L_points")) return true;
        }

        return false;
    }

    /// <summary>
    /// Output order is fixed: equips, items, materials, then coin, crystal and points, then coin
    /// entries from "info". A null response yields an empty list rather than null.
    /// </summary>
    public static List<NewBattleCache.LotteryCacheData> GetBattleEndReward(JSONObject inJson)
    {
        var lPages = new List<NewBattleCache.LotteryCacheData>();

        if (inJson == null)
        {
            return lPages;
        }

        if (inJson.HasField("equips"))
        {
            if (inJson["equips"].Count > 0)
            {
                for (int i = 0; i < inJson["equips"].Count; i++)
                {
                    // Equipment entries get Kind 2 and only an ID; Count is left unset.
                    var lPack = new NewBattleCache.LotteryCacheData();
                    lPack.ID = inJson["equips"][i].GetIntValue("equip_id");
                    lPack.Kind = 2;
                    lPages.Add(lPack);
                }
            }
        }
        if (inJson.HasField("items"))
        {
            if (inJson["items"].Count > 0)
            {
                for (int i = 0; i < inJson["items"].Count; i++)
                {
                    // Items are Kind 3 and materials are Kind 4; both carry their id and the
                    // "addcount" quantity.
                    var lPack = new NewBattleCache.LotteryCacheData();
                    lPack.ID = inJson["items"][i].GetIntValue("item_id");
                    lPack.Count = inJson["items"][i].GetIntValue("addcount");
                    lPack.Kind = 3;
                    lPages.Add(lPack);
                }
            }
        }
        if (inJson.HasField("materials"))
        {
            if (inJson["materials"].Count > 0)
            {
                for (int i = 0; i < inJson["materials"].Count; i++)
                {
                    var lPack = new NewBattleCache.LotteryCacheData();
                    lPack.ID = inJson["materials"][i].GetIntValue("material_id");
                    lPack.Count = inJson["materials"][i].GetIntValue("addcount");
                    lPack.Kind = 4;
                    lPages.Add(lPack);
                }
            }
        }
        if (inJson.HasField("L_coin"))
        {
            // Each currency total becomes a single entry with no ID (coin Kind 5, crystal 6,
            // points 7), and only when its value is above zero, so an "L_coin" of 0 adds nothing.
            if (inJson["L_coin"].IntNum > 0)
            {
                var lPack = new NewBattleCache.LotteryCacheData();
                lPack.Count = inJson.GetIntValue("L_coin");
                lPack.Kind = 5;
                lPages.Add(lPack);
            }
        }
        if (inJson.HasField("L_crystal"))
        {
            if (inJson["L_crystal"].IntNum > 0)
            {
                var lPack = new NewBattleCache.LotteryCacheData();
                lPack.Count = inJson.GetIntValue("L_crystal");
                lPack.Kind = 6;
                lPages.Add(lPack);
            }
        }
        if (inJson.HasField("L_points"))
        {
            if (inJson["L_points"].IntNum > 0)
            {
                var lPack = new NewBattleCache.LotteryCacheData();
                lPack.Count = inJson.GetIntValue("L_points");
                lPack.Kind = 7;
                lPages.Add(lPack);
            }
        }

        if (inJson.HasField("info"))
        {
            if (inJson["info"].Count > 0)
            {
                var lJsonInfo = inJson["info"];

                for (int i = 0; i < lJsonInfo.Count; i++)
                {
                    var lJsonReward = lJsonInfo[i];

                    // Each "info" element is read as a three-slot array: [0] kind, [1] id, [2]
                    // count. Only the Coin kind is kept, and Kind stores the raw number from slot
                    // 0 rather than one of the 2–7 codes above. For example, an element of coin
                    // kind, 5, 300 becomes ID 5, Count 300.
                    E_OwnerKind lKind = (E_OwnerKind)lJsonReward[0].IntNum;

                    if (lKind == E_OwnerKind.Coin)
                    {
                        var lPack = new NewBattleCache.LotteryCacheData();
                        lPack.Count = lJsonReward[2].IntNum;
                        lPack.Kind = lJsonReward[0].IntNum;
                        lPack.ID = lJsonReward[1].IntNum;
                        lPages.Add(lPack);
                    }
                }

            }
        }

        return lPages;
    }

    #endregion
}
