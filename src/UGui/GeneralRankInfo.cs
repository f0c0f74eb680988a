/*
 * Fills one row of an activity ranking from saved player data. It finds the saved ranking list
 * whose rank_id matches and, inside it, the entry whose rank equals rankindex. From that entry it
 * shows the character icon, the laurel and flag for the position, the equipment picture and
 * property, and the rank, name, level and score texts. The flag turns blue when the player's own
 * ranking record has the same ranking id and position and that position is below the top three.
 */
using ZalviMex.Define;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GeneralRankInfo : MonoBehaviour
    {
        public Image CharacterIcon;
        public Text RankText;
        public Text NameText;
        public Text LvText;
        public Text ScoreText;
        public Image EquipIcon;

        public EnumIcon LaurelIcon;   //前三名的冠铭图示
        public EnumIcon PropertyIcon;
        public EnumIcon FlagIcons;

        /// <summary>
        /// The values 0, 1 and 2 are passed as indices to FlagIcons through SetEnum.
        /// </summary>
        public enum FlagColor
        {
            red,
            brown,
            blue,
        }

        public void RefreshGeneralRankInfo(int rank_id, int rankindex)
        {
            // A non-positive rankindex or an empty ranking list returns early and leaves the row
            // showing whatever it showed before.
            if (rankindex <= 0)
                return;

            int rankCount = ManagerSave.Player.ActivityRankdataList.Count;
            if (rankCount <= 0)
                return;

            // Neither loop breaks on a match, so if several lists share rank_id or several entries
            // share a rank, the last match's values are the ones left displayed.
            for (int i = 0; i < rankCount; i++)
            {
                if (ManagerSave.Player.ActivityRankdataList[i].rank_id == rank_id) // rankid
                {
                    int ranknumber = ManagerSave.Player.ActivityRankdataList[i].rankdata_list.Count;
                    for (int j = 0; j < ranknumber; j++)
                    {
                        if (ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].rank == rankindex)
                        {
                            // character icon
                            baseCharacter character = ManagerData.GameData.GetCharacter(ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].character_id);
                            string dataCharacterIcon = character.IconID;
                            // A null or empty IconID hides the character icon rather than loading
                            // a sprite.
                            if (dataCharacterIcon != null && !dataCharacterIcon.Equals(string.Empty))
                            {
                                CharacterIcon.gameObject.SetActive(true);
                                ManagerBundle.GameBundle.GetSpriteAsync(dataCharacterIcon, E_BundleKind.Icon_Characters, CharacterIcon);
                            }
                            else
                            {
                                CharacterIcon.gameObject.SetActive(false);
                            }

                            // Ranks 1 to 3 pick laurel index 0 to 2 and the red flag; any other
                            // rank gets the brown flag and a hidden laurel.
                            switch (rankindex)
                            {
                                case 1:
                                case 2:
                                case 3:
                                    UIHelper.SetEnum(LaurelIcon, rankindex - 1);
                                    UIHelper.SetEnum(FlagIcons, (int)FlagColor.red);
                                    break;
                                default:
                                    UIHelper.SetEnum(FlagIcons, (int)FlagColor.brown);
                                    UIHelper.SetActive(LaurelIcon, false);
                                    break;
                            }

                            //equip 
                            baseEquip equip = ManagerData.GameData.GetEquip(ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].equip_id);
                            ManagerBundle.GameBundle.GetSpriteAsync(equip.PictureID, E_BundleKind.Equips, EquipIcon);
                            UIHelper.SetEnum(PropertyIcon, (int)equip.Property);

                            UIHelper.SetText(RankText, "Rank:" + ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].rank.ToString()); // rank
                            UIHelper.SetText(NameText, ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].playername); // player name
                            UIHelper.SetText(LvText, "LV:" + ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].character_level.ToString()); // lv
                            UIHelper.SetText(ScoreText, "Score:" + ManagerSave.Player.ActivityRankdataList[i].rankdata_list[j].score.ToString()); //score

                            // Example: for rank 5 with a matching own record, the brown flag set
                            // above is replaced by blue. For rank 2 the "> 3" test fails and the
                            // red flag stays.
                            int rankNumber = ManagerSave.Player.MyActivityBattleRankingInfos.Count;
                            for (int x = 0; x < rankNumber; x++)
                            {
                                if (ManagerSave.Player.MyActivityBattleRankingInfos[x].ActivityBattleRankID == rank_id && ManagerSave.Player.MyActivityBattleRankingInfos[x].ActivityBattleRank == rankindex && ManagerSave.Player.MyActivityBattleRankingInfos[x].ActivityBattleRank > 3)
                                {
                                    UIHelper.SetEnum(FlagIcons, (int)FlagColor.blue);
                                }
                            }

                        }
                    }

                }
            }
        }
    }
}
