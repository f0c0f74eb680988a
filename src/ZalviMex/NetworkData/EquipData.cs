/*
 * Server record of one owned equipment piece: table id, unique id, wearer, level, experience,
 * per-stat force values, quality and prop.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class EquipData
    {
        public int equip_id;
        public string equip_uuid;
        public int equip_characterid;
        public int equip_level;
        public int equip_exp;
        public int equip_allexp;
        public int equip_hp_force;
        public int equip_atk_force;
        public int equip_def_force;
        public int quality;
        public int prop;
    }
}
