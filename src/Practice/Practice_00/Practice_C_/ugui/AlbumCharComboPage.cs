/*
 * Shows the combo tab: a scrolling list of combo teams with one focused unit, next to a character
 * detail view.
 */
using FullInspector;
using UnityEngine;

namespace UGui
{
    public class AlbumCharComboPage : MonoBehaviour
    {
        public AlbumComboList ComboList;
        public UnityEngine.UI.ScrollRect MyScrollRect;
        public AlbumComboDetail ComboDetail;
        public AlbumCharDetail CharDetail;

        public void Refresh()
        {
            ComboList.Refresh();
            // Focuses child 0 of the list container. After the list refresh, that child is a team
            // with an unclaimed reward if one exists.
            ComboList.SetFocus(ComboList.GetFistUnit());
            CharDetail.Refresh(ZalviMex.AlbumHelper.GetComboCharacter());

            MyScrollRect.verticalNormalizedPosition = 1f; // 上下: 1:上 0:下
        }

        public void OnComboTeamClick(AlbumComboUnit inUnit)
        {
            UIAudioHelper.Play(eAudioType.Select);

            ComboList.SetFocus(inUnit);
        }
    }
}
