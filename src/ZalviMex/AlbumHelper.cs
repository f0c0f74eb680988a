/*
 * Album checks built on the player save and flags. A combo can be rewarded when it has members,
 * every member is owned, and its combo album flag is not set. Default selections take the first
 * owned pet in the album list or the first icon marked as existing.
 */
using System.Collections.Generic;
using UGui;

namespace ZalviMex
{
    /// <summary> 圖鑑的共用判斷：組合獎勵、預設選取的寵物與敵人、主畫面圖鑑提示 </summary>
    public static class AlbumHelper
    {
        /// <summary> 組合的寵物都到齊且還沒領獎 </summary>
        public static bool IsCompleteAndMayGetPrize(baseAlbumTeam inTeam)
        {
            return inTeam.TeamList.Count > 0 && inTeam.TeamList.TrueForAll(ManagerSave.Player.CheckCharacter)
                && !ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, inTeam.ID);
        }

        public static bool IsEnemyUnlock(int inUnlockEventFlag)
        {
            // An unlock flag of 0 means the enemy is unlocked from the start.
            return inUnlockEventFlag == 0 || ManagerSave.Flags.ChcekEvent(inUnlockEventFlag);
        }

        /// <summary> 第一隻擁有的寵物 </summary>
        public static int GetPetCharacter()
        {
            // List.Find returns 0, the default int, when no listed pet is owned.
            return AlbumPetTableData.GetIdList().Find(ManagerSave.Player.CheckCharacter);
        }

        /// <summary> 第一個解鎖的敵人 </summary>
        public static int GetEnemyCharacter(List<AlbumComboIcon> inIcons)
        {
            AlbumComboIcon icon = inIcons.Find(x => x.IsExist);
            return icon == null ? 0 : icon.CharID;
        }

        public static void RefreshAlbumNew()
        {
            if (MainGameBasePanel.Instance != null)
            {
                MainGameBasePanel.Instance.RefreshAlbumNew();
            }
        }
    }
}
