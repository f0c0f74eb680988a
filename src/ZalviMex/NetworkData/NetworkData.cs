/*
 * Defines shared network records and applies server "take" results to the saved player.
 * NetworkError reads its string code as a number and treats only positive codes as errors.
 * NetworkUpdate sits outside the namespace, so it names Take in full. It routes each Take by its
 * owner kind to an updater. The updater sets the remaining count on the matching item, material or
 * shop item, removes that entry when nothing is left, or overwrites a currency total.
 */
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;
    using Util;

    //=== Error data ===

    [Serializable]
    public class NetworkError
    {
        public string code;
        public string description;

        public int Code
        {
            get
            {
                // A code that is null or not a whole number reads as 0, since TryParse leaves
                // value at 0 on failure.
                int value = 0;
                int.TryParse(code, out value);
                return value;
            }

            set { code = value.ToString(); }
        }

        public bool IsError
        {
            get
            {
                // Zero, negative and unparsable codes do not count as errors.
                return Code > 0;
            }
        }

        public override string ToString()
        {
            return "Network rqeust error:[" + Code + "][" + description + "]";
        }
    }

    //=== update data ===

    [Serializable]
    public class ItemData
    {
        public int item_id;
        public string item_uuid;
        public int item_count;
        public int CountDiff;
    }

    //--- Mix ---

    [Serializable]
    public class RequestMixUpgrade
    {
        public int id;
    }

    [Serializable]
    public class ResponseMixUpgrade
    {
        public List<Take> take;
        public int cp;
        public MixData mixtable;
    }

    [Serializable]
    public class MaterialData
    {
        public int material_id;
        public string material_uuid;
        public int material_count;
        public int CountDiff;
    }

    [Serializable]
    public class MixData
    {
        public int flags_mixtable_id;
        public int lv;
    }

    public class Take
    {
        public int kind;
        public string uuid;
        public int surplusNum;
        public int id;
        public int bef_cost;

        public E_OwnerKind OwnerKind
        {
            get { return (E_OwnerKind)kind; }
        }
    }
}


//=== Update with data ===

/// <summary>
///Update situation by take
/// </summary>
public class NetworkUpdate
{
    public NetworkUpdate()
    {

    }


    public static void TakeUpdate(List<ZalviMex.NetworkData.Take> inTakes)
    {
        // A null or empty list does nothing.
        if(inTakes == null || inTakes.Count == 0)
        {
            return;
        }
        
        foreach(ZalviMex.NetworkData.Take t in inTakes)
        {
            TakeUpdate(t);
        }
    }

    public static void TakeUpdate(ZalviMex.NetworkData.Take inTake)
    {
        if(inTake == null)
        {
            return;
        }

        // Owner kinds not listed here match no case and change nothing.
        switch(inTake.OwnerKind)
        {
            case E_OwnerKind.Item:
                TakeUpdateItem(inTake);
                break;

            case E_OwnerKind.Material:
                TakeUpdateMaterial(inTake);
                break;

            case E_OwnerKind.Coin:
                TakeUpdateCoin(inTake);
                break;

            case E_OwnerKind.Crystal:
                TakeUpdateCrystal(inTake);
                break;

            case E_OwnerKind.CreativePoint:
                TakeUpdateCP(inTake);
                break;

            case E_OwnerKind.ShopItem:
                TakeUpdateShopItem(inTake);
                break;
        }
    }

    public static void TakeUpdateItem(ZalviMex.NetworkData.Take inTake)
    {
        // Items are matched by id, and a missing item is ignored. surplusNum is the amount left,
        // so 0 or less removes the entry and any other value replaces the count. Example:
        // surplusNum 3 sets OwnerCount to 3 whatever the previous count was.
        unitItem insNode = ManagerSave.Player.FindItem(inTake.id);
        if(insNode == null)
        {
            return;
        }

        if(inTake.surplusNum <= 0)
        {
            ManagerSave.Player.Items.Remove(insNode);
        }
        else
        {
            insNode.OwnerCount = inTake.surplusNum;
        }
    }

    public static void TakeUpdateMaterial(ZalviMex.NetworkData.Take inTake)
    {
        unitMaterial insNode = ManagerSave.Player.FindMaterial(inTake.id);
        if(insNode == null)
        {
            return;
        }

        if(inTake.surplusNum <= 0)
        {
            ManagerSave.Player.Materials.Remove(insNode);
        }
        else
        {
            insNode.Count = inTake.surplusNum;
        }
    }

    public static void TakeUpdateShopItem(ZalviMex.NetworkData.Take inTake)
    {
        // Shop items are matched by uuid rather than by id, unlike items and materials.
        unitShopItem insNode = ManagerSave.Player.FindShopItem(inTake.uuid);
        if(insNode == null)
        {
            return;
        }

        if(inTake.surplusNum <= 0)
        {
            ManagerSave.Player.ShopItems.Remove(insNode);
        }
        else
        {
            insNode.Count = inTake.surplusNum;
        }
    }


    public static void TakeUpdateCoin(ZalviMex.NetworkData.Take inTake)
    {
        // surplusNum is written as the new total, not added to the current coins. The same holds
        // for crystal and creative points below.
        ManagerSave.Player.PlayerCoin = inTake.surplusNum;
    }

    public static void TakeUpdateCrystal(ZalviMex.NetworkData.Take inTake)
    {
        ManagerSave.Player.PlayerCrystal = inTake.surplusNum;
    }

    public static void TakeUpdateCP(ZalviMex.NetworkData.Take inTake)
    {
        ManagerSave.Player.PlayerCreative = inTake.surplusNum;
    }
}
