/*
 * Four plain int fields marked Serializable, so Unity's serializer can read and write them by
 * name.
 */
namespace UGui
{
    /// <summary>
    /// 戰鬥結束時伺服器回傳的角色經驗資料
    /// </summary>
    [System.Serializable]
    public class BattleEndCharacterData
    {
        public int character_id;
        public int character_level;
        public int character_exp;
        public int character_allexp;
    }
}
