/*
 * Fills the current team's slots from saved player data. A found character with a non-zero DataID
 * gets its icon loaded, its feature and mood icons set, and its placeholder tween paused. Any
 * other slot plays the tween instead. The leader marker shows only on the data.leader slot, and
 * that slot's character goes to LeaderUI.
 */
using UnityEngine;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class BattleTeamInfo : MonoBehaviour     
    {
        public Image[] TeamImage;
        public DOTweenAnimation[] TeamTween;
        public Image[] LeaderImage;
        public EnumIcon[] TeamAttribute;
        public EnumIcon[] TeamFeature;
        public EnumIcon[] TeamMood;
        public LeaderSkillInfoUI LeaderUI;

        public void Refresh()
        {
            BattleTeamData data = ManagerSave.Player.PlayerTeams.CurrentTeam;

            // Every per-slot array is indexed by member position, so each must have at least
            // members.Count entries.
            for (int i = 0; i < data.members.Count; i++)
            {
                unitCharacter member = ManagerSave.Player.FindCharacter(data.members[i]);

                int property = 0;
                // Property stays 0 for a missing character or one with DataID 0. The visibility
                // calls below test only member != null, so a DataID 0 character still counts as
                // present there.
                if (member != null && member.DataID != 0)
                {
                    property = (int)member.Property;

                    ManagerBundle.GameBundle.GetSpriteAsync(member.Icon, E_BundleKind.Icon_Characters, TeamImage[i]);
                    TeamTween[i].DOPause();

                    UIHelper.SetEnum(TeamFeature[i], (int)member.Feature);
                    UIHelper.SetEnum(TeamMood[i], (int)member.Mood);
                }
                else
                {
                    TeamTween[i].DOPlay();
                }
                
                UIHelper.SetEnum(TeamAttribute[i], property);
                UIHelper.SetActive(this.TeamImage[i], member != null);
                UIHelper.SetActive(this.LeaderImage[i], data.leader == i);
                UIHelper.SetActive(this.TeamFeature[i], member != null);
                UIHelper.SetActive(this.TeamMood[i], member != null);
                UIHelper.SetActive(this.TeamTween[i], (member == null));
                if (data.leader == i)
                {
                    // LeaderUI receives null when the leader's slot holds no character.
                    this.LeaderUI.Refresh(member);
                }
            }
        }
    }
}
