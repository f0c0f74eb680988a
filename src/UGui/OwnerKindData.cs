/*
 * Describes one owned or rewarded item in a serializable form that icons can show. It can be built
 * from a gift table entry or from a server reward entry. Both constructors clamp a negative
 * equipment quality to 0, store the Random equipment type as enum value 0, and leave CharacterExp
 * null.
 */
using enums;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    [System.Serializable]
    public class OwnerKindData
    {
        public E_OwnerKind Kind;
        public int Count;
        public int Id;
        public ZalviMex.NetworkData.CharacterExpData CharacterExp;

        public int EquipRandomQuality;

        public EEquipRandomType EquipRandomType;

        public OwnerKindData() { }

        public OwnerKindData(baseGift inGift)
        {
            this.Kind = inGift.GiftKind;
            this.Id = inGift.GiftID;
            this.Count = inGift.GiftCount;
            this.CharacterExp = null;
            this.EquipRandomQuality = inGift.EquipRandomQuality < 0 ? 0 : inGift.EquipRandomQuality;
            this.EquipRandomType = (EEquipRandomType)(inGift.EquipRandomType == EEquipRandomType.Random ? 0 : inGift.EquipRandomType);
        }

        public OwnerKindData(ZalviMex.NetworkData.RewardInfo inInfo)
        {
            this.Kind = inInfo.Kind;
            this.Id = inInfo.Id;
            // For server rewards, the shown count is the change amount ChangeValue.
            this.Count = inInfo.ChangeValue;
            this.CharacterExp = null;
            this.EquipRandomQuality = inInfo.EquipRandomQuality < 0 ? 0 : inInfo.EquipRandomQuality;
            this.EquipRandomType = (EEquipRandomType)(inInfo.EquipRandomType == EEquipRandomType.Random ? 0 : inInfo.EquipRandomType);
        }
    }
}
