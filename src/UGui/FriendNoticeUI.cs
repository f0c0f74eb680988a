/*
 * Row for a friend invite notice. After the base refresh, delete and accept are usable only while
 * IsFriend is 0, and the label key is chosen from IsFriend values 0, 1 and 2.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FriendNotienUI : GeneralFriendInfo
    {
        public Button ButtonDelete;
        public Button ButtonAccept;
        public Text TextInfo;
        public Image ImageButtonDelete;
        public Image ImageButtonAccept;


        public override void OnRefresh()
        {
            base.OnRefresh();
            UIHelper.SetInteractable(ButtonDelete, InfoData.IsFriend == 0);
            UIHelper.SetInteractable(ButtonAccept, InfoData.IsFriend == 0);

            string text = string.Empty;

            // Any IsFriend value other than 0, 1 or 2 leaves the label empty.
            switch (InfoData.IsFriend)
            {
                case 0:
                    text = LocalizeManager.Instance.GetMessage("Button_InviteFriendAccept");
                    break;
                case 1:
                    text = LocalizeManager.Instance.GetMessage("Button_InviteFriend");
                    break;
                case 2:
                    text = LocalizeManager.Instance.GetMessage("Button_InviteFriendReject");
                    break;
            }
            UIHelper.SetText(TextInfo, text);
        }

        /// <summary>
        /// Tints the delete and accept button images together.
        /// </summary>
        public void SetColor(Color inColor)
        {
            UIHelper.SetColor(ImageButtonDelete, inColor);
            UIHelper.SetColor(ImageButtonAccept, inColor);
        }
    }
}
