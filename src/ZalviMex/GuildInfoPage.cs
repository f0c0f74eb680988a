/*
 * Shows the player's own guild: its name, leader, honor, member count, creation date and flag,
 * plus a two-tab area for the announcement and the news feed. Refresh copies MyGuild into
 * GuildData, which the tab and edit handlers reuse, so it must run before them. NowPage tracks the
 * active tab, so a click on the tab that is already open does nothing. An announcement edit goes
 * through an editor panel and a server request before the local copy changes.
 */
#region Include
using UnityEngine;
using UnityEngine.UI;
using UGui;
using Util;
using ZalviMex.NetworkData;
#endregion Include

namespace ZalviMex
{
    public class GuildInfoPage : MonoBehaviour
    {
        public const string GuildNumberDisplay = "{0}/{1}";

        public Text GuildNameText;
        public GuildFlagIcon FlagIcon;
        public Text GuildLeaderText;
        public Text GuildHonorText;
        public Text CreateTimeText;
        public Text GuildCountText;
        
        public GameObject AnnounceGroup;
        public GameObject NewsGroup;
        public Button AnnounceButton;
        public Button NewsButton;
        public EnumIcon AnnounceIcon;
        public EnumIcon NewsIcon;
        public Text AnnounceText;
        public Text NewsText;

        public GameObject EditorAnnounceObject;
        public GameObject AnnounceNoticeObject;

        protected GuildNetworkData GuildData;
        
        #region 成員變數
        enum eInfoPage
        {
            Announce = 0,
            News = 1,
        }
        /// <summary>
        /// Starts as Announce, the first enum value, until a refresh sets it.
        /// </summary>
        eInfoPage NowPage;
        #endregion

        #region UI物件實作區域
        public void Refresh()
        {
            GuildData = ManagerSave.Player.GuildInfo.MyGuild;
            if(FlagIcon != null)
            {
                FlagIcon.Refresh(GuildData.FlagType, GuildData.FlagColor);
            }
            UIHelper.SetText(GuildNameText, GuildData.CuteName);
            UIHelper.SetText(GuildLeaderText, GuildData.LeaderName);
            UIHelper.SetText(GuildHonorText, GuildData.DisplayHonor);
            UIHelper.SetText(GuildCountText, GuildData.DisplayCount);

            // createtime is parsed with Convert.ToDateTime and shown as a short date in the
            // current culture's format.
            UIHelper.SetText(CreateTimeText,System.Convert.ToDateTime(GuildData.createtime).ToShortDateString());
            // Every refresh resets the tabs to the announcement view.
            RefreshAnnounce();
        }
        #endregion
        #region 事件區域

        public void OnAnnounceClicked()
        {
            if (NowPage == eInfoPage.Announce)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);
            RefreshAnnounce();
        }

        public void OnNewsClicked()
        {
            if (NowPage == eInfoPage.News)
            {
                return;
            }
            UIAudioHelper.Play(eAudioType.Select);
            RefreshNews();
        }

        public void OnEditorAnnounceClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            var temp = CanvasControl.Instance.ShowPanel<EditorAnnouncePanel>("UGuiPrefabs/EditorAnnouncePanel");
            if (temp != null)
            {
                temp.Refresh(GuildData.DisplayAnnounce, (ret, newAnnounce) =>
                {
                    // Nothing is sent when the editor was cancelled or the text is unchanged.
                    if (!ret || GuildData.DisplayAnnounce == newAnnounce)
                    {
                        return;
                    }
                    ManagerConnect.Guild.RequestUpdateAnnounce(newAnnounce, connectRet =>
                    {
                        if (!connectRet)
                        {
                            return;
                        }
                        // Once the server accepts, the local guild copy gets the new text and the
                        // current time as its last edit time, and the tab is redrawn from that
                        // copy.
                        ManagerSave.Player.GuildInfo.MyGuild.announce_message = newAnnounce;
                        ManagerSave.Player.GuildInfo.MyGuild.last_edit_announce_time = DateTimeHelper.DateTimeNow.ToString();
                        RefreshAnnounce();
                        GuildHelper.GALog("EditorAnnounce", string.Empty, 0);
                    });
                });
            }
        }

        #endregion

        #region 功能函數
        private void RefreshAnnounce()
        {
            NowPage = eInfoPage.Announce;
            UIHelper.SetActive(AnnounceGroup, true);
            UIHelper.SetActive(NewsGroup, false);
            // Icon enum 1 marks the selected tab and 0 the unselected one; RefreshNews swaps them.
            UIHelper.SetEnum(AnnounceIcon, 1);
            UIHelper.SetEnum(NewsIcon, 0);
            UIHelper.SetText(AnnounceText, GuildData.DisplayAnnounce);
            var type = ManagerSave.Player.GuildInfo.ClassType;
            // Only leaders and vice leaders see the edit control.
            UIHelper.SetActive(EditorAnnounceObject, (type == eGuildMemberClass.Leader) || (type == eGuildMemberClass.ViceLeader));
            UIHelper.SetActive(AnnounceNoticeObject , ManagerSave.Player.GuildInfo.MyGuild.IsAnnounceNew);
        }

        private void RefreshNews()
        {
            NowPage = eInfoPage.News;
            UIHelper.SetActive(AnnounceGroup, false);
            UIHelper.SetActive(NewsGroup, true);
            UIHelper.SetEnum(AnnounceIcon, 0);
            UIHelper.SetEnum(NewsIcon, 1);
            // The text is cleared first so old news does not show while the request is pending;
            // NowPage is already News at this point.
            UIHelper.SetText(NewsText, string.Empty);
            ManagerConnect.Guild.RequestNews((ret, response) =>
            {
                // A failed request leaves the news text empty.
                if (!ret)
                {
                    return;
                }
                var display = response.DisplayNewsList;
                if (string.IsNullOrEmpty(display))
                {
                    // When the server sends no news, a localized line built from the guild name
                    // and the leader name is shown instead.
                    display = string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_NewsCreate"), GuildData.CuteName, GuildData.LeaderName);
                }
                UIHelper.SetText(NewsText, display);
                GuildHelper.GALog("LookNews", string.Empty, 0);
            });
        }
        #endregion
    }
}
