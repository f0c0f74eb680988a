/*
 * Drives the base screen: a two-page scroll between a left and a right room, the team shown in the
 * base, shortcut buttons to other panels, badges for album rewards and free gacha tickets, a
 * Socket.IO chat link, and visiting friends. Awake builds the canvas components and a socket
 * manager that does not connect by itself; Start then lays out toys and the team, refreshes the
 * badges and asks the server who is visiting. Room changes follow the scroll callbacks in order:
 * OnDrageStart hides the dock, OnRelease records the target page, and OnLearpComplete commits it.
 * Visitor IDs are kept in PlayerPrefs as JSON with an expiry time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using System;
using BestHTTP.WebSocket;
using System.Linq;
using System.Text;
using Util;

namespace UGui
{
    public class MainGameBasePanel : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before this panel wakes and after
        /// it is destroyed.
        /// </summary>
        public static MainGameBasePanel Instance;

        public ToyPlaceManager ToyPlaceManager;
        public TeamMembers TeamMembers;
        public ScrollSnap Scorll;
        public ScrollRect ScrollRect;
        public GameObject LeftRoom;
        public GameObject RightRoom;
        public Button AlbumButton;
        public RaidEventEntryUI RaidEventEntryUi;
        public ZalviMex.EventLockerUI MixItemLocker;
        public ZalviMex.EventLockerUI EquipReformLocker;
        public DecorationManager DecorationManager;
        public GameObject FreeGachaNotify;
        /// <summary>
        /// Seconds counted by Update while bCanSyncServer is false; reset to zero each time the
        /// ticket check runs.
        /// </summary>
        float ftimestamp=0f;
        public bool bCanSyncServer = true;
        public float SyncTimeGap=60f;//檢查 免費轉蛋是否有票

        public Image LockImage;

        /// <summary>
        /// Created in Awake with auto-connect and reconnection off, so nothing is sent until
        /// SocketOpen calls Open.
        /// </summary>
        SocketManager manager;
        /// <summary>
        /// Set right after Open is called, not by the Connect event, so it means an open was
        /// requested rather than that the server answered.
        /// </summary>
        bool bSocketConnected = false;
        public MainGameRemind Chocoremind;

        public Image NewNotifyImage;
        public Text NewNotifyText;

        /// <summary>
        /// PlayerPrefs key under which the visitor ID list and its expiry time are stored.
        /// </summary>
        public static string strWhoComingPref = "WhoComing";

        void OnDestroy()
        {
            // Closes the socket opened by SocketOpen, if any; the manager itself always exists
            // because Awake creates it.
            manager.Close();
            Instance = null;
        }

        void Awake()
        {
            Instance = this;

            // Both the target and the current room start at Left, which matches scroll page 0.
            ToRoom = EBaseRoom.Left;
            Room = EBaseRoom.Left;


            // Reuses a Canvas already on the object if there is one, and adds one only when
            // missing; Start depends on this being non-null.
            if (Canvas == null)
            {
                Canvas = GetComponent<Canvas>();
                if (Canvas == null)
                    Canvas = gameObject.AddComponent<Canvas>();
            }

            if (RayCaster == null)
            {
                RayCaster = GetComponent<GraphicRaycaster>();
                if (RayCaster == null)
                    RayCaster = gameObject.AddComponent<GraphicRaycaster>();
            }

            gameObject.SetActive(true);

            var socketOptions = new SocketOptions();
            // Prevent auto-connection.
            socketOptions.AutoConnect = false;
            // Disable reconnection attempts
            socketOptions.Reconnection = false;

            // Group url and path
            var sb = new StringBuilder();
            // The socket URL is the server address from GameMain followed by "/socket.io/", the
            // path the Socket.IO client connects to.
            sb.Append(ManagerMain.GameMain.GetSocketServerIP);
            sb.Append("/socket.io/");


            this.manager = new SocketManager(new Uri(sb.ToString()), socketOptions);
        }

        void Start()
        {
            // Sorting is overridden so this canvas draws on the main canvas's sorting layer at
            // order 0, and toys are then resorted against it.
            Canvas.overrideSorting = true;
            Canvas.sortingLayerID = CanvasControl.Instance.Canvas.sortingLayerID;
            Canvas.sortingOrder = 0;

            ToyPlaceManager.RefrershAll();
            ToyPlaceManager.Resort(Canvas);

            // Shows the player's current team on first display; later team changes call
            // SetTeamMembers again.
            SetTeamMembers(ManagerSave.Player.PlayerTeams.CurrentTeam.members);

            RoomSwitching = false;

            UIHelper.SetActive(LeftRoom, true);
            UIHelper.SetActive(RightRoom, true);

            RefreshAlbumNew();
            RaidEventEntryUi.Refresh();

            // Skipped inside GetWhoComing until the MainPart2 tutorial is finished.
            GetWhoComing();
        }

        /// <summary>
        /// 這裡用來比對寶寶是否是 換隊 / 加上Index
        /// </summary>
        /// <param name="inTeam"></param>
        public void SetTeamMembers(List<int> inTeam)
        {
            // Records the DataID at each index of the team shown before the change, so each slot
            // can be compared with the new team.
            List<int> original = new List<int>();
            if (TeamMembers.Members != null)
            {
                for (int i = 0; i < TeamMembers.Members.Count; i++)
                {
                    PetInBase Member = TeamMembers.Members[i];
                    int id = Member.Character.DataID;
                    original.Add(id);
                }
            }

            List<unitCharacter> target = new List<unitCharacter>();
            for (int i=0;i< inTeam.Count;i++)
            {
                unitCharacter Member = ManagerSave.Player.FindCharacter(inTeam[i]);
                // Team IDs that do not resolve to a character, or that resolve to DataID 0, are
                // dropped, so the new list can be shorter than inTeam.
                if (Member != null && Member.DataID != 0)
                {
                    target.Add(Member);
                }
            }

            TeamMembers.SetTeamMembers(target);

            for (int i=0;i< TeamMembers.Members.Count;i++)
            {
                PetInBase Member = TeamMembers.Members[i];
                var id = Member.Character.DataID;
                // Only a slot whose character changed is moved back to the default position.
                // Example: old IDs [5,7], new [5,9,3]: index 1 changed and is reset, index 0 keeps
                // its place, and index 2 is past the old list so it stays where SetTeamMembers put
                // it.
                if (original.Count > i && original[i]!= id)
                {
                    Member.SetPosition(TeamMembers.DefaultPosition);
                }
            }
        }

        //  -------------------------------------------------------------
        
        public void ShowInteractiveRoom(EBaseRoom inRoom)
        {
            // Asking for the left room changes nothing; only the right room turns on scrolling,
            // the album button and the right room object.
            if (inRoom == EBaseRoom.Left)
                return;
            UIHelper.SetEnable(Scorll, true);
            UIHelper.SetEnable(ScrollRect, true);
            UIHelper.SetInteractable(AlbumButton, true);

            UIHelper.SetActive(RightRoom, true);
            Room = inRoom;
        }

        /// <summary>
        /// Runs when the scroll snap finishes: the dock is shown for the target room, and only then
        /// do Room and RoomSwitching change.
        /// </summary>
        public void OnLearpComplete()
        {
            DockPanel dockPanel = CanvasControl.Instance.FindPanel<DockPanel>();
            if (dockPanel != null)
            {
                dockPanel.ShowDock(ToRoom);
            }
            
            Room = ToRoom;
            RoomSwitching = false;

            // Tells the tutorial system which room is now visible; the interactive tutorial starts
            // only for the right room and only after MainPart2 is finished.
            var eventName = Room == EBaseRoom.Right ? "TutorialRightRoomShow" : "TutorialLeftRoomShow";
            FrameworkManager.Instance.SendMessage(eventName);

            var tutorial = FrameworkManager.GetFramework<TutorialManager>();
            if (tutorial.IsTutorialFinished(E_TutorialFlag.MainPart2) && Room == EBaseRoom.Right)
            {
                tutorial.StartTutorial(E_TutorialFlag.Interactive);
            }
        }

        public void OnRelease(int inPage)
        {
            // The page index is cast straight to EBaseRoom, so page 0 is Left and page 1 is Right
            // by the enum's declaration order.
            ToRoom = (MainGameBasePanel.EBaseRoom)inPage;
        }

        public void OnDrageStart()
        {
            DockPanel dockPanel = CanvasControl.Instance.FindPanel<DockPanel>();
            if(dockPanel != null)
            {
                dockPanel.HideDock();
            }
            // Stays true from the start of a drag until OnLearpComplete clears it.
            RoomSwitching = true;
        }

        public void OnDragEnd()
        {
        }

        public void OnButtonCapsuleToyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Every locked button follows the same steps: play the sound, check the system lock,
            // show the lock message and stop, or else open the panel from its prefab path.
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.Gacha))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            var panelRef = CanvasControl.Instance.ShowPanel<GashaponPanel>("UGuiPrefabs/GashaponPanel");
            panelRef.Refresh();
        }

        public void OnButtonEquipReformClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // This button and the store button have no lock check here; the helper opens the
            // panel.
            SystemSwitchHelper.ShowEquipReformPanel();
        }

        public void OnButtonRecipeClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.RecipeItem))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            CanvasControl.Instance.ShowPanel<RecipesPanel>("UGuiPrefabs/RecipesPanel");
        }

        public void OnButtonMixClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.MixItem))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            var panelRef = CanvasControl.Instance.ShowPanel<MixItemPanel>("UGuiPrefabs/MixItemPanel");
            // Refresh is called only if ShowPanel returned a panel.
            if (panelRef != null)
            {
                panelRef.Refresh();
            }
        }

        public void OnButtonBoardClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // The board button opens no panel; it only shows the working message.
            MessageBoxHelper.ShowWorking();
        }

        public void OnButtonBaseEventClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ActivityQuest))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            var panelRef = CanvasControl.Instance.ShowPanel<BaseEventPanel>("UGuiPrefabs/BaseEventPanel");
            panelRef.Refresh();
        }

        public void OnButtonQuestClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.MainQuest))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            var panelRef = CanvasControl.Instance.ShowPanel<BattleMenuNewPanel>("UGuiPrefabs/BattleMenuNewPanel");
            panelRef.Refresh();
        }
        public void OnButtonStoreClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.Character);
        }
        public void OnButtonAdentureClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.TunTownMap))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            var panelRef = CanvasControl.Instance.ShowPanel<MapPanel>("UGuiPrefabs/MapPanel");
            panelRef.Refresh();
        }

        public void OnButtonToRightRoomClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Page index 1 is the right room; the room itself changes through the scroll
            // callbacks, not here.
            Scorll.SnapToIndex(1);
        }

        public void OnButtonToLeftRoomClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Scorll.SnapToIndex(0);
        }

        public void OnButtonAlbumClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.Album))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }

            var panelRef = CanvasControl.Instance.ShowPanel<AlbumPanel>("UGuiPrefabs/AlbumPanel");
            if (panelRef != null)
            {
                // Page 3 follows the index list written in RefreshAlbumNew.
                panelRef.SetDefaultPage(3);
            }
        }

        void Update()
        {
            // The ticket check waits SyncTimeGap seconds only while bCanSyncServer is false. Since
            // the flag is set back to true below, it runs every frame unless other code clears it
            // again. Example: with the flag false and the gap at 60, frames add deltaTime until
            // ftimestamp reaches 60, and then the check runs.
            if (bCanSyncServer == false && ftimestamp < SyncTimeGap)
            {
                ftimestamp += Time.deltaTime;
                return;
            }
            bCanSyncServer = true;
            ftimestamp = 0f;

            OnTicketRenew();
        }

        public void RefreshAlbumNew()
        {
            // The count starts again from zero on each call, so calling this again does not add to
            // the old total.
            AlbumNewCount = 0;

            var list = ManagerData.GameData.GetAlbumList();

            //0:英雄 1:寶寶 2:反派 3:圖鑑 4:遺跡

            //以英雄而言，有沒拿到獎勵，已解鎖但沒領。（特別因為我們只能選取每個狩獵團隊當中的一個英雄。所以只能判斷最近點進去的那個英雄屬不屬於那個小隊）
            var heroAlbumList = list.Where(x => x.ID != 0).ToList();
            // Counts entries with a nonzero ID that the album helper reports as complete with a
            // prize still to collect.
            for (int i = 0; i < heroAlbumList.Count; i++)
            {
                baseAlbumTeam teamData = heroAlbumList[i];

                if (ZalviMex.AlbumHelper.IsCompleteAndMayGetPrize(teamData))
                    AlbumNewCount++;
            }

            // The badge is hidden at zero, and its text always shows the count.
            UIHelper.SetActive(NewNotifyImage, AlbumNewCount > 0);
            UIHelper.SetText(NewNotifyText, AlbumNewCount.ToString());
        }

        public int AlbumNewCount { get; protected set; }

        #region Socket

        public void OnSocketButtonClicked()
        {
            // Toggles the connection: closes it if an open was requested, otherwise registers
            // handlers and opens.
            if (bSocketConnected)
            {
                manager.Close();
                bSocketConnected = false;
            }
            else
            {
                SocketOpen();
            }
        }

        void SocketOpen()
        {
            // Handlers are registered before Open so no Connect or cmd event can arrive without a
            // listener.
            manager.Socket.On(SocketIOEventTypes.Connect, this.OnServerConnect);
            manager.Socket.On(SocketIOEventTypes.Disconnect, this.OnServerDisconnect);
            manager.Socket.On(SocketIOEventTypes.Error, this.OnError);
            manager.Socket.On("reconnect", this.OnReconnect);
            manager.Socket.On("reconnecting", this.OnReconnecting);
            manager.Socket.On("reconnect_attempt", this.OnReconnectAttempt);
            manager.Socket.On("reconnect_failed", this.OnReconnectFailed);
            manager.Socket.On("cmd", this.OnCommandMessage);

            // Start connecting to the server
            manager.Open();
            bSocketConnected = true;
        }

        //輸入聊天文字
        //客户请求体： {"fun":"loudlyPublic","args":{"message":文字消息}}
        public void SendChatMessage()
        {
            // Without a requested connection the input box is never shown and nothing is sent.
            if (bSocketConnected)
            {
                MessageBox.ShowInputMessage("聊天訊息", "請輸入聊天訊息", (string result) =>
                {
                    // Null or empty input from the box is dropped without sending.
                    if (string.IsNullOrEmpty(result))
                        return;

                    Dictionary<string, object> rootNode = new Dictionary<string, object>();
                    rootNode.Add("fun", "loudlyPublic");

                    Dictionary<string, object> playerNode = new Dictionary<string, object>();
                    playerNode.Add("message", result);
                    rootNode.Add("args", playerNode);

                    // Send the message to the server
                    manager.Socket.Emit("cmd", SendMessageCallback, rootNode);

                }, string.Empty);
            }
        }

        /// <summary>
        /// Acknowledgement for the chat emit; it only logs.
        /// </summary>
        void SendMessageCallback(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("ChatMessageCallback !! ");
        }


        void OnCommandMessage(Socket socket, Packet packet, params object[] args)
        {
            // The first argument of a cmd event is read as a key/value dictionary.
            Dictionary<string, object> recvObj = args[0] as Dictionary<string, object>;

            // Only messages whose fun is player_broadcast are shown to the player through the
            // remind UI; any other command is only logged.
            if (recvObj.ContainsKey("fun") && recvObj["fun"].Equals("player_broadcast"))
            {
                Chocoremind.ShowRemind(recvObj["message"].ToString());
                Debug.Log("player_broadcast : " + recvObj["message"]);
            }
            else
            {
                Debug.Log("OnCommandMessage : " + recvObj.ToString());
            }
        }

        void OnServerConnect(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Connected");
        }

        void OnServerDisconnect(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Disconnected");
        }

        void OnError(Socket socket, Packet packet, params object[] args)
        {
            // Errors with no arguments only log the packet payload; otherwise the first argument
            // is read as a Socket.IO Error and logged by its code.
            if (args == null)
            {
                Debug.LogWarning(packet.Payload);
                return;
            }

            Error error = args[0] as Error;
            switch (error.Code)
            {
                case SocketIOErrors.User:
                    Debug.LogWarning("Exception in an event handler!");
                    break;
                case SocketIOErrors.Internal:
                    Debug.LogWarning("Internal error!");
                    break;
                default:
                    Debug.LogWarning("server error!");
                    break;
            }
        }

        void OnReconnect(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Reconnected");
        }

        void OnReconnecting(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Reconnecting");
        }

        void OnReconnectAttempt(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("ReconnectAttempt");
        }

        void OnReconnectFailed(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("ReconnectFailed");
        }

        void OnWebSocketOpen(WebSocket webSocket)
        {
            Debug.Log("websocket open!!!!");

        }

        #endregion

        // -------------------------------------- Toys -------------------------------------- 
        public void OnTicketRenew()
        {
            // Until the MainPart2 tutorial is finished, the free gacha badge is forced off.
            var tutorial = FrameworkManager.GetFramework<TutorialManager>();

            if (tutorial.IsTutorialFinished(E_TutorialFlag.MainPart2) == false)
            {
                UIHelper.SetActive(FreeGachaNotify, false);
                return;
            }

            List<baseLottery> list = ManagerData.GameData.GetRealGacha();

            bool hasGacha = false;
            foreach (var lottery in list)
            {
                // A lottery counts only if it is enabled, has a ticket ID above 0 and the client
                // holds at least one of that ticket; the loop stops at the first match.
                if (lottery.Enable && lottery.TicketId > 0 && TicketUI.ClientTicketCount(lottery.TicketId) > 0)
                {
                    hasGacha = true;
                    break;
                }
            }

            UIHelper.SetActive(FreeGachaNotify, hasGacha);
        }

        //  -------------------------------------------------------------

        public Canvas Canvas { get; protected set; }
        /// <summary>
        /// Found or added in Awake, so never null once Awake has run.
        /// </summary>
        public GraphicRaycaster RayCaster { get; protected set; }

        public enum EBaseRoom { Left, Right }

        /// <summary>
        /// Room the scroll is heading to, set by OnRelease; Room takes this value only in
        /// OnLearpComplete or ShowInteractiveRoom.
        /// </summary>
        public EBaseRoom ToRoom { get; protected set; }
        public EBaseRoom Room { get; protected set; }
        public bool RoomSwitching { get; protected set; }

        /// <summary>
        /// ID of the current visitor from the server; cleared before each request and left empty if
        /// the reply has no visit id.
        /// </summary>
        public string FriendComingId { get; protected set; }

        #region WhoComing

        void GetWhoComing()
        {
            var tutorial = FrameworkManager.GetFramework<TutorialManager>();

            if (tutorial.IsTutorialFinished(E_TutorialFlag.MainPart2) == false)
            {
                return;
            }

            // Cleared before the request, so a failed or empty reply leaves no old visitor ID.
            FriendComingId = string.Empty;
            ManagerConnect.Friend.WhoComing(_value =>
            {
                string localize = LocalizeManager.Instance.GetMessage("EventObj_Error");

                // Replies that fail the server check stop here after the check's own handling with
                // the localized error text.
                if (ManagerInfo.ServerCallbackCheck(localize, _value) == false)
                    return;

                if (_value["visit"]["id"] != null)
                {
                    FriendComingId = _value["visit"]["id"].str;

                    // A visitor with flag 0 is added every time; any other visitor is added only
                    // if its ID is not yet in the cached list for this period. Either way the ID
                    // is then cached.
                    if (_value["visit"]["flag"].IntNum == 0 || IsPlayerIdCahce(strWhoComingPref, FriendComingId) == false)
                    {
                        this.TeamMembers.AddFriendMember(
                            _value["visit"]["leader"].IntNum,
                            _value["visit"]["name"].str,
                            _value["visit"]["flag"].IntNum == 0,
                            _value.GetIntValue("visit", "cosplay"));//參數三的意思是這個訪問不加入隊伍

                        SetPlayerIdCahce(strWhoComingPref, FriendComingId);
                    }
                }
            });
        }

        /// <summary>
        /// 判斷玩家是否已經拜訪過 這個place
        /// </summary>
        /// <param name="inKey">訪問的Key值</param>
        /// <param name="inID">拜訪人的ID</param>
        /// <returns></returns>
        public bool IsPlayerIdCahce(string inKey, string inID)
        {
            // The list may come back newly created if the stored one had expired, and then it has
            // no list field and the answer is false.
            JSONObject list = GetPlayerIdCahceList(inKey);
            if (list.HasField("list"))
            {
                JSONObject idlist = list["list"];
                // Linear search by exact string match over the stored IDs.
                for (int i = 0; i < idlist.Count; i++)
                {
                    if (idlist[i].str.Equals(inID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 把拜訪過的玩家 加入記憶體
        /// </summary>
        /// <param name="inKey">訪問的Key值</param>
        /// <param name="inID">拜訪人的ID</param>
        public void SetPlayerIdCahce(string inKey, string inID)
        {
            // Builds the whole ID list again, then writes it back, so the stored record is
            // {"time": expiry, "list": [ids]}.
            List<string> idlist = new List<string>();

            JSONObject list = GetPlayerIdCahceList(inKey);
            if (list.HasField("list"))
            {
                JSONObject oldlist = list["list"];
                for (int i = 0; i < oldlist.Count; i++)
                {
                    idlist.Add(oldlist[i].str);
                }
                // When an old list exists, a new object keeping only the expiry time replaces it,
                // so adding the list field below does not duplicate it.
                JSONObject renewed = new JSONObject();
                renewed.AddField("time", list["time"].str);
                list = renewed;
            }
            // Duplicates are not added, so saving the same visitor twice leaves one entry.
            if (!idlist.Contains(inID))
            {
                idlist.Add(inID);
            }

            JSONObject newlist = new JSONObject(JSONObject.Type.ARRAY);
            foreach (string id in idlist)
            {
                newlist.Add(id);
            }
            list.AddField("list", newlist);

            // This is the only place the record is written; GetPlayerIdCahceList never saves.
            PlayerPrefs.SetString(inKey, list.ToString());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 取得登入時 已經造訪過玩家的名單 inKey是維持登入的時間
        /// </summary>
        /// <param name="inKey">拜訪記錄的Key值</param>
        /// <returns></returns>
        public JSONObject GetPlayerIdCahceList(string inKey)
        {
            if (PlayerPrefs.HasKey(inKey))
            {
                string jsonstr = PlayerPrefs.GetString(inKey);

                var jo = new JSONObject(jsonstr, -2, false, false);
                // Stored time minus now gives seconds remaining; a positive difference means the
                // expiry has passed. Example: expiry two hours ahead gives about −7200, so the
                // stored list is returned unchanged.
                double time = DateTimeHelper.DateTimeNow.Subtract(DateTimeHelper.GetDateTime(jo["time"].str)).TotalSeconds;
                if (time > 0)
                {
                    // An expired record is deleted, and a new empty one with a fresh expiry is
                    // built below.
                    PlayerPrefs.DeleteKey(inKey);
                }
                else
                {
                    return jo;
                }
            }
            JSONObject list = new JSONObject();
            // A new record expires one day after the date from GetUtcDate, written in the same
            // format that GetDateTime reads back above.
            DateTime dt = DateTimeHelper.GetDateTime(DateTimeHelper.GetUtcDate());
            string time1 = dt.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss");
            list.AddField("time", time1);

            return list;
        }

        #endregion

        #region chocoRemind

        WebSocket websocket;

        #endregion
    }
}
