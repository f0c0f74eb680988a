/*
 * Drives the "my friends" tab. It rebuilds friend rows from the saved player's friend list and
 * lets the user delete a friend or gift a bag item to one friend or to every friend not yet
 * gifted. A row's delete and gift actions call DeleteFriend and SupperFriend. Gifting then opens
 * the bag through UpdatePlayerBag, OnBagItemClick picks the item, and OnSelectItem confirms before
 * SendSupperRequestToServer runs. tempFocusPlayer and tempFocusIcon carry the target and the item
 * between these steps. Server replies update the save data first and the rows afterwards.
 */
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UGui;
using UnityEngine.UI.Extensions;
using Util;

public class MyFriendPage : MonoBehaviour {
    public GridLayoutGroup FriendInfoContainer;
    public GeneralFriendInfo GeneralFriendPrefab;
    /// <summary>
    /// Rows shown for the current friend list. After RefreshFriendList, row i matches entry i of
    /// the saved friend list. RemoveFriendInList takes deleted friends out of this list, so later
    /// lookups by player ID no longer find them.
    /// </summary>
    private List<GeneralFriendInfo> GeneralFriendInfos = new List<GeneralFriendInfo>();
    public Image ImageButtonAllSupper;
    public Image ImageButtonSupper;
    public Image ImageButtonDelete;
    public Text TextFriendsCount;
    public SortUI SortUi;
    public SortUI ItemSort;
    public GameObject BagObject;
    public GeneralIconListUI BagListUI;
    public GeneralIcon UnitIcon;
    public Button ButtonAllSupper;
    public FriendInfoPanel FriendInfoPanel;
    public Text FriendPointText;
    public bool NeedRefresh = false;

    /// <summary>
    /// Bag icon currently chosen as the gift. It is kept between bag openings so UpdatePlayerBag
    /// can refocus the same item, and SendSupperRequestToServer reads its DataId as the item to
    /// send.
    /// </summary>
    private GeneralIcon tempFocusIcon = null;
    /// <summary>
    /// Player ID of the single gift target, or empty when the gift goes to every friend whose
    /// Supped flag is 0. SupperFriend and OnButtonSupperAllCount set it.
    /// </summary>
    string tempFocusPlayer = string.Empty;

    /// <summary>
    /// Each sort widget reports through its own callback, so a sort choice reorders either the
    /// friend rows or the bag icons.
    /// </summary>
    void Start()
    {
        SortUi.Initial(ESortType.SortFriend, -1);
        SortUi.OnSortCallback = OnSortClicked;

        ItemSort.Initial(ESortType.SortItem, -1);
        ItemSort.OnSortCallback = OnItemSortClicked;
    }

    public void SetPageColor(Color inColor)
    {
        UIHelper.SetColor(ImageButtonAllSupper, inColor);
        UIHelper.SetColor(ImageButtonSupper, inColor);
        UIHelper.SetColor(ImageButtonDelete, inColor);
        // Only rows already under the container are recolored by this call.
        FriendInfoUI[] ctrls = FriendInfoContainer.GetComponentsInChildren<FriendInfoUI>();
        foreach (FriendInfoUI item in ctrls) item.SetColor(inColor);
    }

