/*
 * Shows one rankboard entry: the name, rank position, score and one character icon per id in
 * AvatarList. It keeps the entry's rank so the board can sort its icons through IconRank.
 */
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui {

    public class PvpRankIcon : MonoBehaviour {
        public Text Name;
        public RankPositionUI PositionUI;
        public CountNumberUI RankNumber;
        public GameObject Container;
        public SimpleCharacterIcon Icon;

        public int IconRank {
            get {
                // Zero until Refresh has run.
                return MyRank;
            }
        }

        protected List<SimpleCharacterIcon> IconList;
        private int MyRank = 0;
        
        public void Refresh(PvpRankData inData)
        {
            UIHelper.SetText(Name, inData.name);
            if(PositionUI != null)
                PositionUI.Refresh(inData.rank);
            if (RankNumber != null)
                RankNumber.SetNumber(inData.score);

            List<int> avatarList = inData.AvatarList;
            // One icon per avatar id, each filled from the id at the same index.
            IconList = Container.gameObject.GetComponentsInChildren<SimpleCharacterIcon>(Icon, avatarList.Count);
            for (int i=0; i < IconList.Count; ++i)
            {
                IconList[i].Refresh(avatarList[i]);
            }
            // Stored last; PvpRankboardPanel sorts all icons by this value after each page
            // arrives.
            MyRank = inData.rank;
        }
    }
}
