/*
 * Shows a friend's room during a visit. ShowPanel takes the server's visit JSON and fills the
 * interaction counters, toy spots, decorations and team pets, then runs an enter transition on a
 * shared LoadingPanel. SetNextFriend picks the previous and next friends with wraparound; the
 * arrow buttons call FriendVisit for one of them and pass the reply back into ShowPanel, so the
 * same panel redraws in place. Event buttons are set up only when the friend's IsShiny is 0;
 * clicking one calls FriendShiny, marks the friend locally and shows any reward. Sorting orders
 * are chained: dock panel + 1 for this panel, + 1 for TeamMembers, and TeamMembers start + 5 for
 * loading, reward and friend-list panels.
 */
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class FriendPetRoomPanel : BaseUiPanel
    {
        /// <summary>
        /// Resource path used to load this panel's prefab.
        /// </summary>
        public const string Name = "UGuiPrefabs/FriendPetRoomPanel";

        [Header("Interactive")]
        public CountNumberUI CountAwardUi; //剩餘獎勵獲 獲得次數
        public CountNumberUI CountFeedUi;  //剩餘餵食獲得次數
        public TimerUI FeedTimerUi;        //下次找誰吃時間
        public Text FriendName;

        public TeamMembers TeamMembers;
        public DecorationManager DecorationManager;
        public Image PrefabPlaceHolder;
        public GridLayoutGroup ToyPlaceRoot;
        public GameObject ButtonEventListRoot;
        public Button PrefabButtonEvent;
        /// <summary>
        /// Rebuilt from PrefabButtonEvent: ShowPanel asks for 0 buttons and SetEventButton for 1.
        /// </summary>
        public List<Button> ButtonEventList;
        /// <summary>
        /// Upper bounds of the random local position in SetEventButton; the int Random.Range
        /// excludes them.
        /// </summary>
        public int RandomPosX;
        public int RandomPosY;

        public Image ImageNextHeader;
        public Image ImagePreHeader;

        public Image ImageNextHeaderBg;
        public Image ImagePreHeaderBg;

        public Text TextNextName;
        public Text TextPreName;

        public PetInBase CurChatPet;

        /// <summary>
        /// Id of the friend whose room is shown; set in ShowPanel and read by the shiny request and
        /// ShowChat.
        /// </summary>
        public string VisitFriendId { get; private set; }

        /// <summary>
        /// Neighbours in the friend list, filled by SetNextFriend for the arrow buttons.
        /// </summary>
        private GeneralFriendInfo.FriendInfoData NextFriend;
        private GeneralFriendInfo.FriendInfoData PreFriend;

        private LoadingPanel LoadingPanel;
        private List<Image> _toyPlaceHolders;
        /// <summary>
        /// Transition with every loading visual off; its OnTransitionEnterDone is switched per
        /// visit in ShowPanel.
        /// </summary>
        private LoadingParam PetLoadingParam = new LoadingParam()
        {
            Transition = ETransition.EnterScene,
            ShowLoading = false,
            ShowLoadingAni = false,
            ShowTips = false,
            ShowLoadingBar = false,
            ShowBackground = false
        };

        /// <summary>
        /// 目前存放的地點有客廳
        /// </summary>
        public List<Image> ToyPlaceHolders
        {
            // Built once on first access with 4 placeholders named after the prefab plus an index;
            // a prefab named "Toy" gives "Toy_0" to "Toy_3". RefreshToyPlace later renames them.
            get
            {
                if (_toyPlaceHolders != null)
                {
                    return _toyPlaceHolders;
                }

                // Four slots, so a toy's "index" in the JSON has to be 0 to 3.
                _toyPlaceHolders = ToyPlaceRoot.gameObject.GetComponentsInChildren<Image>(PrefabPlaceHolder, 4);
                //玩偶放置處的名稱
                string prefabName = PrefabPlaceHolder.name;
                for (int i = 0; i < _toyPlaceHolders.Count; i++)
                {
                    _toyPlaceHolders[i].name = prefabName + "_" + i;
                }
                return _toyPlaceHolders;
            }
        }

        public bool Active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public void ShowPanel(JSONObject inJson, string inFriendId, string inName, int inShiny)
        {
            // The loading panel is fetched once and reused on later visits.
            if(LoadingPanel==null)
                LoadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");

            // Cleared so only a pet chosen by RefreshTeamMembers for this visit is kept.
            CurChatPet = null;
            VisitFriendId = inFriendId;
            SetNextFriend();

            // Event buttons are removed first; they come back only through SetEventButton after
            // the transition.
            ButtonEventList = ButtonEventListRoot.GetComponentsInChildren<Button>(PrefabButtonEvent, 0);

            var roomPanel = CanvasControl.Instance.FindPanel<DockPanel>();
            // Placed right after the main base panel in the hierarchy and drawn one order above
            // the dock panel.
            transform.SetSiblingIndex(MainGameBasePanel.Instance.transform.GetSiblingIndex() + 1);
            PanelCanvas.sortingOrder = roomPanel.PanelCanvas.sortingOrder + 1;
            TeamMembers.SortOrderStart = GetComponent<Canvas>().sortingOrder + 1;
            // The loading panel is drawn 5 orders above the start of the team members.
            LoadingPanel.PanelCanvas.sortingOrder = TeamMembers.SortOrderStart + 5;

            RefreshInteractiveCount(false);     //更新交流元件
            RefreshToyPlace(inJson["toy"]);     //更新玩偶
            RefreshRoomPart(inJson["applydecorations"]);//更新室內裝潢物件
            RefreshTeamMembers(inJson["character"]);    //隊員
            CanvasControl.Instance.ResortingPanel();

            UIHelper.SetText(FriendName, string.Format(LocalizeManager.Instance.GetMessage("FriendVisit_FriendName"), inName));
            // Friends with IsShiny 0 get SetEventButton when the enter transition finishes;
            // otherwise it is removed, so no event button appears. The assignment replaces any
            // other handlers.
            if (inShiny == 0)
                PetLoadingParam.OnTransitionEnterDone = SetEventButton;
            else
                PetLoadingParam.OnTransitionEnterDone -= SetEventButton;

            LoadingPanel.Refresh(PetLoadingParam);

            if(CurChatPet!=null)
            {
                CurChatPet.ReceiveExitChat();
            }

            //音效
            UIAudioHelper.Play(eAudioType.ChangeScene);
        }

        /// <summary>
        /// Left empty; SetEventButton sorts the particle renderers itself.
        /// </summary>
        protected override void ParticleRendererResort() { }

        public void SetEventButton()
        {
            ButtonEventList = ButtonEventListRoot.GetComponentsInChildren<Button>(PrefabButtonEvent, 1);
            foreach (var item in ButtonEventList)
            {
                // Each button needs a ParticleSystem with a Renderer among its children; that
                // renderer is sorted at the team members' start order.
                var renderer = item.GetComponentInChildren<ParticleSystem>().GetComponent<Renderer>();
                CanvasControl.ParticleRendererResort(
                    renderer.gameObject,
                    CanvasControl.Instance.gameObject.layer,
                    CanvasControl.Instance.Canvas.sortingLayerName,
                    TeamMembers.SortOrderStart);
                // Random spot with x in [0, RandomPosX) and y in [0, RandomPosY); with 300 and
                // 200, x runs from 0 to 299.
                item.transform.localPosition = new Vector2(UnityEngine.Random.Range(0, RandomPosX),
                                                            UnityEngine.Random.Range(0, RandomPosY));
            }
        }

        private void SetNextFriend()
        {
            string label = LocalizeManager.Instance.GetMessage("FriendVisit_FriendName");
            List<GeneralFriendInfo.FriendInfoData> friends = ManagerSave.Player.GetPlayerFriends();

            // Wraparound: for friends A, B, C while visiting C (index 2), next is index 0 (A) and
            // previous is B. An id that is not found (-1) gives friends[0] and the last friend.
            int index = friends.FindIndex(x => x.PlayerID == VisitFriendId);

            NextFriend = friends[(index + 1 >= friends.Count) ? 0 : index + 1];
            PreFriend = friends[(index - 1 < 0) ? friends.Count - 1 : index - 1];

            ManagerBundle.GameBundle.GetSpriteAsync(NextFriend.Charactor.Info.IconID, E_BundleKind.Icon_Characters, ImageNextHeader, true);
            ManagerBundle.GameBundle.GetSpriteAsync(PreFriend.Charactor.Info.IconID, E_BundleKind.Icon_Characters, ImagePreHeader, true);

            // Both texts are joined, and the friend's name fills the placeholders through
            // string.Format.
            string text = LocalizeManager.Instance.GetMessage("GameQuestHintPanel_GoToMission") + "\n" + label;
            UIHelper.SetText(TextNextName, string.Format(text, NextFriend.PlayerName));
            UIHelper.SetText(TextPreName, string.Format(text, PreFriend.PlayerName));

            // One friend: both backgrounds hidden. Two: next and previous are the same other
            // friend, so only the previous one shows. Three or more: both show.
            if (friends.Count == 1)
            {
                UIHelper.SetActive(ImageNextHeaderBg, false);
                UIHelper.SetActive(ImagePreHeaderBg, false);
            }
            else if (friends.Count == 2)
            {
                UIHelper.SetActive(ImageNextHeaderBg, false);
                UIHelper.SetActive(ImagePreHeaderBg, true);
            }
            else
            {
                UIHelper.SetActive(ImageNextHeaderBg, true);
                UIHelper.SetActive(ImagePreHeaderBg, true);
            }
        }

        public void OnButtonNextFriendClicked(bool isNext)
        {
            if(CurChatPet!=null)
            {
                CurChatPet.ReceiveExitChat();
            }
            // The current chat pet is told to exit before the neighbour's room is requested.
            SendFriendListRequestToServer(isNext ? NextFriend : PreFriend);
        }

        /// <summary>
        /// Requests a visit to the given friend; on success it plays the leave transition and
        /// reruns ShowPanel with the reply and the friend's stored IsShiny.
        /// </summary>
        public void SendFriendListRequestToServer(GeneralFriendInfo.FriendInfoData inData)
        {
            ManagerConnect.Friend.FriendVisit(inData.PlayerID,
                                                delegate(JSONObject _value)
                                                {
                                                    string msg = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                                    if (!ManagerInfo.ServerCallbackCheck(msg, _value))
                                                    {
                                                        return;
                                                    }

                                                    var loading = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
                                                    loading.Refresh(LoadingParam.LeaveSceneParam);

                                                    ShowPanel(_value, inData.PlayerID, inData.PlayerName, inData.IsShiny);
                                                });
        }

        public void OnButtonEventClicked(Button inButton)
        {
            // Hidden at once so it can't be clicked again while the request is pending.
            UIHelper.SetActive(inButton, false);
            ManagerConnect.Friend.FriendShiny(VisitFriendId,
                (callback) =>
                {
                    GeneralFriendInfo.FriendInfoData data = ManagerSave.Player.GetFriend(VisitFriendId);
                    if (data != null)
                    {
                        // Marks the saved friend, so later visits through the arrows pass IsShiny
                        // 1 and skip the event button.
                        data.IsShiny = 1;
                    }

                    //獲得的獎勵
                    if (callback.HasField("reward"))
                    {
                        RewardData reward = Util.JsonHelper.JSONObjectToObject<RewardData>(callback["reward"]);

                        if (reward != null)
                        {
                            RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                            if (panel != null)
                            {
                                // The reward panel is drawn above the team members, like the
                                // loading panel.
                                panel.PanelCanvas.sortingOrder = TeamMembers.SortOrderStart + 5;
                                panel.Refresh(reward);
                            }

                            // Applies the reward to the saved player data, logged with action
                            // "FriendShiny".
                            ManagerSave.Player.UpdateReward(callback["reward"], new LogParam()
                            {
                                Event = string.Empty,
                                Action = "FriendShiny",
                                Label = string.Empty,
                                Value = 0
                            });
                        }
                    }
                });
        }

        /// <summary>
        /// 更新玩偶室資訊
        /// </summary>
        /// <param name="inToyJson"></param>
        public void RefreshToyPlace(JSONObject inToyJson)
        {
            // All slots are hidden first, so slots missing from the JSON stay hidden; a null or
            // empty array leaves every slot hidden.
            for (int count = 0; count < ToyPlaceHolders.Count; count++)
            {
                UIHelper.SetActive(ToyPlaceHolders[count], false);
            }
            
            if (inToyJson == null || inToyJson.Count <= 0)
                return;

            for (int i = 0; i < inToyJson.Count; i++)
            {
                JSONObject temp = inToyJson[i];

                int placeIndex = temp["index"].IntNum;
                int toyId = temp["id"].IntNum;

                // placeIndex selects one of the four slots.
                Image imageToy = ToyPlaceHolders[placeIndex];
                unitShopItem toyInfo = new unitShopItem();
                toyInfo.SetInfo(toyId);

                UIHelper.SetActive(imageToy, true);

                // The image name records which picture it holds; a new sprite loads only when the
                // picture id changes. The name is set right after the request, before the sprite
                // arrives.
                if (imageToy.name != toyInfo.Info.PlacePictureId)
                {
                    ManagerBundle.GameBundle.GetSpriteAsync(
                        toyInfo.Info.PlacePictureId,
                        E_BundleKind.ShopItems,
                        delegate(Sprite inSprite)
                        {
                            // Checked because the image may be destroyed before the async load
                            // returns.
                            if (imageToy != null)
                            {
                                imageToy.sprite = inSprite;
                                imageToy.SetNativeSize();
                            }
                        });

                    imageToy.name = toyInfo.Info.PlacePictureId;
                }
            }
        }

        /// <summary>
        /// 更新房間組件
        /// </summary>
        /// <param name="inPartJson"></param>
        public void RefreshRoomPart(JSONObject inPartJson)
        {
            for (int i = 0; i < inPartJson.Count; i++)
            {
                // Each entry is a decoration id passed to DecorationManager.Show.
                DecorationManager.Show(inPartJson[i].IntNum);
            }
        }

        /// <summary>
        /// 更新隊員資訊
        /// </summary>
        /// <param name="inTeamJson"></param>
        public void RefreshTeamMembers(JSONObject inTeamJson)
        {
            // With no team data the current members are left as they are.
            if (inTeamJson == null)
                return;

            List<unitCharacter> _chars = new List<unitCharacter>();

            for (int i = 0; i < inTeamJson.Count; i++)
            {
                unitCharacter _char = new unitCharacter();
                // CosplayId is set after SetData, so it takes the value from the JSON.
                _char.SetData(inTeamJson[i]["id"].IntNum);
                _char.CosplayId = inTeamJson[i]["cosplay"].IntNum;

                _chars.Add(_char);
            }

            TeamMembers.SetTeamMembers(_chars);

            List<PetInBase> mems = TeamMembers.TotalMembers;
            if (mems != null && mems.Count > 0)
            {
                // One member picked at random (the index runs from 0 to Count - 1) becomes the
                // chat pet; ShowChat runs by name 1 to 2 seconds later.
                PetInBase pet = mems[UnityEngine.Random.Range(0, mems.Count)];
                CurChatPet = pet;
                Invoke("ShowChat", UnityEngine.Random.Range(1f, 2f));
            }
        }

        public void OnButtonCloseClicked()
        {
            var loading = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
            // Plays the leave transition, then closes; AfterClose plays the enter transition.
            loading.Refresh(LoadingParam.LeaveSceneParam);

            //音效
            UIAudioHelper.Play(eAudioType.ChangeScene);

            ClosePanel();
        }

        public void OnButtonFriendsClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            var friendInfoPanel = CanvasControl.Instance.ShowPanel<FriendInfoPanel>("UGuiPrefabs/FriendInfoPanel");
            friendInfoPanel.SetDefaultPage((int)FriendInfoPanel.eFriendInfoPage.MyFriend);
            // The friend list opens on the my-friends page and is drawn above the team members.
            friendInfoPanel.AddSortOrder(TeamMembers.SortOrderStart + 5);
        }

        public override void AfterClose()
        {
            var loading = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
            loading.Refresh(LoadingParam.EnterSceneParam);
        }

        /// <summary>
        /// 刷新交流元件
        /// </summary>
        /// <param name="inUpdateCount">是否要用變化動畫</param>
        public void RefreshInteractiveCount(bool inUpdateCount = true)
        {
            var data = ManagerSave.Player.InteractiveData;

            // The feed timer shows only while feeding isn't available.
            UIHelper.SetActive(FeedTimerUi, !data.Feedable);
            // UpdateNumber is the animated path; ShowPanel passes false, so a new room shows its
            // numbers at once.
            if (inUpdateCount)
            {
                CountAwardUi.UpdateNumber(data.AwardCount);
                CountFeedUi.UpdateNumber(data.FeedCount);
            }
            else
            {
                CountAwardUi.SetNumber(data.AwardCount);
                CountFeedUi.SetNumber(data.FeedCount);
            }
        }

        private void ShowChat()
        {
            if (CurChatPet == null)
                return;

            // Each cached value of 1 adds 1 and each 2 adds 2; a total of exactly 3 ends here. For
            // example [1, 2] gives 3 and no chat, while [2] gives 2 and a chat is shown.
            int check = 0;
            JSONObject interactiveChat = PetInteractivePanel.GetFriendInteractiveCahceList();
            if (interactiveChat != null
                && interactiveChat[VisitFriendId] != null)
            {
                for (int c = 0; c < interactiveChat[VisitFriendId].Count; c++)
                {
                    if (interactiveChat[VisitFriendId][c].IntNum == 1)
                    {
                        check += 1;
                    }
                    if (interactiveChat[VisitFriendId][c].IntNum == 2)
                    {
                        check += 2;
                    }
                }
            }

            // 播完兩種對話就return
            if (check == 3)
                return;

            // Otherwise the chosen pet says a random hungry line.
            string message = CurChatPet.Character.GetRandomHungryChat();
            CurChatPet.PetChat.ShowChat(message);
        }
    }
}
