/*
 * Wraps the raw integer rows of a reward payload by position. RewardInfo reads kind, id and change
 * value from indexes 0 to 2, with an optional random quality at index 3 and an optional random
 * type at index 4. PlayerValue reads kind and value from indexes 0 and 1. Both copy the incoming
 * list.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RewardInfo
    {
        private List<int> _data;

        public RewardInfo()
        {
            // Five zeros, so every property, including the optional ones, has an entry to read.
            _data = new List<int> { 0, 0, 0, 0, 0 };
        }

        public RewardInfo(List<int> inData)
        {
            _data = new List<int>(inData);
        }

        public E_OwnerKind Kind
        {
            get
            {
                return (E_OwnerKind)(_data[0]);
            }
        }

        public int Id
        {
            get
            {
                return _data[1];
            }
        }

        public int ChangeValue
        {
            get
            {
                return _data[2];
            }
        }

        public int EquipRandomQuality
        {
            get
            {
                // Rows of only three values give quality 0 here and type Hp below.
                return _data.Count > 3 ? _data[3] : 0;
            }
        }

        public EEquipRandomType EquipRandomType
        {
            get
            {
                if (_data.Count > 4)
                {
                    return (EEquipRandomType)_data[4];
                }
                return EEquipRandomType.Hp;
            }
        }
    }

    [Serializable]
    public class PlayerValue
    {
        private List<int> _data;

        public PlayerValue(List<int> inData)
        {
            _data = new List<int>(inData);
        }

        public E_OwnerKind Kind
        {
            get
            {
                return (E_OwnerKind)(_data[0]);
            }
        }

        public int Value
        {
            get
            {
                return _data[1];
            }
        }
    }
}
