/*
 * Shows one combo album team entry. It counts how many team members the player owns and shows the
 * finish mark from the album flag. It rebuilds the member icons and title only when the entry id
 * changes. Refresh returns whether the team is complete but not yet flagged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui {

    public class DespatchMissionUnit : MonoBehaviour {
        public baseAlbumTeam IconData;
        public GameObject Container;
        public AlbumComboIcon IconTemplate;
        public Text TitleText;
        public Text TimeText;
        public Text FeatureText;
        public StarUI StarUI;
        public Image FinishImage;
        public GameObject RectFocus;
        public static string strProgressFormat = "{0}/{1}";
        private List<AlbumComboIcon> IconList;
        public ZalviMex.NetworkData.TeamsData TempTeam;

        public bool Refresh(baseAlbumTeam inData) {
            int count = 0;
            for (int i = 0; i < inData.TeamList.Count; i++) {
                if (ManagerSave.Player.CheckCharacter(inData.TeamList[i])) {
                    count++;
                }
            }
            // An empty team gives max 1 with count 0, so it can never be received. With 3 members,
            // all 3 owned, count equals max and it can be received.
            var max = inData.TeamList.Count > 0 ? inData.TeamList.Count : 1;
            var bCanReceive = count == max && count > 0;
            var bFinish = ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, inData.ID);
            // Only true when every member is owned and the combo flag is not yet set.
            bool bFirst = bCanReceive && !bFinish;
            UIHelper.SetActive(FinishImage, bFinish);
            // For the same ID, the icon and title rebuild is skipped, but the finish image and the
            // return value are still updated on every call.
            if (IconData.ID == inData.ID) return bFirst;
            IconData = inData;
            // Gets one icon per team member under Container, using IconTemplate.
            this.IconList = GameObjectExtensions.GetComponentsInChildren<AlbumComboIcon>(this.Container, IconTemplate, IconData.TeamList.Count);
            for (int i = 0; i < this.IconList.Count; i++) {
                this.IconList[i].Refresh(IconData.TeamList[i], true);
            }
            UIHelper.SetText(this.TitleText, inData.Title);
            return bFirst;
        }

        public void Focus(bool bActive) {
            UIHelper.SetActive(this.RectFocus, bActive);
        }

    }
}
