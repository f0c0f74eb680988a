/*
 * Tabbed friend panel whose enum values double as page indices and page-button indices. Enabling
 * it prints the friend coin total and lights the notice button hint when invites are pending.
 * Showing a page activates only that page's object, and for the friend list it asks the server for
 * a new list at most once per refresh interval. It also remembers its canvas sort order so it can
 * reapply it after other panels open.
 */
using System;
using UGui;
using UnityEngine;

public class FriendInfoPanel : BaseZalviMexPanel
{
    public enum eFriendInfoPage
    {
        NoticeFriend = 0,
        SearchFriend = 1,
        MyFriend = 2,
    }

    public const int PetTeamId = 3;

    public const string Name = "UGuiPrefabs/FriendInfoPanel";

    public MyFriendPage MyFriendPage;
    public SearchFriendPage SearchFriendPage;
    public NoticeFriendPage NoticeFriendPage;
    public UnityEngine.UI.Text FriendPointText;
    
    public eFriendInfoPage Currentpage { get; protected set; }

    private DateTime RefreshTime;
    private int CurrentOrder;
    private float RefreshRepeatTime = 10f;

    void OnEnable()
    {
        // Positive totals use digit grouping, e.g. 1234 gives "1,234"; zero and negatives use the
        // plain format, since "0,0" would print 0 as "00".
        UGui.UIHelper.SetText(FriendPointText, string.Format((ManagerSave.Player.FriendCoin>0)? "{0:0,0}" : "{0}", ManagerSave.Player.FriendCoin));
        SetPageButtonHintActive(eFriendInfoPage.NoticeFriend, ManagerSave.Player.InviteFriendsAmount > 0);
    }

    public void SetPageButtonHintActive(eFriendInfoPage _page, bool _active)
    {
        // Page values at or beyond the button count are ignored.
        if (MainBoardUi.PageButtonCount > (int)_page)
            MainBoardUi.PageButtons[(int)_page].SetPageButtonHintActive(_active);
    }

    protected override void OnPageShow(int inPageIndex)
    {
        eFriendInfoPage page = (eFriendInfoPage)inPageIndex;

        UGui.UIHelper.SetActive(MyFriendPage, page == eFriendInfoPage.MyFriend);
        UGui.UIHelper.SetActive(SearchFriendPage, page == eFriendInfoPage.SearchFriend);
        UGui.UIHelper.SetActive(NoticeFriendPage, page == eFriendInfoPage.NoticeFriend);

        switch(page)
        {
            case eFriendInfoPage.MyFriend:
                // RefreshTime starts at DateTime.MinValue, so the first show always requests;
                // showing at 0 s requests, at 5 s skips, at 11 s requests again.
                if (DateTime.Now > RefreshTime)
                {
                    RefreshTime = DateTime.Now.AddSeconds(RefreshRepeatTime);
                    MyFriendPage.SendFriendListRequestToServer();
                }
                break;

            case eFriendInfoPage.SearchFriend:
                break;

            case eFriendInfoPage.NoticeFriend:
                break;
        }

        Currentpage = page;

    }

    protected override void OnPanelClose()
    {
        // Zero means no order is assigned, so AfterOtherPanelShow stops reapplying a stale order.
        CurrentOrder = 0;
        ClosePanel();
    }
  
    public override int AddSortOrder(int inLastOrder)
    {
        // Takes the slot just above the previous panel, e.g. 5 becomes 6, and returns it so the
        // next panel can stack above.
        inLastOrder++;
        PanelCanvas.sortingOrder = inLastOrder;
        CurrentOrder = inLastOrder;
        return inLastOrder;
    }

    public override void AfterOtherPanelShow()
    {
        if (CurrentOrder != 0)
        {
            PanelCanvas.sortingOrder = CurrentOrder;
        }
    }
}
