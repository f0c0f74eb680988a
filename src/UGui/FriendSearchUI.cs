/*
 * Row for a friend search result. After the base refresh, the invite button is usable only while
 * IsInvite is 0, and its label switches between the send and sent invite keys to match.
 */
using UGui;
using ObriVel.LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UGui
{
    public class FriendSearchUI : GeneralFriendInfo
    {
        public Button ButtonInvite;
        public Text TextInvite;
        public Image ImageButtonInvite;
        public Image ImageButtonDelete;

        public override void OnRefresh()
        {
            base.OnRefresh();
            UIHelper.SetInteractable(ButtonInvite, (InfoData.IsInvite == 0));
            UIHelper.SetText(TextInvite,
                InfoData.IsInvite == 0 ? LocalizeManager.Instance.GetMessage("Button_SendInviteFriend")
                    : LocalizeManager.Instance.GetMessage("Button_SendInvitedFriend"));
        }
        /// <summary>
        /// Tints the invite and delete button images together.
        /// </summary>
        public void SetColor(Color inColor)
        {
            UIHelper.SetColor(ImageButtonInvite, inColor);
            UIHelper.SetColor(ImageButtonDelete, inColor);
        }
    }
}
