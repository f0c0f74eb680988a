/*
 * Lists the player's friends as rows and lets the player visit one. Enabling it builds one row per
 * friend from save data and shows the empty text when there are none. A row click sends a visit
 * request; on success it opens the loading and friend pet room panels and then closes this panel.
 */
using GameDataEditor;
using ObriVel.LitJson;
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class FriendInteractivePanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/FriendInteractivePanel";
    #region Attributes
    private List<FriendInteractiveInfo> GeneralFriendInfos = new List<FriendInteractiveInfo>();
    #endregion
    #region UI
    public GridLayoutGroup FriendInfoContainer;                     // 친구의 리스트들이 들어있는 곳
    public FriendInteractiveInfo GeneralFriendPrefab;               // 친구 리스트의 프리팹
    public Text TextNoFriend;
    #endregion

    void OnEnable()
    {
        List<GeneralFriendInfo.FriendInfoData> friends = ManagerSave.Player.GetPlayerFriends(0);
        // The helper supplies rows for friends.Count entries; the loop indexes friends by row
        // index, so there must be no more rows than friends.
        GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren<FriendInteractiveInfo>(GeneralFriendPrefab, friends.Count);
        for (int i = 0; i < GeneralFriendInfos.Count; i++)
        {
            GeneralFriendInfos[i].Refresh(friends[i]);
        }

        UIHelper.SetActive(TextNoFriend, friends.Count == 0);
    }

    public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
    {
        // A sort option with no name is ignored and leaves the order unchanged.
        if (string.IsNullOrEmpty(inSortOption.Name))
        {
            return;
        }

        FriendInfoContainer.gameObject.SortChilds<FriendInteractiveInfo, GeneralFriendInfo.FriendInfoData>(inSortOption, inSortDir, false);
    }

    public void OnButtonFriendInteractiveClicked(FriendInteractiveInfo inData)
    {
        // A row's Data holds the FriendInfoData passed to its Refresh in OnEnable, which is what
        // makes this cast valid.
        SendFriendListRequestToServer((GeneralFriendInfo.FriendInfoData)inData.Data);
    }
    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }

    public void SendFriendListRequestToServer(GeneralFriendInfo.FriendInfoData inData)
    {
        ManagerConnect.Friend.FriendVisit(inData.PlayerID, _value =>
        {
            string error_message = LocalizeManager.Instance.GetMessage("EventObj_Error");
            // On a failed check the callback returns and this panel stays open.
            if (!ManagerInfo.ServerCallbackCheck(error_message, _value))
            {
                return;
            }
            else
            {
                LoadingPanel loading = CanvasControl.Instance.ShowPanel<LoadingPanel>(LoadingPanel.Name);
                loading.Refresh(LoadingParam.LeaveSceneParam);

                FriendPetRoomPanel panel = CanvasControl.Instance.ShowPanel<FriendPetRoomPanel>(FriendPetRoomPanel.Name);

                // The pet room gets the raw server result along with the friend's ID, name and
                // shiny flag; this panel closes only after both panels are shown.
                panel.ShowPanel(_value, inData.PlayerID, inData.PlayerName, inData.IsShiny);

                ClosePanel();
            }
        });

    }
}
