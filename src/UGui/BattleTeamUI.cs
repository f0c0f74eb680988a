/*
 * Shows a battle team as a row of character slots: Refresh looks up each member id in the player's
 * save, fills the matching icon, marks empty slots and flags the leader slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class BattleTeamUI : MonoBehaviour
    {
        public List<CharacterIcon> IconList;
        public List<DG.Tweening.DOTweenAnimation> AnimList;
        public List<GameObject> EmptyList;
        public List<GameObject> LeaderIcon;
        public List<GameObject> LvImage;
        public LeaderSkillInfoUI LeaderUI = null;

        public void Refresh(BattleTeamData inData)
        {
            // Every list is indexed by member position, so each must hold at least members.Count
            // entries.
            for (var i = 0; i < inData.members.Count; ++i)
            {
                var unitChar = ManagerSave.Player.FindCharacter(inData.members[i]);
                IconList[i].Refresh(unitChar);
                // A missing character or one with DataID 0 counts as empty: its looping tween
                // plays and the empty marker replaces the level image.
                if (unitChar != null && unitChar.DataID != 0)
                {
                    AnimList[i].DOPause();
                    UIHelper.SetActive(EmptyList[i], false);
                    UIHelper.SetActive(LvImage[i], true);
                }
                else
                {
                    AnimList[i].DOPlay();
                    UIHelper.SetActive(EmptyList[i], true);
                    UIHelper.SetActive(LvImage[i], false);
                }

                // Only the leader's slot refreshes LeaderUI, so it shows that member whatever the
                // loop order.
                if (LeaderUI != null && inData.leader == i)
                {
                    LeaderUI.Refresh(unitChar);
                }
                UIHelper.SetActive(LeaderIcon[i], inData.leader == i);
            }
        }
    }
}
