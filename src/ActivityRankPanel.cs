/*
 * Shows an event's ranking list, its top three and the player's own entry. It loads further pages
 * when the list is dragged past its bottom. Refresh reads everything from cached lists on
 * ManagerSave.Player, and each successful network reply is followed by Refresh, which rereads
 * them. CurrentEventId ties the scroll handler to the event last refreshed. IsRequesting,
 * LastRequestTime and CurrentMaxCount together limit paging to one request at a time, spaced three
 * seconds apart, until the server reports the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UGui;

public class ActivityRankPanel : UGui.BaseUiPanel
{
    public const string Name = "UGuiPrefabs/ActivityRankPanel";
    public const int RequestSize = 9;

    public GridLayoutGroup RankinfoContainer;
    public GeneralRankInfo RankInfoPrefab;
    public List<GeneralRankInfo> RankInfos;
    public ScrollRect RankInfoScrollRect;
    public GeneralRankInfo Rank1;
    public GeneralRankInfo Rank2;
    public GeneralRankInfo Rank3;
    public GeneralRankInfo MyRank;
    public Button ActivityBattleCloseButton;
    public Text EmptyInfoText;
    public Text EmptyTopInfoText;
    public ScrollRect Scroll;

    private bool IsRequesting;
    private int CurrentEventId;
    private ZalviMex.NetworkData.ActivityRankData CurrentActivityRankData;
    /// <summary>
    /// Upper bound for paging; starts at 100 and is replaced by the loaded count once a reply
    /// reports the maximum was reached.
    /// </summary>
    private int CurrentMaxCount = 100;

    private DateTime LastRequestTime = new DateTime();
    /// <summary>
    /// Minimum gap in seconds between a successful reply and the next page request.
    /// </summary>
    private double NextMayRequestSec = 3.0f;

    public void Refresh(int inEventID)
    {
        CurrentEventId = inEventID;

        RefreshTop3Info(inEventID);
        // -1 means no cached entry for this event, which skips row building; EmptyInfoText is
        // shown for both -1 and 0.
        int rankingcount = GetRankingCount(inEventID);
        if (rankingcount != -1)
        {
            // Rank 정보 모두 갱신
            RankInfos = RankinfoContainer.gameObject.GetComponentsInChildren<GeneralRankInfo>(RankInfoPrefab, rankingcount);
            for (int i = 0; i < RankInfos.Count; i++)
            {
                // Rows get ranks 1 to N in list order.
                RankInfos[i].RefreshGeneralRankInfo(inEventID, i + 1);
            }
        }

        RefreshMyRankData(inEventID);
        UIHelper.SetActive(EmptyInfoText, rankingcount > 0 ? false : true);
    }

    private void RefreshMyRankData(int eventid)
    {
        // Name, level, property, equipment and portrait all come from the current team's leader.
        ZalviMex.NetworkData.BattleTeamData gLeadTeam = ManagerSave.Player.PlayerTeams.CurrentTeam;
        unitCharacter gCharacter = ManagerSave.Player.FindCharacter(gLeadTeam.LeaderId);

        UIHelper.SetText(MyRank.NameText, ManagerSave.Player.PlayerName);
        UIHelper.SetText(MyRank.LvText, string.Format("LV.{0}", gCharacter.Level));
        UIHelper.SetEnum(MyRank.PropertyIcon, (int)gCharacter.Equip.Property);
        UIHelper.SetEnum(MyRank.FlagIcons, 2);

        ManagerBundle.GameBundle.GetSpriteAsync(gCharacter.Equip.Picture, E_BundleKind.Equips, MyRank.EquipIcon, true);
        ManagerBundle.GameBundle.GetSpriteAsync(gCharacter.Icon, E_BundleKind.Icon_Characters, MyRank.CharacterIcon, true);

        int count = ManagerSave.Player.MyActivityBattleRankingInfos.Count;
        for (int i = 0; i < count; i++)
        {
            // The first cached entry for this event decides score and rank; the laurel stays
            // hidden unless the rank is 1 to 3.
            if (ManagerSave.Player.MyActivityBattleRankingInfos[i].ActivityBattleRankID == eventid)
            {
                UIHelper.SetText(MyRank.ScoreText, "Score:" + ManagerSave.Player.MyActivityBattleRankingInfos[i].ActivityBattleScore.ToString());
                UIHelper.SetActive(MyRank.LaurelIcon, false);

                if (ManagerSave.Player.MyActivityBattleRankingInfos[i].ActivityBattleRank > 0)
                {
                    UIHelper.SetText(MyRank.RankText, "Rank:" + ManagerSave.Player.MyActivityBattleRankingInfos[i].ActivityBattleRank.ToString());

                    if (ManagerSave.Player.MyActivityBattleRankingInfos[i].ActivityBattleRank < 4)
                    {
                        UIHelper.SetActive(MyRank.LaurelIcon, true);
                        // The laurel variant index is rank minus one, so rank 1 uses 0 and rank 3
                        // uses 2.
                        UIHelper.SetEnum(MyRank.LaurelIcon, ManagerSave.Player.MyActivityBattleRankingInfos[i].ActivityBattleRank - 1);
                    }
                }
                else
                {
                    UIHelper.SetText(MyRank.RankText, "Rank:-");
                }
                return;
            }
        }

        // With no entry for the event, a zero score and a dash rank are shown.
        UIHelper.SetText(MyRank.ScoreText, "Score:0");
        UIHelper.SetText(MyRank.RankText, "Rank:-");
    }

    private int GetRankingCount(int rank_id)
    {
        int result = -1;
        int count = ManagerSave.Player.ActivityRankdataList.Count;
        for (int i = 0; i < count; i++)
        {
            // The loop does not stop at a match, so if several entries share rank_id the last
            // one's count wins.
            if (ManagerSave.Player.ActivityRankdataList[i].rank_id == rank_id)
            {
                result = ManagerSave.Player.ActivityRankdataList[i].rankdata_list.Count;
            }
        }
        return result;
    }

    private void RefreshTop3Info(int rank_id)
    {
        // All three podium slots start hidden and are shown only up to the number of ranked
        // entries; e.g. two entries show Rank1 and Rank2.
        Rank1.gameObject.SetActive(false);
        Rank2.gameObject.SetActive(false);
        Rank3.gameObject.SetActive(false);

        int count = ManagerSave.Player.ActivityRankdataList.Count;
        for (int i = 0; i < count; i++)
        {
            if (ManagerSave.Player.ActivityRankdataList[i].rank_id == rank_id)
            {
                int totalcount = ManagerSave.Player.ActivityRankdataList[i].rankdata_list.Count;

                if(totalcount >= 3 )
                {
                    Rank1.gameObject.SetActive(true);
                    Rank1.RefreshGeneralRankInfo(rank_id, 1);
                    Rank2.gameObject.SetActive(true);
                    Rank2.RefreshGeneralRankInfo(rank_id, 2);
                    Rank3.gameObject.SetActive(true);
                    Rank3.RefreshGeneralRankInfo(rank_id, 3);
                }
                else if(totalcount == 2 )
                {
                    Rank1.gameObject.SetActive(true);
                    Rank1.RefreshGeneralRankInfo(rank_id, 1);
                    Rank2.gameObject.SetActive(true);
                    Rank2.RefreshGeneralRankInfo(rank_id, 2);
                }
                else if(totalcount == 1 )
                {
                    Rank1.gameObject.SetActive(true);
                    Rank1.RefreshGeneralRankInfo(rank_id, 1);
                }
            }
        }
        // This depends on how many events are cached at all, not on this event's entries, so an
        // event with no ranks still hides the text when any event is cached.
        UIHelper.SetActive(EmptyTopInfoText, count > 0 ? false : true);
    }

    public void SnapToIcon(GeneralRankInfo inIcon)
    {
        // Icons not in RankInfos leave the scroll unchanged.
        int gIconIndex = RankInfos.FindIndex((GeneralRankInfo x) => x == inIcon);

        if (gIconIndex < 0)
            return;

        int gHasIconCount = 3;   // 아이콘은 뒤로 3개가 더 있음.

        // The scroll span leaves out the first three rows and one more. For example, 14 rows give
        // count 10; index 8 yields 1 - (8 - 3) / 10 = 0.5, and index 13 reaches 0, the bottom.
        int count = RankInfos.Count - gHasIconCount -1 ;
        // Indices 0 to 3, or lists of four rows or fewer, keep the view at the top.
        if (gIconIndex <= gHasIconCount || count <= 0)
            Scroll.verticalNormalizedPosition =1;
        else
            Scroll.verticalNormalizedPosition = 1 - ((float)(gIconIndex - gHasIconCount) / (float)(count));
    }

    public void OnScrollValueChanged(Vector2 inVec)
    {
        float t = inVec.y;

        // Only overscroll outside the normalized 0 to 1 range is acted on.
        if (t >= 0 && t <= 1)
            return;

        int currentRankCount = GetRankingCount(CurrentEventId);

        if (currentRankCount >= CurrentMaxCount)
            return;

        // A negative y means the list was pulled past its bottom, so the next page starts right
        // after the last loaded rank; pulling past the top does nothing.
        if(t < 0)
        {
            GetActivityRanking(currentRankCount + 1);
            return;
        }
    }

    private void GetActivityRanking(int inStart)
    {
        if (IsRequesting)
            return;

        // The default LastRequestTime lets the first request through. After a reply at time T,
        // requests are ignored until T plus 3 seconds. LastRequestTime moves only on success, so
        // failed replies do not delay retries.
        if (LastRequestTime.AddSeconds(NextMayRequestSec) > Util.DateTimeHelper.DateTimeNow)
            return;

        IsRequesting = true;

        ManagerConnect.ActivityRankingInfo.GetActivityRankingTop(CurrentEventId, inStart, RequestSize,
            (bool inResult, bool inIsMaxCount) =>
            {
                if (inResult)
                {
                    LastRequestTime = Util.DateTimeHelper.DateTimeNow;
                    Refresh(CurrentEventId);

                    // Once the server reports the end, the current count becomes the cap, which
                    // stops OnScrollValueChanged from requesting more.
                    if (inIsMaxCount)
                        CurrentMaxCount = GetRankingCount(CurrentEventId);
                }

                // Cleared on failure too, so a later overscroll can try again.
                IsRequesting = false;
            }
        );
    }

    public void OnButtonCloseClicked()
    {
        // Hides the panel by deactivating its GameObject only.
        UIHelper.SetActive(gameObject, false);
    }
}
