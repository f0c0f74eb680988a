/*
 * Switches the guild home panel between its join, member, item and info pages and updates the hint
 * marks on its page buttons. OnPageShow activates the page whose enum value matches the index and
 * refreshes only that page. CurrentPage records the last page shown.
 */
#region Include
using ZalviMex.NetworkData;
using UGui;
using Util;
#endregion Include

namespace ZalviMex
{
    public class GuildHomePanel : BaseZalviMexPanel
    {
        public enum eGuildHomePage
        {
            Join = 0,
            Member = 1,
            Item = 2,
            Info = 3,
        }

        public const string Name = "UGuiPrefabs/GuildHomePanel";
        public GuildMemberPage MemberPage;
        public GuildItemPage ItemPage;
        public GuildInfoPage InfoPage;
        public GuildJoinPage JoinPage;

        #region 成員變數
        protected eGuildHomePage CurrentPage;
        #endregion
        #region UI物件實作區域
        /// <summary>
        /// For an index outside 0 to 3 no page is made active, yet the default branch still
        /// refreshes the info page.
        /// </summary>
        protected override void OnPageShow(int inPageIndex)
        {
            eGuildHomePage inPage = (eGuildHomePage)inPageIndex;
            UIHelper.SetActive(MemberPage, inPage == eGuildHomePage.Member);
            UIHelper.SetActive(ItemPage, inPage == eGuildHomePage.Item);
            UIHelper.SetActive(InfoPage, inPage == eGuildHomePage.Info);
            UIHelper.SetActive(JoinPage, inPage == eGuildHomePage.Join);
            switch (inPage)
            {
                case eGuildHomePage.Member:
                    MemberPage.Refresh();
                    break;
                case eGuildHomePage.Item:
                    ItemPage.Refresh();
                    break;
                case eGuildHomePage.Join:
                    JoinPage.Refresh();
                    // Opening the join page clears the saved registration hint flag, which
                    // RenewJoinTips reads.
                    ManagerSave.Player.GuildInfo.register_tips = false;
                    break;
                case eGuildHomePage.Info:
                default:
                    InfoPage.Refresh();
                    break;
            }
            CurrentPage = inPage;
        }
        
        #endregion
        #region 顯示驚嘆號區域
        public void RenewRewardTips()
        {
            // Button index 2 is the same number as eGuildHomePage.Item; its hint follows whether
            // the daily reward can be taken.
            MainBoardUi.PageButtons[2].SetPageButtonHintActive(ManagerSave.Player.GuildInfo.CanGetReward);
        }

        public void RenewJoinTips()
        {
            // Plain members get no join hint update. For others, the button at index 0 (Join)
            // lights when register_tips is set or JoinPage.CheckJoinCount is true.
            if(ManagerSave.Player.GuildInfo.ClassType == eGuildMemberClass.Member)
            {
                return;
            }
            MainBoardUi.PageButtons[0].SetPageButtonHintActive(ManagerSave.Player.GuildInfo.register_tips || JoinPage.CheckJoinCount);
        }

        #endregion
        #region 事件區域
        public void RefreshItem()
        {
            if(ItemPage != null)
            {
                ItemPage.Refresh();
            }
        }
        #endregion
    }
}
