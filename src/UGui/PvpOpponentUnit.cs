/*
 * Shows one PvP opponent: its avatar icons with the leader first, its name, its rank number, and
 * either the challenge button or the win marker. Rank and IsWon read straight through to the
 * stored Opponent, so they only hold values after Refresh has run.
 */
using System.Collections.Generic;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui {

    public class PvpOpponentUnit : MonoBehaviour {
        public GameObject CharacterContainer;
        public AvatarSettingIcon AvatarIcon;
        public Text NameText;
        public Text RankText;
        public Button ChallengeButton;
        public GameObject WinObject;
        public CountNumberUI NumberUI;

        /// <summary>
        /// Public so PvpPreparePanel.OnChallengeClicked can take the opponent behind the clicked
        /// unit.
        /// </summary>
        public PvpOpponent Opponent;
        private List<AvatarSettingIcon> Icon;

        public int Rank {
            get {
                return Opponent.Rank;
            }
        }
        public bool IsWon {
            get {
                return Opponent.Won;
            }
        }

        public void Refresh(PvpOpponent inOpp)
        {
            Opponent = inOpp;
            // One icon per avatar setting; EnemyLeaderIdx picks which icon is flagged as leader.
            Icon = CharacterContainer.GetComponentsInChildren<AvatarSettingIcon>(AvatarIcon, Opponent.AvatarSetting.Count);
            for(int i=0; i < Icon.Count; ++i)
            {
                Icon[i].Refresh(Opponent.AvatarSetting[i], Opponent.EnemyLeaderIdx == i);
                // Moving the leader icon to the first sibling puts it ahead of the others whatever
                // its index in the list.
                if(Opponent.EnemyLeaderIdx == i) Icon[i].transform.SetAsFirstSibling();
            }
            
            UIHelper.SetText(NameText, Opponent.EnemyName);
            // The challenge button and the win marker are exact opposites, so a won opponent
            // cannot be challenged from here.
            UIHelper.SetActive(ChallengeButton, !Opponent.Won);
            UIHelper.SetActive(WinObject, Opponent.Won);
            if(NumberUI != null)
            {
                NumberUI.SetNumber(Opponent.Rank);
            }
        }
    }
}
