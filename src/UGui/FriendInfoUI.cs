/*
 * Friend-list row built on GeneralFriendInfo. After the base refresh it sets the support button
 * and the guild flag and name. Its visit button sends a visit request, and on success opens the
 * loading and friend pet room panels and closes FriendInfoPanel if one is open.
 */
using UGui;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using ObriVel.LitJson;

namespace UGui
{
    public class FriendInfoUI : GeneralFriendInfo
    {
        public Button ButtonSupper;
        public Text TextSupper;
        public Image ImageButtonDelete;
        public Image ImageButtonSupport;

        // user guildtable
        public ZalviMex.GuildFlagIcon FlagIcon;
        public Text GuildNumberText;


        public override void OnRefresh()
        {
            base.OnRefresh();
            RefreshSupperStatus();

            // A missing guild name hides both the flag and the name; otherwise the flag takes its
            // type and color from the data.
            if (string.IsNullOrEmpty(InfoData.GuildName))
            {
                UIHelper.SetActive(FlagIcon, false);
                UIHelper.SetActive(GuildNumberText, false);
            }
            else
            {
                UIHelper.SetActive(FlagIcon, true);
                UIHelper.SetActive(GuildNumberText, true);
                UIHelper.SetText(GuildNumberText, InfoData.GuildName);
                FlagIcon.Refresh(InfoData.GuildType, InfoData.GuildColor);
            }
        }

        public void RefreshSupperStatus()
        {
            // Support is allowed only while Supped is 0, a value SetData fills from give_flag; the
            // label key switches with it.
            UIHelper.SetInteractable(ButtonSupper, InfoData.Supped == 0);
            UIHelper.SetText(TextSupper,
                InfoData.Supped == 0 ?
                    LocalizeManager.Instance.GetMessage("Button_SupperFriendOne") :
                    LocalizeManager.Instance.GetMessage("Button_SupperFriend"));
        }

        /// <summary>
        /// Tints the delete and support button images together.
        /// </summary>
        public void SetColor(Color inColor)
        {
            UIHelper.SetColor(ImageButtonDelete, inColor);
            UIHelper.SetColor(ImageButtonSupport, inColor);
        }


        public void OnButtonFriendInteractiveClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            SendFriendListRequestToServer(InfoData);
        }



        public void SendFriendListRequestToServer(FriendInfoData inData)
        {
            ManagerConnect.Friend.FriendVisit(inData.PlayerID, _value =>
            {
                string error_message = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(error_message, _value))
                {
                    return;
                }
                else
                {
                    LoadingPanel loading = CanvasControl.Instance.ShowPanel<LoadingPanel>(LoadingPanel.Name);
                    loading.Refresh(LoadingParam.LeaveSceneParam);

                    // The pet room gets the raw server result along with the friend's ID, name and
                    // shiny flag.
                    FriendPetRoomPanel panel = CanvasControl.Instance.ShowPanel<FriendPetRoomPanel>(FriendPetRoomPanel.Name);

                    panel.ShowPanel(_value, inData.PlayerID, inData.PlayerName, inData.IsShiny);

                    // FindPanel can return null when FriendInfoPanel is not open, and then nothing
                    // is closed.
                    FriendInfoPanel p = CanvasControl.Instance.FindPanel<FriendInfoPanel>();
                    if (p != null)
                    {
                        p.ClosePanel();
                    }
                }
            });
        }
    }
}
