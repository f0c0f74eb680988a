/*
 * Shows incoming friend invitations from the saved player data and sends accept or reject requests
 * for one invitation or for all of them. RefreshInviteList rebuilds the rows on enable and after
 * every server reply, wiring each row's two actions to RejectInvite and AcceptInvite. It also
 * updates the all-buttons and the page hint. Accepting is blocked when the friend slots are full,
 * and the crystal shop is offered instead. An empty player ID in a request means the action
 * applies to every invitation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

public class NoticeFriendPage : MonoBehaviour
{
    public GridLayoutGroup FriendInfoContainer;
    public GeneralFriendInfo GeneralFriendPrefab;
    /// <summary>
    /// Stays unassigned until RefreshInviteList runs, which OnEnable triggers.
    /// </summary>
    private List<GeneralFriendInfo> GeneralFriendInfos;
    public Image ImageButtonRejectAll;
    public Image ImageButtonAcceptAll;
    public Image ImageButtonAccept;
    public Image ImageButtonDelete;
    public Text TextInviteCount;
    public Button ButtonAllReject;
    public Button ButtonAllAccept;
    public FriendInfoPanel FriendInfoPanel;
    public bool NeedRefresh = false;

    /// <summary>
    /// These defaults are replaced in Start by the FriendMin, FriendMax, FriendAdd and
    /// FriendInviteMax game parameters. InviteMaxCount starts at 0.
    /// </summary>
    private int MaxFriendCount = 5;
    private int MaxCount = 100;
    private int AddCount = 5;
    private int InviteMaxCount;

    internal void SetPageColor(Color inColor)
    {
        UIHelper.SetColor(ImageButtonRejectAll, inColor);
        UIHelper.SetColor(ImageButtonAcceptAll, inColor);
        UIHelper.SetColor(ImageButtonAccept, inColor);
        UIHelper.SetColor(ImageButtonDelete, inColor);
        // Only rows already under the container are recolored.
        FriendNotienUI[] ctrls = FriendInfoContainer.GetComponentsInChildren<FriendNotienUI>();
        foreach (FriendNotienUI item in ctrls) item.SetColor(inColor);
        RefreshInviteCount();
    }

    void Start()
    {
        //嘗試開放上限
        MaxFriendCount = (int)ManagerData.GameData.GetParameterValue("FriendMin", MaxFriendCount);
        AddCount = (int)ManagerData.GameData.GetParameterValue("FriendAdd", AddCount);
        MaxCount = (int)ManagerData.GameData.GetParameterValue("FriendMax", MaxCount);
        InviteMaxCount = (int)ManagerData.GameData.GetParameterValue("FriendInviteMax", InviteMaxCount);
        RefreshInviteCount();
    }

    void OnEnable()
    {
        RefreshInviteList();
    }

    public void SendInviteRequestToServer()
    {
        // Fetches the invitations and rebuilds the rows from the save data once the reply arrives.
        ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.NoticeFriend, (_value) => {
            RefreshInviteList();
        });
    }

    private void SendAgreeRequestToServer(string playerID = "")
    {
        // When the slot count does not exceed the current friend amount, no request is sent and
        // the confirm box offers the crystal shop instead. For example, 20 slots and 20 friends
        // block even a single accept.
        if (ManagerSave.Player.FriendSlot <= ManagerSave.Player.PlayerFriendsAmount)
        {
            MessageBox.ShowConfirmMessage(
                LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendFullTitle"),
                LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendOver"),
                (isOK) =>
                {
                    if (isOK) SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
                },
                new PlayerHaveUI.OwnerKindParam()
                {
                    Kind = E_OwnerKind.Crystal
                }
            );
            return;
        }

        int num;
        List<string> list = new List<string>();
        // A given ID must be nine numeric characters, otherwise an ID error message appears. With
        // no ID the list stays empty, and the request covers all invitations.
        if (!String.IsNullOrEmpty(playerID))
        {
            if (playerID.Length != 9 || !int.TryParse(playerID, out num))
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_Friends"),
                    LocalizeManager.Instance.GetMessage("FriendPanel_Message_SearchIdError"), null);
                return;
            }
            list.Add(playerID);
        }
        ManagerConnect.Friend.AgreeFriend(list, (_value) => {
            string msgErrorKey = LocalizeManager.Instance.GetMessage("EventObj_Error");
            if (ManagerInfo.ServerCallbackCheck(msgErrorKey, _value) != true) return;
            // Each ID the server returns is moved from the saved invitations to the friends. IDs
            // not found among the invitations are skipped, and slots are renewed after the rows
            // are rebuilt.
            for (int _Index = 0; _Index < _value["list"].Count; _Index++)
            {
                JSONObject _data = _value["list"][_Index];
                GeneralFriendInfo.FriendInfoData item = ManagerSave.Player.RemoveInviteFriend(_data.str);
                if (item != null)
                {
                    ManagerSave.Player.GetAddFriend(item);
                }
            }
            RefreshInviteList();
            ManagerSave.Player.RenewFriendSlot();
        });
    }

    private void SendDisagreeRequestToServer(string playerID = "")
    {
        List<string> list = new List<string>();
        // Unlike accepting, an invalid ID returns without any message. An empty ID means reject
        // all.
        if (playerID != string.Empty)
        {
            int num;
            if (playerID.Length != 9 || !int.TryParse(playerID, out num))
            {
                return;
            }
            list.Add(playerID);
        }
        ManagerConnect.Friend.DisagreeFriend(list, (_value) => {
            string msgErrorKey = LocalizeManager.Instance.GetMessage("EventObj_Error");
            if (ManagerInfo.ServerCallbackCheck(msgErrorKey, _value) != true) return;
            // A single rejection removes that one invitation locally. Reject-all replaces the
            // saved invitations with an empty list instead of reading the reply's list.
            if (list.Count > 0)
            {
                foreach (string ID in list)
                {
                    ManagerSave.Player.RemoveInviteFriend(ID);
                }
            }
            else
            {
                ManagerSave.Player.SetInviteFriends(new List<GeneralFriendInfo.FriendInfoData>());
            }
            RefreshInviteList();
        });
    }

    private void HideList()
    {
        FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, 0);
    }

    public void RefreshInviteList()
    {
        HideList();

        List<GeneralFriendInfo.FriendInfoData> inviteFriends = ManagerSave.Player.PickInviteFriends();
        // The loop indexes inviteFriends by row index, so it relies on getting back no more rows
        // than invitations.
        GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, inviteFriends.Count);
        for (int index = 0; index < GeneralFriendInfos.Count; index++)
        {
            GeneralFriendInfos[index].Refresh(inviteFriends[index], new Action<string>(RejectInvite), new Action<string>(AcceptInvite));
        }
        UIHelper.SetInteractable(ButtonAllReject, inviteFriends.Count > 0);
        UIHelper.SetInteractable(ButtonAllAccept, inviteFriends.Count > 0);
        RefreshInviteCount();
        // The hint follows InviteFriendsAmount rather than the count of picked invitations.
        FriendInfoPanel.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.NoticeFriend, ManagerSave.Player.InviteFriendsAmount > 0);
    }

    private void RefreshInviteCount()
    {
    }

    public void OnButtonAllAccept()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendAgreeRequestToServer();
    }

    public void OnButtonAllReject()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendDisagreeRequestToServer();
    }

    public void RejectInvite(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendDisagreeRequestToServer(playerID);
    }

    public void AcceptInvite(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // Slots are checked before the request, and a full list shows the same shop prompt.
        // SendAgreeRequestToServer repeats the check, which also covers the accept-all path.
        if (ManagerSave.Player.PlayerFriendsAmount < ManagerSave.Player.FriendSlot)
            SendAgreeRequestToServer(playerID);
        else
            OnButtonAddFriendCount();
    }

    private void OnButtonAddFriendCount()
    {
        MessageBox.ShowConfirmMessage(
            LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendFullTitle"),
            LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendOver"),
            (isOK) => {
                if (isOK) SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
            },
            new PlayerHaveUI.OwnerKindParam() {
                Kind = E_OwnerKind.Crystal
            }
        );
    }
}
