/*
 * Sends friend-related requests through a static connection that Init must set first. Most methods
 * build a small JSON body, log the raw reply under a label, and pass it straight to the callback
 * without null checks or reply checks. GetFriend also reads the reply. After a successful server
 * check it filters the returned list into friend info objects and stores them in
 * ManagerSave.Player for the friend and notice pages. It still passes the raw reply on afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviMex.NetworkData;

public class ConnectFriend : MonoBehaviour {
    /// <summary>
    /// Static and shared by all instances; it stays null until Init runs.
    /// </summary>
    private static baseConnect serverConnect;

    public void Init() {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// Sends a GET with an empty body.
    /// </summary>
    public void SearchFriendList(System.Action<JSONObject> _callback) {
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_SearchList, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_SearchList", _value);
            _callback(_value);
        }, true);
    }

    public void DeleteFriend(string friend_id, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        _json.AddField("id", friend_id);
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Del, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_SearchList", _value);
            _callback(_value);
        }, true);
    }

    public void AskFriend(string friend_id, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        _json.AddField("friend_id", friend_id);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Ask, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_Ask", _value);
            _callback(_value);
        }, true);
    }

    /// <summary>
    /// A single id is sent with action 0 and that id. Any other count, including zero, sends action
    /// 1 with no ids at all.
    /// </summary>
    public void AgreeFriend(List<string> friendList, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        if(friendList.Count == 1) {
            _json.AddField("action", 0);
            _json.AddField("id", friendList[0]);
        } else {
            _json.AddField("action", 1);
        }

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Agree, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_Agree", _value);
            _callback(_value);
        }, true);
    }

    /// <summary>
    /// Same body rules as AgreeFriend: one id gives action 0 plus the id, and any other count gives
    /// action 1 alone.
    /// </summary>
    public void DisagreeFriend(List<string> friendList, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        if(friendList.Count == 1) {
            _json.AddField("action", 0);
            _json.AddField("id", friendList[0]);
        } else {
            _json.AddField("action", 1);
        }

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Disagree, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_Disagree", _value);
            _callback(_value);
        }, true);
    }

    public void FindFriend(string friend_id, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        _json.AddField("id", friend_id);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Find, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_Find", _value);
            _callback(_value);
        }, true);
    }

    public void FriendGift(int itemID, List<string> friendList, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        JSONObject _jsonList = new JSONObject();

        // Three or fewer ids, including none, are put in the list with action 0. More than three
        // send action 1 with the list left empty.
        if(friendList.Count <= 3) {
            foreach(string friend_id in friendList) {
                _jsonList.Add(friend_id);
            }
            _json.AddField("action", 0);
        }else if(friendList.Count > 1) {
            _json.AddField("action", 1);
        } else {
            return;
        }
        _json.AddField("list", _jsonList);
        _json.AddField("item_id", itemID);    

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Gift, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Friend_Gift", _value);
            _callback(_value);
        }, true);
    }

    /// <summary>
    /// Fetches one friend page and, when the server check passes, turns its list into friend info
    /// objects. Entries with no player name and the player's own entry are skipped, and on the
    /// friend page repeated friend ids are skipped too. The friend page replaces the saved friends
    /// and the notice page replaces the saved invites, while search results are not stored. The
    /// callback gets the raw reply whether or not the check passed.
    /// </summary>
    public void GetFriend(FriendInfoPanel.eFriendInfoPage type, System.Action<JSONObject> _callback) {
        JSONObject _json = new JSONObject();
        // A page value not listed here sends no action field.
        switch(type) {
            case FriendInfoPanel.eFriendInfoPage.MyFriend:
                _json.AddField("action", (int)eFriendAction.FriendList);
                break;
            case FriendInfoPanel.eFriendInfoPage.SearchFriend:
                _json.AddField("action", (int)eFriendAction.Search );
                break;
            case FriendInfoPanel.eFriendInfoPage.NoticeFriend:
                _json.AddField("action", (int)eFriendAction.WaitList);
                break;
        }
        serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Friends, E_ConnectType.Post, _json, (JSONObject _value) => {
            ManagerInfo.BuhoLog("Info_Friends_" + type, _value);
            string message = LocalizeManager.Instance.GetMessage("EventObj_Error");
            // The check receives the localized EventObj_Error text along with the reply; the list
            // is read only when it passes.
            if(ManagerInfo.ServerCallbackCheck(message, _value, null)) {
                JSONObject friendObj;

                UGui.GeneralFriendInfo.FriendInfoData friendData;

                
                List<UGui.GeneralFriendInfo.FriendInfoData> dataList = new List<UGui.GeneralFriendInfo.FriendInfoData>();
                for(int i = 0; i < _value["list"].Count; i++) {
                    friendObj = _value["list"][i];
                    if(string.IsNullOrEmpty(friendObj["playerinfo"]["player_name"].str)) {
                        continue;
                    }
                    if(friendObj["friend_id"].str.Equals(ManagerMain.GameMain.PlayerID)) {
                        continue;
                    }
                    // Duplicates are dropped only on the friend page: a list with ids A, B, A
                    // keeps A and B there, but keeps all three on the notice page.
                    if(dataList.Exists(x => x.PlayerID == friendObj["friend_id"].str) && type == FriendInfoPanel.eFriendInfoPage.MyFriend) {
                        continue;
                    }

                    friendData = new UGui.GeneralFriendInfo.FriendInfoData();
                    // AddIndex keeps the position in the server list, so it can differ from the
                    // position in dataList: if entry 0 is skipped, the first kept item gets index
                    // 1.
                    friendData.AddIndex = i;
                    friendData.SetData(friendObj);
                    dataList.Add(friendData);
                }
                switch(type) {
                    case FriendInfoPanel.eFriendInfoPage.MyFriend:
                        // The saved list keeps server order after filtering.
                        ManagerSave.Player.SetPlayerFriends(dataList);
                        break;
                    case FriendInfoPanel.eFriendInfoPage.SearchFriend:
                        break;
                    case FriendInfoPanel.eFriendInfoPage.NoticeFriend:
                        ManagerSave.Player.SetInviteFriends(dataList);
                        break;
                }
            }
            _callback(_value);
        }, true);
    }

    public void FriendVisit(string inFriendID, System.Action<JSONObject> inCallback)
    {
        JSONObject json = new JSONObject();
        json.AddField("id", inFriendID);
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Visit, E_ConnectType.Post, json, ( JSONObject _value ) => {
            ManagerInfo.BuhoLog( "Friend_Visit", _value );
            inCallback( _value );
		}, true);
    }

    /// <summary>
    /// The interaction kind is sent as its integer value in the type field.
    /// </summary>
    public void FriendOmiyage(string inFriendID, EInteractiveAction inType, System.Action<JSONObject> inCallback)
    {
        JSONObject json = new JSONObject();
        json.AddField("id", inFriendID);
        json.AddField("type", (int)inType);
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Omiyage, E_ConnectType.Post, json, ( JSONObject _value ) => {
            ManagerInfo.BuhoLog( "Friend_Omiyage", _value );
            inCallback( _value );
		}, true);
    }

    /// <summary>
    /// 有誰來了API
    /// </summary>
    public void WhoComing(System.Action<JSONObject> inCallback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_WhoComing, E_ConnectType.Get, new JSONObject(), ( JSONObject _value ) => {
            ManagerInfo.BuhoLog( "Friend_WhoComing", _value );

            inCallback( _value );
		}, true);
    }

    /// <summary>
    /// 有誰來了獎勵領取
    /// </summary>
    public void WhoComingRward(System.Action<JSONObject> inCallback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_WhoComingReward, E_ConnectType.Post, new JSONObject(), ( JSONObject _value ) => {
            ManagerInfo.BuhoLog( "Friend_WhoComingReward", _value );

            inCallback( _value );
		}, true);
    }

    /// <summary>
    /// 好友EX技能共享
    /// </summary>
    public void FriendShiny(string inId, System.Action<JSONObject> inCallback)
    {
        JSONObject json = new JSONObject();
        json.AddField("id", inId);
        serverConnect.JsonConnect( E_ConnectKind.Friend, E_ConnectChoose.Friend_Shiny, E_ConnectType.Post, json, ( JSONObject _value ) => {
			ManagerInfo.BuhoLog( "Friend_Shiny", _value );

            inCallback( _value );
		}, true);
    }
}
