/*
 * Runs a pop-up panel for interacting with one pet. It hides the chosen pet in the scene, shows a
 * display-only copy of it above the panel, and offers feed, award, walk, chat and info controls.
 * ResetPet opens it for the player's own pet and ResetFriendPet for a pet in a friend's room; the
 * flag they set decides whether feed and award clicks become own-pet requests or a friend gift
 * request. Responses handled by OnInteractiveResponse play a buff animation with hearts, then
 * refresh the controls and show a floating friendship change. Friend actions already sent are
 * cached in PlayerPrefs as JSON with an expiry time, so repeats are refused locally.
 */
using DG.Tweening;
using System;
using System.Collections;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class PetInteractivePanel : BaseUiPanel
{
    /// <summary>
    /// Path string for this panel's prefab, in the same form this file passes to ShowPanel for
    /// other panels.
    /// </summary>
    public const string Name = "UGuiPrefabs/PetInteractivePanel";

    #region Reference
    public Image ImageBg;
    public GameObject InteractiveUI;
    public Animator UIAnimator;
    public PetInBase SelectedPet;
    /// <summary>
    /// Added to the pet's canvas-space y in ResetUiPosition, so the controls sit that far above the
    /// pet (or below, if negative).
    /// </summary>
    public float OffSetY;
    /// <summary>
    /// Raised on close, lowered when the open animation ends, and kept opposite to the controls by
    /// InteractiveUiShow and FriendInteractiveUiShow.
    /// </summary>
    public Image BlockMask;

    public PetChatUI ChatUi;
    public UGui.PetFeedUI FeedUi;
    public PetAwardUI AwardUi;
    public UGui.PetWalkUI WalkUi;
    public UGui.PetInfoUI InfoUi;

    public Canvas InfoCanvas;
    public ParticleSystem HeartEffect;
    public GameObject SfxHeart;
    public FloatTextCache FloatText;
    public Canvas FloatTextCanvas;

    /// <summary>
    /// PlayerPrefs key for the friend action cache JSON read and written by the two cache methods
    /// below.
    /// </summary>
    public static string strFriendInteractivePref = "FriendInteractive";
    #endregion

    /// <summary>
    /// Set while the award little game panel is open; OnAwardLittleGameReturn clears it.
    /// </summary>
    public ZalviMex.LittleGamePanel AwardLittleGame { get; protected set; }

    /// <summary>
    /// Null when no pet is selected, and callers such as AwardUi.Refresh receive that null as is.
    /// </summary>
    public unitCharacter Character
    {
        get
        {
            return SelectedPet != null ? SelectedPet.Character : null;
        }
    }


    /// <summary>
    /// How long ProcessShowChat keeps the chat bubble up before the controls come back.
    /// </summary>
    public float ShowChatSeconds;
    public GameObject ChatObject;

    private int _friendshipDiff;

    /// <summary>
    /// Copy of SelectedPet drawn on the panel; at most one exists, since each reset and each close
    /// destroys the previous copy first.
    /// </summary>
    private PetInBase _clonePet;

    #region ChatRegion
    public UnityEngine.UI.Text TextChat;
    #endregion


    /// <summary>
    /// Set by whichever reset method ran last; OnFeedClicked and OnAwardClicked branch on it.
    /// </summary>
    private bool InFriendPetRoom = false;


    #region Override
    /// <summary>
    /// Left empty; the heart effect's renderers are sorted in AddSortOrder instead.
    /// </summary>
    protected override void ParticleRendererResort()
    {
    }

    public override void OnBackButtonClicked()
    {
        OnCloseClicked();
    }
    #endregion

    /// <summary>
    /// Hands out consecutive sorting orders above inLastOrder, all on the panel canvas's layer:
    /// canvas, then clone, heart renderers and info canvas, each only if present. FloatTextCanvas
    /// reuses the last order without a new step. Example: 10 with everything present gives canvas
    /// 11, clone 12, hearts 13, info 14, float text 14, and returns 14.
    /// </summary>
    public override int AddSortOrder(int inLastOrder)
    {
        inLastOrder++;
        PanelCanvas.sortingOrder = inLastOrder;

        if (_clonePet != null)
        {
            inLastOrder++;
            _clonePet.MeshRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            _clonePet.MeshRenderer.sortingOrder = inLastOrder;
        }

        if (HeartEffect != null)
        {
            inLastOrder++;
            Renderer[] arMr = HeartEffect.gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer mr in arMr)
            {
                mr.sortingLayerID = PanelCanvas.sortingLayerID;
                mr.sortingOrder = inLastOrder;
            }
        }

        if (InfoCanvas != null)
        {
            inLastOrder++;
            InfoCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            InfoCanvas.sortingOrder = inLastOrder;
        }

        if (FloatTextCanvas != null)
        {
            FloatTextCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            FloatTextCanvas.sortingOrder = inLastOrder;
        }
      
        return inLastOrder;
    }

    #region Open Animation
    /// <summary>
    /// Opens the panel for a pet in a friend's room. Same copy setup as ResetPet, but only feed and
    /// award are shown, and each is refreshed with true if the cache lists it for the visited
    /// friend. The open animation runs even when inPet is null.
    /// </summary>
    public void ResetFriendPet(PetInBase inPet)
    {
        SelectedPet = inPet;
        if (SelectedPet != null)
        {
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ClickPet.ToString(), SelectedPet.Character.Name, 1);

            ResetUiPosition(SelectedPet.transform.position);

            // Team members stop wandering while the panel is open; OnCloseClicked turns wandering
            // back on after the close animation.
            TeamMembers.SetStopWander(true);

            if (_clonePet != null)
            {
                Destroy(_clonePet.gameObject);
                _clonePet = null;
            }

            _clonePet = Instantiate(SelectedPet);
            _clonePet.Wander.enabled = false;
            _clonePet.transform.SetParent(ImageBg.transform, false);
            _clonePet.transform.position = SelectedPet.transform.position;

            SourceLoader sourceLoader = _clonePet.GetComponent<SourceLoader>();
            if (sourceLoader != null)
            {
                sourceLoader.enabled = false;
            }

            // The copy starts with the same skin as the scene pet.
            _clonePet.Animation.initialSkinName = SelectedPet.Animation.initialSkinName;

            Button[] arButtons = _clonePet.GetComponentsInChildren<Button>();
            foreach (Button btn in arButtons)
            {
                btn.enabled = false;
            }

            _clonePet.ButtonPet.interactable = false;
            _clonePet.Animation.PlayAnim(E_Anim.Idle.ToString(), 1.0f, true);
            _clonePet.Wander.SetStopWander(true);
            _clonePet.gameObject.SetLayer(PanelCanvas.gameObject.layer);
            _clonePet.MeshRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            _clonePet.MeshRenderer.sortingOrder = PanelCanvas.sortingOrder + 1;
            _clonePet.Resort();

            // The scene pet stays hidden while its copy is shown; OnCloseClicked reactivates it.
            SelectedPet.gameObject.SetActive(false);

            PlayPetVoice();
        }

        // BlockMask stays up until DoOpen finishes; only then is the ready message sent.
        StartCoroutine(ProcessOpenAni(delegate ()
        {
            FrameworkManager.Instance.SendMessage("PetInteractivePanel_Ready");
            BlockMask.SetActive(false);
        }));

        FriendInteractiveUiShow(true);

        AwardUi.Refresh(Character, false);
        FeedUi.Refresh(false);

        FriendPetRoomPanel friendPetRoom = CanvasControl.Instance.FindPanel<FriendPetRoomPanel>();
        // Without a FriendPetRoomPanel the cache is looked up under the id "0".
        string FriendId = friendPetRoom == null ? "0" : friendPetRoom.VisitFriendId;

        JSONObject FriendData = GetFriendInteractiveCahceList();
        if (FriendData != null && FriendData[FriendId] != null)
        {
            for (int i = 0; i < FriendData[FriendId].Count; i++)
            {
                if (FriendData[FriendId][i].IntNum == (int)ZalviMex.NetworkData.EInteractiveAction.Feed)
                {
                    FeedUi.Refresh(true);
                }
                if (FriendData[FriendId][i].IntNum == (int)ZalviMex.NetworkData.EInteractiveAction.Award)
                {
                    AwardUi.Refresh(Character, true);
                }
            }
        }

        ChatShow = false;

        InFriendPetRoom = true;
    }

    /// <summary>
    /// Opens the panel for the player's own pet with all five controls, refreshing walk and info as
    /// well. Unlike ResetFriendPet, the loader is also searched for in children, and the copy's
    /// mood icon fades out over 0.5 seconds.
    /// </summary>
    public void ResetPet(PetInBase inPet)
    {
        SelectedPet = inPet;
        if (SelectedPet != null)
        {
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ClickPet.ToString(), SelectedPet.Character.Name, 1);

            ResetUiPosition(SelectedPet.transform.position);

            TeamMembers.SetStopWander(true);

            if (_clonePet != null)
            {
                Destroy(_clonePet.gameObject);
                _clonePet = null;
            }

            // Instantiate copies the whole pet, so wandering, the loader, every button and the pet
            // button are switched off to leave a copy that only shows and animates.
            _clonePet = Instantiate(SelectedPet);
            _clonePet.Wander.enabled = false;
            _clonePet.transform.SetParent(ImageBg.transform, false);
            _clonePet.transform.position = SelectedPet.transform.position;

            SourceLoader sourceLoader = _clonePet.GetComponentInChildren<SourceLoader>();
            if (sourceLoader != null)
            {
                sourceLoader.enabled = false;
            }

            _clonePet.Animation.initialSkinName = SelectedPet.Animation.initialSkinName;

            Button[] arButtons = _clonePet.GetComponentsInChildren<Button>();
            foreach (Button btn in arButtons)
            {
                btn.enabled = false;
            }

            _clonePet.ButtonPet.interactable = false;
            _clonePet.Animation.PlayAnim(E_Anim.Idle.ToString(), 1.0f, true);
            _clonePet.Wander.SetStopWander(true);
            // The copy moves to the panel's layer and draws one order above the panel canvas so it
            // shows over the background; AddSortOrder can later reassign this order.
            _clonePet.gameObject.SetLayer(PanelCanvas.gameObject.layer);
            _clonePet.MeshRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            _clonePet.MeshRenderer.sortingOrder = PanelCanvas.sortingOrder + 1;
            _clonePet.Resort();
            _clonePet.MoodIcon.GetComponent<Image>().DOFade(0, 0.5f);

            SelectedPet.gameObject.SetActive(false);

            PlayPetVoice();
        }

        StartCoroutine(ProcessOpenAni(delegate ()
        {
            FrameworkManager.Instance.SendMessage("PetInteractivePanel_Ready");
            BlockMask.SetActive(false);
        }));

        InteractiveUiShow(true);

        AwardUi.Refresh(Character, false);
        FeedUi.Refresh(false);
        WalkUi.Refresh();
        InfoUi.Refresh(Character);


        ChatShow = false;

        InFriendPetRoom = false;
    }
    
    /// <summary>
    /// Converts the pet's world position to canvas coordinates with the canvas camera, shifts it by
    /// OffSetY, and places the controls' pivot there so they follow the pet on screen.
    /// </summary>
    private void ResetUiPosition(Vector3 inPetWorldPos)
    {
        RectTransform rtUI = InteractiveUI.GetComponent<RectTransform>();

        Vector2 uiPos = CanvasControl.Instance.WorldToCanvasPoint(CanvasControl.Instance.Canvas.worldCamera, inPetWorldPos);
        uiPos.y += OffSetY;

        rtUI.SetPositionOfPivot(uiPos);
    }

    public override void AfterOpen()
    {
    }
    #endregion

    #region Close Animation
    /// <summary>
    /// BlockMask goes up first so nothing is clicked during closing. The scene pet is restored with
    /// refreshed mood and a random chat, and the copy is destroyed at once. Only after DoClose ends
    /// do team members wander again and the panel close.
    /// </summary>
    public void OnCloseClicked()
    {
        BlockMask.gameObject.SetActive(true);

        if (SelectedPet != null)
        {
            SelectedPet.RefreshMood();
            SelectedPet.gameObject.SetActive(true);
            SelectedPet.ShowChatRandom();
        }

        if (_clonePet != null)
        {
            Destroy(_clonePet.gameObject);
            _clonePet = null;
        }


        StartCoroutine(ProcessCloseAni(delegate ()
        {
            TeamMembers.SetStopWander(false);
            ClosePanel();
        }));
    }

    /// <summary>
    /// Plays the state and waits through AnimatorHelper until it ends, then runs the optional
    /// callback; ProcessCloseAni does the same with DoClose.
    /// </summary>
    IEnumerator ProcessOpenAni(System.Action inCallback)
    {
        UIAnimator.Play("DoOpen");

        yield return AnimatorHelper.WaitAnimationEnd(UIAnimator);

        if (inCallback != null)
        {
            inCallback();
        }
    }

    IEnumerator ProcessCloseAni(System.Action inCallback)
    {
        UIAnimator.Play("DoClose");

        yield return AnimatorHelper.WaitAnimationEnd(UIAnimator);

        if (inCallback != null)
        {
            inCallback();
        }
    }
    #endregion

    /// <summary>
    /// Example: +5 shows "+5" before the friendship text in green, -3 shows "-3" in red, and 0
    /// shows just "+" in green.
    /// </summary>
    private void ShowMoodDiff(int inDiff)
    {
        if (inDiff > 0)
        {
            FloatText.ShowText(string.Concat("+", inDiff, LocalizeManager.Instance.GetMessage("Character_Friendship")), ZalviMex.ColorSetting.Instance.GetTextColor("TextGreen"));
        }
        else if (inDiff < 0)
        {
            FloatText.ShowText(inDiff.ToString() + LocalizeManager.Instance.GetMessage("Character_Friendship"), ZalviMex.ColorSetting.Instance.GetTextColor("TextRed"));
        }
        else
        {
            FloatText.ShowText("+" + LocalizeManager.Instance.GetMessage("Character_Friendship"), ZalviMex.ColorSetting.Instance.GetTextColor("TextGreen"));
        }
    }

    #region Chat
    /// <summary>
    /// Ignored while a bubble is already up. StopAllCoroutines halts every coroutine on this panel,
    /// including a pending open, close or play sequence, before the new chat starts.
    /// </summary>
    public void OnChatClicked()
    {
        if (ChatShow)
        {
            return;
        }

        StopAllCoroutines();

        PlayPetVoice();

        StartCoroutine(ProcessShowChat());
    }
    #endregion

    #region Pet Interactive API

    /// <summary>
    /// Hides the controls and plays Buff for two seconds before refreshing. A non-null response
    /// restores all controls, shows the server's mood change, updates info and sends PetFeedDone
    /// after a feed. A null response, as after a friend gift, restores friend controls, shows a
    /// plain friendship text and re-marks feed and award from the cache. Dock and friend room
    /// counters refresh either way.
    /// </summary>
    private void OnInteractiveResponse(ZalviMex.NetworkData.ResponseInteractive inResponse = null)
    {
        InteractiveUiShow(false);

        // Looked up before the animation; the callback two seconds later uses this same reference.
        FriendPetRoomPanel friendPetRoom = CanvasControl.Instance.FindPanel<FriendPetRoomPanel>();

        Play(E_Anim.Buff.ToString(), 2.0f, delegate ()
        {
            FeedUi.Refresh(false);
            AwardUi.Refresh(Character, false);
            WalkUi.Refresh();

            if (inResponse != null)
            {
                InteractiveUiShow(true);
                ShowMoodDiff(inResponse.MoodDiff);

                SelectedPet.RefreshMood();

                InfoUi.UpdateInfo(inResponse);

                if (inResponse.Action == ZalviMex.NetworkData.EInteractiveAction.Feed)
                {
                    FrameworkManager.Instance.SendMessage("PetFeedDone");
                }
            }
            else
            {
                FriendInteractiveUiShow(true);
                ShowMoodDiff(0);

                if (friendPetRoom != null)
                {
                    string FriendId = friendPetRoom == null ? "0" : friendPetRoom.VisitFriendId;

                    JSONObject FriendData = GetFriendInteractiveCahceList();
                    if (FriendData != null && FriendData[FriendId] != null)
                    {
                        for (int i = 0; i < FriendData[FriendId].Count; i++)
                        {
                            if (FriendData[FriendId][i].IntNum == (int)ZalviMex.NetworkData.EInteractiveAction.Feed)
                            {
                                FeedUi.Refresh(true);
                            }
                            if (FriendData[FriendId][i].IntNum == (int)ZalviMex.NetworkData.EInteractiveAction.Award)
                            {
                                AwardUi.Refresh(Character, true);
                            }
                        }
                    }
                }
            }

            DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
            if (dock != null)
            {
                dock.RefreshInteractive(false);
            }

            if (friendPetRoom != null)
            {
                friendPetRoom.RefreshInteractiveCount(false);
            }
        });
    }

    /// <summary>
    /// The response goes to OnInteractiveResponse whether inResult is true or false.
    /// </summary>
    private void RequestInteractive(ZalviMex.NetworkData.EInteractiveAction inAction, int inScore = 0)
    {
        UIAudioHelper.Play(eAudioType.Enter);

        ManagerConnect.Character.RequestInteractive(inAction, Character, inScore, delegate (bool inResult, ZalviMex.NetworkData.ResponseInteractive inResponse)
        {
            OnInteractiveResponse(inResponse);
        });
    }

    /// <summary>
    /// Checks the cache first: an action already listed for the visited friend shows an error and
    /// sends nothing. Otherwise the gift request goes out, and its callback saves the next give
    /// time, updates the cache, and after the server check stores reset time and the remaining
    /// count.
    /// </summary>
    private void RequestFriendInteractive(ZalviMex.NetworkData.EInteractiveAction inAction)
    {
        FriendPetRoomPanel friendPetRoom = CanvasControl.Instance.FindPanel<FriendPetRoomPanel>();
        string FriendId = friendPetRoom == null ? "0" : friendPetRoom.VisitFriendId;

        JSONObject FriendData = GetFriendInteractiveCahceList();
        if (FriendData != null)
        {
            if (FriendData[FriendId] != null)
            {
                for (int i = 0; i < FriendData[FriendId].Count; i++)
                {
                    if ((int)(inAction) == FriendData[FriendId][i].IntNum)
                    {
                        MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("FriendVisit_OmiyageTitle"), LocalizeManager.Instance.GetMessage(inAction == ZalviMex.NetworkData.EInteractiveAction.Feed ? "FriendVisit_OmiyageFeedError" : "FriendVisit_OmiyageAwardError"), null);
                        return;
                    }
                }
            }
        }

        ManagerConnect.Friend.FriendOmiyage(FriendId, inAction, delegate (JSONObject _value)
        {
            //Save Player Gift Available Ref Time.
            if (_value.HasField("re_givetime"))
            {
                // This runs before ServerCallbackCheck, so the cache entry is written even when
                // that check returns false.
                ManagerSave.Player.PlayerFriendsGiftRefTime = _value["re_givetime"].str;
                SetFriendInteractiveCahceList(FriendId, inAction, ManagerSave.Player.PlayerFriendsGiftRefTime);
            }

            string sTittle = LocalizeManager.Instance.GetMessage("EventObj_Error");

            if (!ManagerInfo.ServerCallbackCheck(sTittle, _value))
                return;

            ManagerSave.Player.InteractiveData.SetResetTime(_value["retime"].str);

            // Only Feed and Award update a count; any other action leaves both counts as they
            // were.
            switch (inAction)
            {
                case ZalviMex.NetworkData.EInteractiveAction.Feed:
                    ManagerSave.Player.InteractiveData.FeedCount = _value["amount"].IntNum;
                    break;
                case ZalviMex.NetworkData.EInteractiveAction.Award:
                    ManagerSave.Player.InteractiveData.AwardCount = _value["amount"].IntNum;
                    break;
            }

            // With no reward field or an empty one, no panel opens and OnInteractiveResponse is
            // never called, so neither the buff animation nor the refreshes run.
            if (_value.HasField("reward") && _value["reward"].Count != 0)
            {
                ZalviMex.NetworkData.RewardData reward = ManagerSave.Player.UpdateReward(_value["reward"], new LogParam()
                {
                    Event = eTrackerEvent.Friend.ToString(),
                    Action = "FriendOmiyage",
                    Label = string.Empty,
                    Value = 0
                });
                var getReward = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                getReward.Refresh(reward, delegate ()
                {
                    OnInteractiveResponse();
                });
            }
        });
    }

    /// <summary>
    /// The own pet is fed with score 0; in a friend's room feeding becomes a friend gift.
    /// </summary>
    public void OnFeedClicked()
    {
        if (!InFriendPetRoom)
        {
            RequestInteractive(ZalviMex.NetworkData.EInteractiveAction.Feed, 0);
        }
        else
        {
            RequestFriendInteractive(ZalviMex.NetworkData.EInteractiveAction.Feed);
        }
    }

    /// <summary>
    /// For the own pet, award opens a little game with the character id, and OnAwardLittleGameEnd
    /// later sends its score; in a friend's room it goes straight to the friend gift request.
    /// </summary>
    public void OnAwardClicked()
    {
        if (!InFriendPetRoom)
        {
            JSONObject param = new JSONObject();
            param.AddField("CharacterId", Character.DataID);

            AwardLittleGame = CanvasControl.Instance.ShowPanel<ZalviMex.LittleGamePanel>("UGuiPrefabs/LittleGameUI/LittleGamePanel");

            if (AwardLittleGame != null)
            {
                AwardLittleGame.PlayGame(E_AddFuncType.GiftAttck, param, 10.0f, OnAwardLittleGameStart, OnAwardLittleGameEnd, OnAwardLittleGameReturn);
            }
        }
        else
        {
            RequestFriendInteractive(ZalviMex.NetworkData.EInteractiveAction.Award);
        }
    }

    protected void OnAwardLittleGameStart() { }

    /// <summary>
    /// Sends the game's inValue as the award score. With a successful reward, the game returns only
    /// after the reward result is dismissed, and then the dock refreshes; otherwise the game
    /// returns at once. No buff animation or friendship text is shown on this path.
    /// </summary>
    protected void OnAwardLittleGameEnd(ZalviMex.eLittleGameResult inGameResult, int inValue)
    {
        Debug.Log("GiftAttack Result:" + inGameResult + ",inValue:" + inValue);
        ManagerConnect.Character.RequestInteractive(ZalviMex.NetworkData.EInteractiveAction.Award, Character, inValue, delegate (bool inResult, ZalviMex.NetworkData.ResponseInteractive inResponse)
        {
            FeedUi.Refresh(false);
            WalkUi.Refresh();
            AwardUi.Refresh(Character, false);
            InfoUi.UpdateInfo(inResponse);

            if (inResult && inResponse != null && inResponse.reward != null)
            {
                ShowRewarodResult(inResponse, delegate ()
                {
                    if (AwardLittleGame != null)
                    {
                        AwardLittleGame.BaseGame.DoManualReturn();
                    }

                    DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
                    if (dock != null)
                    {
                        dock.RefreshInteractive(true);
                    }
                });
            }
            else
            {
                if (AwardLittleGame != null)
                {
                    AwardLittleGame.BaseGame.DoManualReturn();
                }
            }
        });
    }

    /// <summary>
    /// Clearing the reference makes later callbacks skip DoManualReturn.
    /// </summary>
    protected void OnAwardLittleGameReturn()
    {
        AwardLittleGame = null;
    }
    #endregion

    #region PetInteractive Animation
    /// <summary>
    /// Plays inAniName on the scene pet and its copy with hearts, then returns both to Idle and
    /// runs the callback.
    /// </summary>
    private void Play(string inAniName, float inSec, System.Action inCallback = null)
    {
        StopCoroutine("ProcessPlay");
        StartCoroutine(ProcessPlay(inAniName, inSec, inCallback));
    }

    private IEnumerator ProcessPlay(string inAniName, float inSec, System.Action inCallback)
    {
        Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(SfxHeart);

        HeartEffect.gameObject.SetActive(true);
        HeartEffect.Play();

        // The hidden scene pet is animated too and set back to Idle at the end.
        SelectedPet.Animation.PlayAnim(inAniName, 1.0f, true);
        if (_clonePet != null)
        {
            _clonePet.Animation.PlayAnim(inAniName, 1.0f, true);
        }

        // Hearts play for the first second, and the rest of inSec is waited out after stopping
        // them. Example: 2.0 gives one second of hearts plus one more second; 1.0 or less still
        // takes one second.
        yield return new WaitForSeconds(1.0f);

        HeartEffect.Stop();

        if (inSec > 1.0f)
        {
            yield return new WaitForSeconds(inSec - 1.0f);
        }

        SelectedPet.Animation.PlayAnim(E_Anim.Idle.ToString(), 1.0f, true);
        if (_clonePet != null)
        {
            _clonePet.Animation.PlayAnim(E_Anim.Idle.ToString(), 1.0f, true);
        }

        HeartEffect.gameObject.SetActive(false);

        if (inCallback != null)
        {
            inCallback();
        }
    }
    #endregion

    #region Walk API
    /// <summary>
    /// Requests a walk with score 0. Only a successful response with a reward opens WalkShowPanel
    /// with the reward strings; when it finishes, the reward result is shown and the dock refreshes
    /// without waiting for that result.
    /// </summary>
    public void OnWalkClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);

        ManagerConnect.Character.RequestInteractive(ZalviMex.NetworkData.EInteractiveAction.Walk, Character, 0, delegate (bool inResult, ZalviMex.NetworkData.ResponseInteractive inResponse)
        {
            FeedUi.Refresh(false);
            WalkUi.Refresh();
            AwardUi.Refresh(Character, false);
            InfoUi.UpdateInfo(inResponse);

            if (inResult && inResponse != null && inResponse.reward != null)
            {
                WalkShowPanel walkShowPanel = CanvasControl.Instance.ShowPanel<WalkShowPanel>("UGuiPrefabs/WalkShowPanel");
                SelectedPet.RefreshMood();
                walkShowPanel.Refresh(SelectedPet, inResponse.reward.ToRewardStrings(), delegate ()
                {
                    ShowRewarodResult(inResponse, delegate ()
                    {
                    });

                    DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
                    if (dock != null)
                    {
                        dock.RefreshInteractive(true);
                    }
                });
            }
        });
    }

    /// <summary>
    /// A missing or empty reward list shows the WalkReward_None message and calls inFinished once
    /// it is closed. Otherwise RewardPanel gets the reward and inFinished; if that panel fails to
    /// show, inFinished is not called.
    /// </summary>
    public void ShowRewarodResult(ZalviMex.NetworkData.ResponseInteractive inResponse, System.Action inFinished)
    {
        if (inResponse.reward == null || inResponse.reward.info == null || inResponse.reward.info.Count == 0)
        {
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("WalkReward_None"), delegate ()
            {
                if (inFinished != null)
                {
                    inFinished();
                }
            });
            return;
        }

        RewardPanel rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
        if (rewardPanel != null)
        {
            rewardPanel.Refresh(inResponse.reward, inFinished);
        }
    }
    #endregion

    #region Chat
    /// <summary>
    /// Backed by ChatObject's active state, so it reads true whenever that object is active.
    /// </summary>
    public bool ChatShow
    {
        get { return ChatObject.activeSelf; }
        set { ChatObject.SetActive(value); }
    }

    /// <summary>
    /// Shows a random line from the character and swaps the controls for the bubble for
    /// ShowChatSeconds. InteractiveUiShow(true) then restores walk, chat and info too, even in a
    /// friend's room.
    /// </summary>
    IEnumerator ProcessShowChat()
    {
        TextChat.text = Character.GetRandomChat();
        ChatShow = true;
        InteractiveUiShow(false);

        yield return new WaitForSeconds(ShowChatSeconds);

        InteractiveUiShow(true);
        ChatShow = false;
    }
    #endregion

    /// <summary>
    /// All five controls follow inOnOff together, and BlockMask is always the opposite.
    /// </summary>
    public void InteractiveUiShow(bool inOnOff)
    {
        FeedUi.gameObject.SetActive(inOnOff);
        AwardUi.gameObject.SetActive(inOnOff);
        WalkUi.gameObject.SetActive(inOnOff);
        ChatUi.gameObject.SetActive(inOnOff);
        InfoUi.gameObject.SetActive(inOnOff);
        BlockMask.gameObject.SetActive(!inOnOff);
    }

    /// <summary>
    /// Only feed and award follow inOnOff; walk, chat and info stay hidden either way.
    /// </summary>
    public void FriendInteractiveUiShow(bool inOnOff)
    {
        FeedUi.gameObject.SetActive(inOnOff);
        AwardUi.gameObject.SetActive(inOnOff);
        WalkUi.gameObject.SetActive(false);
        ChatUi.gameObject.SetActive(false);
        InfoUi.gameObject.SetActive(false);
        BlockMask.gameObject.SetActive(!inOnOff);
    }

    private void PlayPetVoice()
    {
        if (Character != null)
        {
            ZalviMex.unitCharacterHelper.PlayVoice(Character);
        }
    }

    /// <summary>
    /// The cache holds a "time" field with the expiry plus one array of action numbers per friend
    /// id. Returns null when nothing is stored; past the expiry it deletes the key and returns
    /// null. Example: an expiry 30 seconds ahead gives TotalSeconds -30, so the cache is kept,
    /// while 5 seconds past gives 5 and it is cleared.
    /// </summary>
    public static JSONObject GetFriendInteractiveCahceList()
    {
        string InteractiveData = PlayerPrefs.GetString(strFriendInteractivePref);
        if (string.IsNullOrEmpty(InteractiveData))
        {
            return null;
        }

        string timeKey = "time";
        JSONObject ReturnJson = new JSONObject(InteractiveData);

        string EndTimeString = ReturnJson[timeKey].str;
        DateTime EndTime = Util.DateTimeHelper.GetDateTime(EndTimeString);
        TimeSpan timeSpan = Util.DateTimeHelper.DateTimeNow.Subtract(EndTime);

        if (timeSpan.TotalSeconds > 0)
        {
            PlayerPrefs.DeleteKey(strFriendInteractivePref);
            return null;
        }

        return ReturnJson;
    }

    /// <summary>
    /// Adds inAction to inFriendId's list, creating the cache or the friend entry when missing and
    /// skipping an action already listed. The expiry is replaced with inTime in every case, so one
    /// expiry covers all friends, and the result is written back to PlayerPrefs.
    /// </summary>
    private void SetFriendInteractiveCahceList(string inFriendId, ZalviMex.NetworkData.EInteractiveAction inAction, string inTime)
    {
        JSONObject currentFriendList = GetFriendInteractiveCahceList();
        if (currentFriendList == null)
        {
            currentFriendList = new JSONObject();

            currentFriendList.AddField("time", inTime);

            JSONObject inData = new JSONObject();
            inData.Add((int)inAction);
            currentFriendList.AddField(inFriendId, inData);
        }
        else
        {
            JSONObject friendData = currentFriendList[inFriendId];
            if (friendData == null)
            {
                friendData = new JSONObject();
                friendData.Add((int)inAction);
                currentFriendList.AddField(inFriendId, friendData);
            }
            else
            {
                bool bIsNoRepet = true;

                for (int i = 0; i < friendData.Count; i++)
                {
                    if ((int)(inAction) == friendData[i].IntNum)
                    {
                        bIsNoRepet = false;
                        break;
                    }
                }

                if (bIsNoRepet)
                {
                    friendData.Add((int)inAction);
                }
            }

            currentFriendList.SetField("time", JSONObject.CreateStringObject(inTime));
        }

        PlayerPrefs.SetString(strFriendInteractivePref, currentFriendList.ToString());
    }

    #region Cosplay
    /// <summary>
    /// Opens the character info panel focused on this pet's cosplay at page 2, then closes this
    /// panel; nothing else happens if that panel fails to show.
    /// </summary>
    public void OnButtonCosplayClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);

        var characterPanel = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>("UGuiPrefabs/CharacterInfoPanel");
        if (characterPanel == null)
            return;

        characterPanel.SetCosplayFocus(SelectedPet.Character.DataID);
        characterPanel.Refresh(ZalviMex.eEditorTeamMode.Normal);
        characterPanel.SetDefaultPage(2);

        OnCloseClicked();
    }
    #endregion

    #region Propertis
    public TeamMembers TeamMembers
    {
        get
        {
            // Found with FindObjectOfType and cached; the search runs again while the result is
            // still null.
            return _teamMembers ?? (_teamMembers = GameObject.FindObjectOfType<TeamMembers>());
        }
    }
    private TeamMembers _teamMembers = null;
    #endregion
}