    public void SendFriendListRequestToServer()
    {
        // The reply value is not read here; the rows are rebuilt from the save data once the reply
        // arrives.
        ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.MyFriend, (_value) => {
            RefreshFriendList();
        });
    }

    private void SendDeleteRequestToServer(string playerID)
    {
        int num;
        // Only a nine-character numeric ID that is not the player's own is sent. For example,
        // "123456789" passes, while "12345678" or the player's own ID returns with no request and
        // no message.
        if (playerID.Length != 9 || !int.TryParse(playerID, out num) || playerID.Equals(ManagerMain.GameMain.PlayerID))
        {
            return;
        }
        ManagerConnect.Friend.DeleteFriend(playerID, (_value) => {
            string msgErrorKey = LocalizeManager.Instance.GetMessage("EventObj_Error");
            // On a failed reply the method stops, so the save data and the rows stay unchanged.
            if (ManagerInfo.ServerCallbackCheck(msgErrorKey, _value) != true) return;
            ManagerSave.Player.RemovePlayerFriend(playerID);
            // This count is checked against the daily delete limit in DeleteFriend.
            ManagerSave.Player.PlayerFriendsDeleteCount++;
            RemoveFriendInList(playerID);
        });
    }

    private void SendSupperRequestToServer()
    {
        List<string> friendList = new List<string>();
        if (tempFocusPlayer == string.Empty)
        {
            // With no single target, collect every friend not yet gifted (Supped 0). If none
            // remain, show a message and send nothing.
            List<GeneralFriendInfo.FriendInfoData> fList = ManagerSave.Player.GetPlayerFriends();
            foreach (GeneralFriendInfo.FriendInfoData item in fList)
            {
                if (item.Supped == 0)
                    friendList.Add(item.PlayerID);
            }

            if(friendList.Count == 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_SupperFriendAll"), LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoFriend"), null);
                return;
            }
        }
        else
        {
            int num;
            // A single target must be nine numeric characters, otherwise nothing is sent.
            if (tempFocusPlayer.Length != 9 || !int.TryParse(tempFocusPlayer, out num)) return;
            friendList.Add(tempFocusPlayer);
        }
        // tempFocusIcon must be set here; OnSelectItem checks for null before its confirmation
        // leads to this call.
        ManagerConnect.Friend.FriendGift(tempFocusIcon.DataId, friendList, (_value) => {
            string msgErrorKey = LocalizeManager.Instance.GetMessage("EventObj_Error");
            if (ManagerInfo.ServerCallbackCheck(msgErrorKey, _value) != true) return;
            // friendList is reused to hold only the IDs the server reports as gifted that also
            // exist in the save data. The row refresh and the count check below therefore follow
            // the server's answer rather than the request.
            friendList.Clear();

            for (int _Index = 0; _Index < _value["list"].Count; _Index++)
            {
                JSONObject _data = _value["list"][_Index];
                GeneralFriendInfo.FriendInfoData friend = ManagerSave.Player.GetFriend(_data.str);
                if (friend != null)
                {
                    friend.Supped = 1;
                    friendList.Add(_data.str);
                }
            }

            if(_value.HasField("item"))
            {
                JSONObject itemObj = _value["item"];
                // A remaining count above zero updates the stack to that count; zero or less
                // removes the item by its data ID.
                if (itemObj["surplusNum"].IntNum > 0)
                {
                    ManagerSave.GameSave.UpdateItem(itemObj["id"].IntNum, itemObj["surplusNum"].IntNum);
                }
                else
                {
                    ManagerSave.GameSave.DecItemByDataID(itemObj["id"].IntNum);
                }
            }

            if(_value.HasField("reward") && _value["reward"].Count > 0)
            {
                // Rewards are applied with a Friend/FriendGift log entry and then shown in a
                // reward panel.
                RewardData rewards = ManagerSave.Player.UpdateReward(_value["reward"]
                                                                    , new LogParam
                                                                      {
                                                                          Event = eTrackerEvent.Friend.ToString()
                                                                        , Action = "FriendGift"
                                                                        , Label = string.Empty
                                                                        , Value = 0
                                                                      });
                RewardPanel rewardUI = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                rewardUI.Refresh(rewards);
            }

            foreach (string friend in friendList)
            {
                // Rows are found by player ID and cast to FriendInfoUI to redraw the gifted state.
                GeneralFriendInfo item = GeneralFriendInfos.Find(x => x.InfoData.PlayerID == friend);
                if (item != null)
                {
                    (item as FriendInfoUI).RefreshSupperStatus();
                }
            }

            // When more than one friend was gifted, the rows are re-sorted with sort kind 0 in
            // descending order. A single gift keeps the current order.
            if(friendList.Count > 1)
            {
                SortUi.SortKind = 0;
                SortUi.OnSortButtonDescClicked();
            }
            RefreshNotify();
            UIHelper.SetActive(BagListUI, false);
        });
    }

    private void HideList()
    {
        // Requests zero row instances from the container, the same call RefreshFriendList then
        // makes with the friend count.
        FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, 0);
    }

    private void RefreshFriendList()
    {
        HideList();

        bool clearSuppFlag = false;
        // Once the stored gift reset time has passed, it moves forward one day (86400000 ms) and
        // every friend's Supped flag is cleared below, making gifts available again. If several
        // days have passed, each later call advances it by another day.
        if ((DateTimeHelper.DateTimeNow - DateTimeHelper.GetDateTime(ManagerSave.Player.PlayerFriendsGiftRefTime)).TotalSeconds > 0.0)
        {
            //提高一個資訊日期
            ManagerSave.Player.PlayerFriendsGiftRefTime = (long.Parse(ManagerSave.Player.PlayerFriendsGiftRefTime) + 86400000L).ToString();
            clearSuppFlag = true;
        }

        List<GeneralFriendInfo.FriendInfoData> FriendList = ManagerSave.Player.GetPlayerFriends();
        // The loop indexes FriendList by row index, so it relies on getting back no more rows than
        // FriendList.Count.
        GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, FriendList.Count);
        for (int index = 0; index < GeneralFriendInfos.Count; index++)
        {
            if (clearSuppFlag == true)
                FriendList[index].Supped = 0;
            GeneralFriendInfos[index].Refresh(FriendList[index], new Action<string>(DeleteFriend), new Action<string>(SupperFriend));
        }

        // This runs after the flags may have been cleared, so the gift-all button reflects the
        // reset. The current sort is then reapplied to the rebuilt rows.
        RefreshNotify();
        ManagerSave.Player.RenewFriendSlot();
        OnSortClicked(SortUi.CurrentOption, SortUi.SortDir);
    }

    private void RefreshNotify()
    {
        // supperOK ends true when any friend has Supped 0. For example, flags 1,0,1 give true, all
        // 1 give false, and an empty list gives false.
        bool supperOK = false;
        List<GeneralFriendInfo.FriendInfoData> FriendList = ManagerSave.Player.GetPlayerFriends();
        for (int i = 0; i < FriendList.Count; i++)
            supperOK |= FriendList[i].Supped == 0 ? true : false;
        UIHelper.SetInteractable(ButtonAllSupper, FriendList.Count > 0 && supperOK);

        FriendInfoPanel.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.MyFriend, supperOK);
    }

    public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
    {
        // Options with an empty name are ignored.
        if (string.IsNullOrEmpty(inSortOption.Name)) return;
        FriendInfoContainer.gameObject.SortChilds<GeneralFriendInfo, GeneralFriendInfo.FriendInfoData>(inSortOption, inSortDir);
    }

    public void OnItemSortClicked(SortOption inSortOption, ESortDirection inSortDir)
    {
        BagObject.SortChilds<GeneralIcon, unitItem>(inSortOption, inSortDir);
    }

    void UpdatePlayerBag()
    {
        UIHelper.SetActive(BagListUI, true);
        // 0 stands for no earlier choice.
        int focusItemId = tempFocusIcon == null ? 0 : tempFocusIcon.DataId;

        List<unitItem> items = ManagerSave.Player.Items;
        BagListUI.Refresh(items);

        // Focus goes to the earlier chosen item if it is still in the refreshed bag, otherwise to
        // the first icon. With an empty bag nothing is focused, and tempFocusIcon keeps its old
        // value.
        if (items.Count > 0)
        {
            GeneralIcon icon = BagListUI.Icons[0];
            if (focusItemId > 0)
            {
                GeneralIcon focusIcon = BagListUI.Icons.Find(x => x.DataId == focusItemId);
                if (focusIcon != null) icon = focusIcon;
            }

            SetBagIconFocus(icon);
        }
    }

    private void SetBagIconFocus(GeneralIcon inIcon)
    {
        BagListUI.SetFocus(inIcon);
        tempFocusIcon = inIcon;
    }

    public void OnButtonAddFriendCount()
    {
        SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
    }

    public void DeleteFriend(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);

        // This is the same daily rollover as for gifts: once the delete reset time passes, the
        // count is zeroed and the time moves on one day. The limit comes from the
        // FriendDeleteCount parameter, defaulting to 5. For example, with a limit of 5 and 5
        // deletes already made, only the limit message appears.
        if((DateTimeHelper.DateTimeNow.Subtract(DateTimeHelper.GetDateTime(ManagerSave.Player.PlayerFriendsDelRefTime))).TotalSeconds > 0.0) {
            ManagerSave.Player.PlayerFriendsDeleteCount = 0;
            //提高一個資訊日期
            ManagerSave.Player.PlayerFriendsDelRefTime = (long.Parse(ManagerSave.Player.PlayerFriendsDelRefTime) + 86400000L).ToString();
        }
        int maxdelCount = 5;
        maxdelCount = (int)ManagerData.GameData.GetParameterValue("FriendDeleteCount", maxdelCount);
        if(ManagerSave.Player.PlayerFriendsDeleteCount >= maxdelCount)
        {
            MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_DeleteTitle"), string.Format(LocalizeManager.Instance.GetMessage("FriendPanel_Message_DeleteOver"), maxdelCount), null);
        }
        else
        {
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_DeleteTitle"), LocalizeManager.Instance.GetMessage("FriendPanel_Message_Delete"), (result) =>
            {
                if (result) SendDeleteRequestToServer(playerID);
            });
        }

    }

    private void RemoveFriendInList(string inID)
    {
        GeneralFriendInfo item = GeneralFriendInfos.Find(x => x.InfoData.PlayerID == inID);
        if (item != null)
        {
            GeneralFriendInfos.Remove(item);
            // The row is hidden only when a UI_ScrollRectOcclusion parent exists. All items are
            // enabled first, and the occlusion is re-initialised after the row is deactivated.
            UI_ScrollRectOcclusion childContainer = FriendInfoContainer.GetComponentInParent<UI_ScrollRectOcclusion>();
            if (childContainer != null)
            {
                childContainer.EnableAllItems();
                UIHelper.SetActive(item, false);
                childContainer.Init(false);
            }
        }
    }

    public void SupperFriend(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // Sets a single gift target before opening the bag.
        tempFocusPlayer = playerID;
        UpdatePlayerBag();
    }

    public void OnButtonSupperAllCount()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        tempFocusPlayer = string.Empty;
        UpdatePlayerBag();
    }

    public void OnSelectItem()
    {
        UIAudioHelper.Play(eAudioType.Enter);

        // The title follows the mode: all friends when tempFocusPlayer is empty, otherwise a
        // single friend.
        String msgTitle = LocalizeManager.Instance.GetMessage(tempFocusPlayer == string.Empty ? "Button_SupperFriendAll" : "Button_SupperFriendOne");

        if (tempFocusIcon == null)
        {
            MessageBox.ShowMessage(msgTitle, LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoChooseItem"), null);
            return;
        }

        string msgText = string.Empty;
        if (tempFocusPlayer == string.Empty)
        {
            msgText = LocalizeManager.Instance.GetMessage("FriendPanel_Message_SupperAll");
        }
        else
        {
            // A single target must still be in the saved friend list; otherwise a message appears
            // and no request is made.
            GeneralFriendInfo.FriendInfoData friend = ManagerSave.Player.GetFriend(tempFocusPlayer);
            if(friend != null)
            {
                msgText = string.Format(LocalizeManager.Instance.GetMessage("FriendPanel_Message_SupperOne"), friend.PlayerName);
            }
            else
            {
                MessageBox.ShowMessage(msgTitle, LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoChoosePlayer"), null);
                return;
            }
        }

        MessageBox.ShowConfirmMessage(msgTitle, msgText, (result) =>
        {
            if (result) SendSupperRequestToServer();
        });
    }

    public void OnBagItemClick(GeneralIcon inIcon)
    {
        UIAudioHelper.Play(eAudioType.Select);
        SetBagIconFocus(inIcon);
    }

}
