/*
 * Lets the player find other players to add as friends: it asks the server for a suggestion list,
 * filters it, and shows one row per entry, built from GeneralFriendPrefab inside
 * FriendInfoContainer. Results are kept through ManagerSave.Player.SetSearchFriends.
 * RefreshFriendList redraws from that saved list, or from a list passed in for a single-ID lookup.
 * Ids the player has already asked are remembered in a local cache under strFriendSearchPref;
 * those entries are flagged IsInvite and placed last. Every row gets DeleteSearch and InviteFriend
 * as callbacks. A successful invite writes the cache and then removes the row, and the refresh
 * button stays locked until the server's countdown ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Util;
using ZalviMex.NetworkData;
using UGui;

public class SearchFriendPage : MonoBehaviour
{
    public GridLayoutGroup FriendInfoContainer;
    public GeneralFriendInfo GeneralFriendPrefab;

    /// <summary>
    /// Rows currently bound to data; replaced on each RefreshFriendList, so its length matches the
    /// data list it was built from.
    /// </summary>
    private List<GeneralFriendInfo> GeneralFriendInfos = new List<GeneralFriendInfo>();

    public Image ImageButtonRefresh;
    public Image ImageButtonInvite;
    public Image ImageButtonDelete;
    public Image ImageButtonSearch;

    // 記錄按鈕
    public Button ButtonRefresh;
    public Text TextPlayerID;
    public Text TextSearchID;
    public Text TextRefresh;
    public TimerUI TimerUI;

    public Vector2[] RefreshTextPos;
    Color color;

    /// <summary>
    /// Cache key for ids that already received a friend request; both the list search and the
    /// single-id search read it.
    /// </summary>
    public static string strFriendSearchPref = "FriendSearch";
    void Start()
    {
        // Shows the player's own id so it can be shared for an id search.
        UGui.UIHelper.SetText(TextPlayerID, ManagerMain.GameMain.PlayerID + "");

        // Only Start queries the server; OnEnable redraws from the saved list. On first activation
        // OnEnable runs before Start, so it draws whatever was saved earlier until this reply
        // arrives.
        SendSearchFriendRequestToServer();
    }

    void OnEnable()
    {
        RefreshFriendList();
    }

    public void SetPageColor(Color inColor)
    {
        UGui.UIHelper.SetColor(ImageButtonRefresh, inColor);
        UGui.UIHelper.SetColor(ImageButtonSearch, inColor);
        UGui.UIHelper.SetColor(ImageButtonInvite, inColor);
        UGui.UIHelper.SetColor(ImageButtonDelete, inColor);

        // Recolors only rows that already exist under the container; rows spawned later are not
        // touched here.
        var list = FriendInfoContainer.GetComponentsInChildren<FriendSearchUI>();
        foreach (var item in list)
        {
            item.SetColor(inColor);
        }
    }

    void SendSearchFriendRequestToServer()
    {
        ManagerConnect.Friend.SearchFriendList(
            delegate(JSONObject _value)
            {
                string msg = LocalizeManager.Instance.GetMessage("EventObj_Error");
                // On a failed response it stops here with the localized error text, leaving the
                // list and the button state as they were.
                if (!ManagerInfo.ServerCallbackCheck(msg, _value))
                {
                    return;
                }

                JSONObject json;
                GeneralFriendInfo.FriendInfoData unit;
                List<GeneralFriendInfo.FriendInfoData> resultList = new List<GeneralFriendInfo.FriendInfoData>();
                List<GeneralFriendInfo.FriendInfoData> inviteList = new List<GeneralFriendInfo.FriendInfoData>();
                // The cached ids are flattened into plain strings so the Contains check below is a
                // simple string match.
                JSONObject cahce = MainGameBasePanel.Instance.GetPlayerIdCahceList(strFriendSearchPref);
                List<string> cahceList = new List<string>();

                if (cahce.HasField("list"))
                {
                    var list = cahce["list"];

                    for (int j = 0; j < list.Count; j++)
                    {
                        cahceList.Add(list[j].str);
                    }
                }

                // Entries are skipped when they have no playerinfo, have an empty player_name, are
                // the player's own id, or are already saved friends.
                for (int i = 0; i < _value["search"]["list"].Count; i++)
                {
                    json = _value["search"]["list"][i];

                    if (!json.HasField("playerinfo"))
                        continue;

                    string checkName = json["playerinfo"]["player_name"].str;
                    if (string.IsNullOrEmpty(checkName))
                        continue;

                    if (json["friend_id"].str.Equals(ManagerMain.GameMain.PlayerID))
                    {
                        continue;
                    }

                    if (ManagerSave.Player.GetFriend(json["friend_id"].str) != null)
                    {
                        continue;
                    }

                    unit = new GeneralFriendInfo.FriendInfoData();
                    unit.SetData(json);

                    // Already-asked players are marked IsInvite = 1 and collected separately.
                    if (cahceList.Contains(unit.PlayerID))
                    {
                        unit.IsInvite = 1;
                        inviteList.Add(unit);
                    }
                    else
                    {
                        resultList.Add(unit);
                    }
                }

                // Asked players go after the rest; for server order A (asked), B, C the saved list
                // becomes B, C, A.
                resultList.AddRange(inviteList); //邀請中


                // Saved so OnEnable, DeleteSearch and GetSearchFriend all work on the same list.
                ManagerSave.Player.SetSearchFriends(resultList);

                UIHelper.SetActive(TextRefresh, false);
                // The server time string is read as milliseconds; when the countdown finishes, the
                // refresh label shows again and the button is re-enabled.
                TimerUI.SetCountdownDateTime(DateTimeHelper.MsToDateTime(_value["search"]["time"].str), () =>
                {
                    UIHelper.SetActive(TextRefresh, true);
                    UIHelper.SetInteractable(ButtonRefresh, true);
                });

                RefreshFriendList();
                // Disabled after drawing; only the timer callback above turns it back on.
                UIHelper.SetInteractable(ButtonRefresh, false);
            });
    }

    void SendSearchByIdRequestToServer(string playerID)
    {
        int checkNum;
        // The id must be exactly 9 characters, parse as an int and differ from the player's own
        // id; for example "12345678" has 8 characters and gets the error message.
        if (playerID.Length != 9 || !int.TryParse(playerID, out checkNum) || playerID.Equals(ManagerMain.GameMain.PlayerID))
        {
            UGui.MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Label_SearchFriend"),
                                        LocalizeManager.Instance.GetMessage("FriendPanel_Message_SearchIdError"));

            return;
        }
        // Ids already present in the saved results are answered locally; only unknown ids go to
        // FindFriend.
        GeneralFriendInfo.FriendInfoData tempFriend = ManagerSave.Player.GetSearchFriend(playerID);
        List<GeneralFriendInfo.FriendInfoData> allFriends = new List<GeneralFriendInfo.FriendInfoData>();
        if (tempFriend == null)
        {
            ManagerConnect.Friend.FindFriend(
                playerID,
                delegate(JSONObject _value)
                {
                    string msg = LocalizeManager.Instance.GetMessage("EventObj_Error");
                    if (!ManagerInfo.ServerCallbackCheck(msg, _value))
                    {
                        return;
                    }

                    // A single-id lookup returns its player under "info" instead of a list.
                    JSONObject json = _value["info"];

                    tempFriend = new GeneralFriendInfo.FriendInfoData();
                    string checkName = json["playerinfo"]["player_name"].str;
                    // Empty names and existing friends end the callback with no message and no
                    // redraw.
                    if (string.IsNullOrEmpty(checkName))
                        return;

                    if (ManagerSave.Player.GetFriend(playerID) != null)
                    {
                        return;
                    }

                    // PlayerID is taken from the searched id before SetData reads the rest of the
                    // JSON.
                    tempFriend.PlayerID = playerID;
                    tempFriend.SetData(json);

                    if (MainGameBasePanel.Instance.IsPlayerIdCahce(strFriendSearchPref, tempFriend.PlayerID))
                        tempFriend.IsInvite = 1;

                    allFriends.Add(tempFriend);
                    // Added to the saved search list, so searching the same id again hits the
                    // local branch below.
                    ManagerSave.Player.GetAddSearchFriend(tempFriend);
                    // The view then shows only this one result, not the saved list.
                    RefreshFriendList(allFriends);
                });
        }
        else
        {
            allFriends.Add(tempFriend);
            RefreshFriendList(allFriends);
        }
    }

    void SendAskRequestToServer(string playerID)
    {
        ManagerConnect.Friend.AskFriend(
            playerID,
            delegate(JSONObject _value)
            {
                string msg = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(msg, _value))
                {
                    return;
                }

                //加到本机的cahce
                MainGameBasePanel.Instance.SetPlayerIdCahce(strFriendSearchPref, playerID);

                // DeleteSearch removes the asked player from the saved list and redraws.
                DeleteSearch(playerID);
            });
    }

    void HideList()
    {
        // Calls the prefab-based overload with a count of 0 before RefreshFriendList asks the same
        // overload for the real count.
        FriendInfoContainer.gameObject.GetComponentsInChildren<GeneralFriendInfo>(GeneralFriendPrefab, 0);
    }

    void RefreshFriendList(List<GeneralFriendInfo.FriendInfoData> friendList = null)
    {
        HideList();

        // With no list passed, the saved search results are drawn.
        var searchFriends = (friendList == null) ? ManagerSave.Player.GetSearchFriends() : friendList;
        // Exactly searchFriends.Count rows are requested, so row i is bound to entry i in the
        // loop.
        GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren<GeneralFriendInfo>(GeneralFriendPrefab, searchFriends.Count);

        for (int i = 0; i < GeneralFriendInfos.Count; i++)
        {
            GeneralFriendInfos[i].Refresh(searchFriends[i], DeleteSearch, InviteFriend);
        }
    }

    public void OnInputTextEditOver()
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        // Own-id input gets its own message here; SendSearchByIdRequestToServer also rejects the
        // own id but with the generic id error.
        if (TextSearchID.text.Equals(ManagerMain.GameMain.PlayerID + ""))
        {
            UGui.MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Label_SearchFriend"),
                                        LocalizeManager.Instance.GetMessage("FriendPanel_Message_SearchSelf"));
        }
        else
        {
            SendSearchByIdRequestToServer(TextSearchID.text);
        }
    }

    public void OnButtonRefreshList()
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        SendSearchFriendRequestToServer();
    }

    public void DeleteSearch(string playerID)
    {
        // Only ids in the saved list are handled; IsInvite is set on the entry before
        // MoveLstSearchFriend, then the list is redrawn.
        var info = ManagerSave.Player.GetSearchFriend(playerID);
        if (info != null)
        {
            info.IsInvite = 1;
            ManagerSave.Player.MoveLstSearchFriend(playerID);
            RefreshFriendList();
        }
    }

    public void InviteFriend(string playerID)
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        // The request is sent only when FriendSlot is at least PlayerFriendsAmount; otherwise a
        // confirm dialog offers the crystal shop page.
        if (ManagerSave.Player.FriendSlot >= ManagerSave.Player.PlayerFriendsAmount)
        {
            SendAskRequestToServer(playerID);
        }
        else
        {
            UGui.MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendFullTitle"),
                                                LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendOver"),
                                                delegate(bool isOK)
                                                {
                                                    if (isOK)
                                                    {
                                                        SystemSwitchHelper.ShowShopPanel(UGui.ShopPanel.EShopPage.CrystalPackage);
                                                    }
                                                }, new PlayerHaveUI.OwnerKindParam() { Kind = E_OwnerKind.Crystal });
        }
    }
}
