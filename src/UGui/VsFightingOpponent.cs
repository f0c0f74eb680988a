/*
 * Fills one side of the versus screen with an opponent's leader portrait, name, rank and team
 * icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class VsFightingOpponent : MonoBehaviour
    {
        public GameObject CharacterContainer;
        public SimpleCharacterIcon AvatarIcon;

        public Image LeaderIcon;
        public Text NameText;
        public Text RankText;

        private ZalviMex.PvpOpponent Opponent;
        private List<SimpleCharacterIcon> Icon;

        public void Refresh(ZalviMex.PvpOpponent inOpp)
        {
            this.Opponent = inOpp;

            int avatarId = Opponent.LeaderAvatarId;
            baseCharacter avatar = ManagerData.GameData.GetCharacter(avatarId);
            ManagerBundle.GameBundle.GetSpriteAsync(avatar.PictureID, E_BundleKind.Characters, LeaderIcon);

            // The leader id and empty slots are dropped from the team list, e.g. [5, 12, 0, 7]
            // with leader 5 becomes [12, 7]; Remove drops only the first match.
            List<int> team = Opponent.TeamIdList;
            team.Remove(avatarId);
            team.RemoveAll(x => x == 0);

            // Requests icons from the container, passing AvatarIcon and the remaining member
            // count, then refreshes each icon with the id at the same position.
            Icon = CharacterContainer.GetComponentsInChildren<SimpleCharacterIcon>(AvatarIcon, team.Count);

            for (int i = 0; i < Icon.Count; i++)
            {
                Icon[i].Refresh(team[i]);
            }

            UIHelper.SetText(NameText, Opponent.EnemyName);
            UIHelper.SetText(RankText, Opponent.Rank.ToString());
        }
    }
}
