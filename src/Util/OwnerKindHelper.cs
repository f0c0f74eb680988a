/*
 * Gives the name and description for an owner kind and id. GetTexts builds a two-element array,
 * with the name at index 0 and the description at index 1, and the public methods read one index
 * each. A cost kind is first mapped to an owner kind and looked up with id 0.
 */
namespace Util
{
    /// <summary> 擁有物/花費種類的名稱與說明：資料表裡的東西取資料的名稱，其他(金幣、水晶…)取 "OwnerKind_種類" 的文字 </summary>
    public static class OwnerKindHelper
    {
        public static string GetCostKindName(E_CostKind inKind)
        {
            return GetKindName(ManagerInfo.CostKindToOwnerKind(inKind), 0);
        }

        public static string GetKindName(E_OwnerKind inKind, int inId)
        {
            return GetTexts(inKind, inId)[0];
        }

        public static string GetKindDesc(E_OwnerKind inKind, int inId)
        {
            return GetTexts(inKind, inId)[1];
        }

        static string[] GetTexts(E_OwnerKind inKind, int inId)
        {
            ManagerData data = ManagerData.GameData;
            switch (inKind)
            {
                case E_OwnerKind.Character:
                case E_OwnerKind.CharacterFragment:
                    baseCharacter character = data.GetCharacter(inId);
                    return new[] { character.Name, character.Description };
                case E_OwnerKind.Equip:
                    baseEquip equip = data.GetEquip(inId);
                    return new[] { equip.Name, equip.Description };
                case E_OwnerKind.Item:
                    baseItem item = data.GetItem(inId);
                    return new[] { item.Name, item.Description };
                case E_OwnerKind.Material:
                    baseMaterial material = data.GetMaterial(inId);
                    return new[] { material.Name, material.Description };
                case E_OwnerKind.ShopItem:
                    baseShopItem shopItem = data.GetShopItem(inId);
                    return new[] { shopItem.Name, shopItem.Description };
                case E_OwnerKind.Ticket:
                    // A missing ticket is replaced by a new baseTicket, so that object's default
                    // Name and Description come back instead of a null dereference.
                    baseTicket ticket = data.GetTicket(inId) ?? new baseTicket();
                    return new[] { ticket.Name, ticket.Description };
                case E_OwnerKind.Cosplay:
                    unitCosplay cosplay = data.GetCosplayById(inId);
                    // A missing cosplay gives an empty name, and a cosplay never has a description
                    // here.
                    return new[] { cosplay == null ? string.Empty : cosplay.Name, string.Empty };
            }
            // Any other kind uses the localized text "OwnerKind_" plus the kind's integer value,
            // for example OwnerKind_3, and has an empty description.
            return new[] { LocalizeManager.Instance.GetMessage("OwnerKind_" + (int)inKind), string.Empty };
        }
    }
}
