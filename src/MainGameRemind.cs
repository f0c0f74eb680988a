/*
 * Drives the speech bubble and experience-bonus bubble shown beside a Spine character on the main
 * screen. Start resolves the character from the digits in its skin name and applies its cosplay,
 * then keeps it current through the player's skin-change event. GetDockBtn waits for the
 * DockPanel, completes the button tween list and sets isInit. A click calls ShowRemind, which
 * takes reminders from a queue filled by SearchRemindList, SearchRemind and CheckCondition; the
 * chosen kind sets CurTween, the dock button tween that plays while the bubble is up. Update
 * counts msgTimeStamp down to show the experience bubble, and both bubble coroutines push that
 * timer forward.
 */
using UnityEngine;
using Spine.Unity;
using Util;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using Store;
using System.Collections;
using System.Collections.Generic;
using UGui;
using ZalviMex.NetworkData;
using ZalviMex;

public class MainGameRemind : MonoBehaviour
{
    public Text TextChat;

    public Text TextExp;

    public GameObject ChatObject;

    public GameObject ExpObject;

    public Image ImageExp;

    /// <summary>
    /// Set by SetExp; Update tries to show the experience bubble only while this is true.
    /// </summary>
    bool IsShopExp = false;

    /// <summary>
    /// End of the bonus activity passed to SetExp; until an activity is given it stays
    /// default(DateTime), the earliest possible value, so ShowExpUp shows nothing before then.
    /// </summary>
    DateTime ExpEndTime;
    /// <summary>
    /// How long either bubble stays up before its coroutine hides it, and the part of each new
    /// msgTimeStamp that covers that showing.
    /// </summary>
    public float ShowChatSeconds = 5.7f;

    /// <summary>
    /// Breathing tweens indexed by TweeningButtne; GetDockBtn appends the mail and living-room
    /// tweens at runtime.
    /// </summary>
    public List<DOTweenAnimation> TweenButtonName;


    /// <summary>
    /// Values are used as indexes into TweenButtonName, so Mail (5) and LivingRoom (6) land on the
    /// two tweens GetDockBtn appends only when the list holds exactly five entries beforehand.
    /// </summary>
    enum TweeningButtne
    {
        Adventure,
        Equipment,
        Synthetic,
        Task,
        Town,
        Mail,
        LivingRoom
    }


    /// <summary>
    /// Passed to Random.Range as the lower bound and ShowTimeMin as the upper, so with 7 and 10 the
    /// wait added after a bubble falls between 7 and 10 seconds.
    /// </summary>
    public float ShowTimeMax = 7f;

    public float ShowTimeMin = 10f;

    /// <summary>
    /// Shuffled batch from SearchRemindList; it is refilled only once empty, so every reminder
    /// found in one search is shown before the next search runs.
    /// </summary>
    Queue<baseChocoRemind> QueueRemind = new Queue<baseChocoRemind>();

    List<baseEvent> AllActivityEvents = new List<baseEvent>();

    /// <summary>
    /// Seconds left before Update may show the experience bubble; starts at 10, is zeroed when
    /// GetDockBtn finishes and is reset by ShowChat and ShowExp.
    /// </summary>
    private float msgTimeStamp = 10f;

    /// <summary>
    /// Taken once in Start; the NotExplored check measures whole minutes elapsed since then.
    /// </summary>
    DateTime NowDateTime;

    private DOTweenAnimation CurTween;

    private bool isInit = false;

    /// <summary>
    /// Read once in Start, so finishing MainPart2 later does not enable Update for this instance.
    /// </summary>
    private bool isTutorialPass;

    private unitCharacter UnitCharacterData;
    // Use this for initialization
    void Start()
    {
        isInit = false;
        // Resolves the character and forces an initial cosplay load by sending its own ID through
        // the change handler, which matches and calls LoadCosplay.
        UnitCharacterData = FindCharacterId();
        if(UnitCharacterData != null)
        {
            ReceiveCharacterChangeEvent(UnitCharacterData.DataID);
        }
        // Runs until the DockPanel exists; ShowRemind does nothing until it sets isInit.
        StartCoroutine(GetDockBtn());
        NowDateTime = DateTimeHelper.DateTimeNow;
        AllActivityEvents = ManagerData.GameData.AllActivityEvents;
        isTutorialPass = FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2);

        if (ManagerSave.Player != null)
        {
            // Removed again in OnDestroy so the player's event does not call into a destroyed
            // component.
            ManagerSave.Player.RegiesterChangeSkinEvent(ReceiveCharacterChangeEvent);
        }
    }

    void OnDestroy()
    {
        if (ManagerSave.Player != null)
        {
            ManagerSave.Player.UnRegisterChangeSkinEvent(ReceiveCharacterChangeEvent);
        }
    }

    /// <summary>
    /// 換角色
    /// </summary>
    void ReceiveCharacterChangeEvent(int inCharacterId)
    {
        // The character may not have resolved in Start, so it is looked up again; only a change
        // for this character reloads the cosplay.
        if (UnitCharacterData == null)
        {
            UnitCharacterData = FindCharacterId();
        }
        if(UnitCharacterData != null && UnitCharacterData.DataID == inCharacterId)
        {
            LoadCosplay();
        }
    }
    /// <summary>
    /// 找角色
    /// </summary>
    unitCharacter FindCharacterId()
    {
        SkeletonAnimation aSkeletonAnimation = GetComponent<SkeletonAnimation>();
        // Strips every non-digit from the initial skin name, e.g. "ch_012" gives "012" and ID 12,
        // and "a1b2" gives 12; a name with no digits fails to parse and null is returned.
        string aResult = System.Text.RegularExpressions.Regex.Replace(aSkeletonAnimation.initialSkinName, "[^0-9]", string.Empty);
        int characterId;
        if (int.TryParse(aResult, out characterId))
        {
           return ManagerSave.Player.FindCharacter(characterId);
        }
        return null;
    }

    /// <summary>
    /// 改裝扮
    /// </summary>
    void LoadCosplay()
    {
        SourceLoader aSourceLoader = GetComponent<SourceLoader>();
        // Only a SourceLoader set to Spine data is re-pointed, using the spine and skin names from
        // the character's cosplay art source.
        if (aSourceLoader != null && aSourceLoader.SourceType == SourceLoader.E_SourceType.SpineData && UnitCharacterData != null)
        {
            ArtSources aArtSources = unitCharacterHelper.CosplayArtSource(UnitCharacterData);
            aSourceLoader.SetLoader(SourceLoader.E_SourceType.SpineData, aArtSources.Module.SpineName, aArtSources.Module.SkinName);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!isTutorialPass)
            return;
        msgTimeStamp -= Time.deltaTime;
        // Once the timer runs out it stays at or below zero, so ShowExpUp is retried every frame
        // until it can show or IsShopExp is cleared.
        if (msgTimeStamp <= 0f && IsShopExp)
        {
            ShowExpUp();
        }
    }



    IEnumerator GetDockBtn()
    {
        // Polls once per frame; Unity treats a yielded bool like null and resumes on the next
        // frame.
        while (CanvasControl.Instance.FindPanel<DockPanel>() == null)
        {
            yield return false;
        }
        DockPanel aDockPanel = CanvasControl.Instance.FindPanel<DockPanel>();

        TweenButtonName.Add(aDockPanel.MailboxDOTween);
        TweenButtonName.Add(aDockPanel.LivingRoomDOTween);

        //每個按鈕呼吸光紅色
        for (int i = 0; i < TweenButtonName.Count; i++)
        {
            // Every tween gets the red text colour as its end value and is rebuilt so the new
            // colour takes effect.
            TweenButtonName[i].endValueColor = ColorSetting.Instance.GetTextColor("TextRed");
            TweenButtonName[i].CreateTween();
        }
        // Zeroing the timer lets the experience bubble appear on the next frame once the flag and
        // end time allow it.
        msgTimeStamp = 0;
        isInit = true;
        yield return true;
    }

    public bool ChatShow
    {
        get { return ChatObject.activeSelf; }
        set
        {
            // CurTween belongs to the dock button tied to the shown reminder; showing restarts its
            // tween and hiding rewinds it, before the bubble object itself is toggled.
            if (CurTween != null)
            {
                if (value)
                {
                    CurTween.DORestart();
                }
                else
                {
                    CurTween.DORewind();
                }
            }
            ChatObject.SetActive(value);
        }
    }

    public void OnShowButtonClick()
    {
        UIAudioHelper.Play(eAudioType.Cat, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
        ShowRemind();
    }

    public void ShowRemind()
    {
        if (!isInit)
            return;

        // Hides any current bubble and rewinds the previous button tween before a new reminder is
        // picked.
        ChatShow = false;

        // A new search runs only when the last batch is used up; if nothing passes, no bubble
        // shows.
        if (QueueRemind.Count == 0)
        {
            foreach (var remindList in SearchRemindList())
            {
                QueueRemind.Enqueue(remindList);
            }
        }

        if (QueueRemind.Count == 0)
            return;

        baseChocoRemind remind = QueueRemind.Dequeue();

        // SetCurButtonText re-selects CurTween for this kind, because CheckCondition overwrote it
        // for whichever reminder it tested last during the search.
        if (remind.ID > 0)
        {
            SetCurButtonText(remind.Event);
            // One message is picked at random; the int overload of Random.Range excludes the upper
            // bound, so indexes 0 to Count-1 are possible.
            baseChocoRemindMessage remindMessage = remind.RemindMsgs[UnityEngine.Random.Range(0, remind.RemindMsgs.Count)];
            string msg = remindMessage.LocalizeRemindMessage.GetMessage();
            ShowRemind(msg);
        }
    }

    public void ShowRemind(string msg)
    {
        // Stops a running ShowChat or ShowExp so its timed hide cannot close the new bubble early.
        StopAllCoroutines();
        TextChat.text = msg;
        ExpObject.SetActive(false);
        StartCoroutine(ShowChat());
    }

    public void ShowExpUp()
    {
        // Skipped while the chat bubble is up or once the activity's end time has passed.
        if(!ChatShow && ExpEndTime > Util.DateTimeHelper.DateTimeNow)
        {
            StopAllCoroutines();
            StartCoroutine(ShowExp());
        }
    }

    public void SetExp(bool inShow ,unitActivity inUnitActivity = null)
    {
        IsShopExp = inShow;
        if(inUnitActivity != null)
        {
            ExpEndTime = Util.DateTimeHelper.GetDateTime(inUnitActivity.EndTime);
            // The icon loads asynchronously and is applied only if a sprite arrives.
            ManagerBundle.GameBundle.GetSpriteAsync(inUnitActivity.IconId, E_BundleKind.Icon_Others, inSprite =>
            {
                if (inSprite != null)
                {
                    UIHelper.SetSprite(this.ImageExp, inSprite);
                }
            });
        }
    }


    IEnumerator ShowChat()
    {
        ChatShow = true;
        UIHelper.SetEnable(TextChat, true);
        // Next experience-bubble chance: a draw of 8.3 plus 5.7 gives 14 seconds, which is 8.3
        // seconds after this bubble hides.
        msgTimeStamp = UnityEngine.Random.Range(ShowTimeMax, ShowTimeMin) + ShowChatSeconds;
        yield return new WaitForSeconds(ShowChatSeconds);
        ChatShow = false;
    }

    IEnumerator ShowExp()
    {
        ExpObject.SetActive(true);
        // Same delay as ShowChat, so each bubble is followed by a random wait before the next.
        msgTimeStamp = UnityEngine.Random.Range(ShowTimeMax, ShowTimeMin) + ShowChatSeconds;
        yield return new WaitForSeconds(ShowChatSeconds);
        ExpObject.SetActive(false);
    }


    List<baseChocoRemind> SearchRemindList()
    {
        List<baseChocoRemind> AllRemind = new List<baseChocoRemind>();
        // Kinds are tried by casting 0..Count-1 to E_ChocoRemindKind, which covers every kind only
        // if the enum values run from 0 without gaps.
        int Count = (Enum.GetNames(typeof(E_ChocoRemindKind)).Count());
        for (int i = 0; i < Count; i++)
        {
            var remind = SearchRemind(i);
            // Only results with a positive ID are kept.
            if (remind.ID > 0)
            {
                AllRemind.Add(remind);
            }
        }
        // Fisher–Yates shuffle: each slot i swaps with a random slot from i to the end, giving a
        // random display order.
        for (int i = 0; i < AllRemind.Count; ++i)
        {
            var temp = AllRemind[i];
            var random = UnityEngine.Random.Range(i, AllRemind.Count);
            AllRemind[i] = AllRemind[random];
            AllRemind[random] = temp;
        }
        return AllRemind;
    }

    /// <summary>
    /// Returns the first reminder of this kind that passes CheckCondition after a shuffle, or a new
    /// baseChocoRemind when the ID is negative, the kind has no reminders or none passes.
    /// </summary>
    baseChocoRemind SearchRemind(int eventID = -1)
    {
        baseChocoRemind chocoRemind = new baseChocoRemind();
        if(eventID < 0)
        {
            return chocoRemind;
        }
        var allRemind = ManagerData.GameData.GetChocoReminds((E_ChocoRemindKind)eventID);


        // Shuffled in place before testing so that, among several passing reminders, a random one
        // wins.
        if (allRemind.Count > 1)
        {
            for (int i = 0; i < allRemind.Count; ++i)
            {
                var temp = allRemind[i];
                var random = UnityEngine.Random.Range(i, allRemind.Count);
                allRemind[i] = allRemind[random];
                allRemind[random] = temp;
            }
            foreach (var remind in allRemind)
            {
                if (CheckCondition(remind))
                {
                    chocoRemind = remind;
                    break;
                }
            }
        }
        else if(allRemind.Count == 1)
        {
            if(CheckCondition(allRemind[0]))
                chocoRemind = allRemind[0];
        }

        return chocoRemind;
    }

    bool CheckCondition(baseChocoRemind _chocoRemind)
    {
        // -1 means nothing was measured; the last line turns it into false, so RecipesPoint,
        // ExploreOver and unknown kinds, which only break, never remind.
        int eventCount = -1;

        switch (_chocoRemind.Event)
        {
            case E_ChocoRemindKind.EventOpen:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Main))
                    return false;
                CurTween = TweenButtonName[(int)TweeningButtne.Adventure];
                // For check types below Equal the matching activities are counted: from -1, three
                // matches give 2 and the +1 makes 3; with no match it stays -1 and fails, even for
                // a less-than check.
                if (_chocoRemind.Chick < (int)E_ChocoRemindCheck.Equal)
                {
                    foreach (var activity in AllActivityEvents)
                    {
                        if(EventHelper.CheckEventPreCondition(activity))
                        {
                            eventCount++;
                        }
                    }
                    if (eventCount >= 0)
                        eventCount++;
                }
                else
                {
                    // Equal and later check types compare each open activity's ID against the
                    // threshold instead and succeed on the first match.
                    foreach (var activity in AllActivityEvents)
                    {
                        if ( EventHelper.CheckEventPreCondition(activity))
                        {
                            if (EventHelper.CheckEventPreCondition(activity))
                            {
                                if(CheckEventCount(_chocoRemind.Chick, _chocoRemind.Count, activity.ID))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                break;
            case E_ChocoRemindKind.EquipMore:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform))
                    return false;
                CurTween = TweenButtonName[(int)TweeningButtne.Equipment];
                eventCount = ManagerSave.Player.Equips.Count;

                break;
            case E_ChocoRemindKind.MaterialMore:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MixItem))
                    return false;
                CurTween = TweenButtonName[(int)TweeningButtne.Synthetic];
                eventCount = ManagerSave.Player.Materials.Count;

                break;
            case E_ChocoRemindKind.RecipesPoint:
                break;
            case E_ChocoRemindKind.CompanionMisson:
            case E_ChocoRemindKind.RecruitOpen:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Main))
                    return false;
                CurTween = TweenButtonName[(int)TweeningButtne.Task];
                // Same counting as EventOpen, but over mission flags whose mission data has
                // Machine specialty; other check types compare the mission IDs.
                if (_chocoRemind.Chick < (int)E_ChocoRemindCheck.Equal)
                {
                    foreach (var mission in ManagerSave.Flags.MissionFlags)
                    {
                        var missionData = ManagerData.GameData.GetMission(mission.ID);
                        if (missionData.Specialty == E_Specialty.Machine)
                        {
                            eventCount++;
                        }
                    }
                    if (eventCount >= 0)
                        eventCount++;
                }
                else
                {
                    foreach (var mission in ManagerSave.Flags.MissionFlags)
                    {
                        var missionData = ManagerData.GameData.GetMission(mission.ID);
                        if (missionData.Specialty == E_Specialty.Machine)
                        {
                            if(CheckEventCount(_chocoRemind.Chick, _chocoRemind.Count, mission.ID))
                            {
                                return true;
                            }
                        }
                    }
                }

                break;
            case E_ChocoRemindKind.BatteryLow:
                CurTween = TweenButtonName[(int)TweeningButtne.Town];
                eventCount = ManagerSave.Player.PlayerBiscuit;

                break;
            case E_ChocoRemindKind.NewMail:
                CurTween = TweenButtonName[(int)TweeningButtne.Mail];
                eventCount = ManagerSave.Player.Mails.Count;

                break;
            case E_ChocoRemindKind.NotExplored:
                CurTween = TweenButtonName[(int)TweeningButtne.Town];
                // Whole minutes since Start, truncated: 95 seconds gives 1.
                DateTime nowDateTime = DateTimeHelper.DateTimeNow;
                TimeSpan span = nowDateTime - NowDateTime;
                eventCount = (int)span.TotalMinutes;

                break;
            case E_ChocoRemindKind.NotFeeding:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                    return false;

                CurTween = TweenButtonName[(int)TweeningButtne.LivingRoom];
                eventCount = ManagerSave.Player.InteractiveData.FeedCount;


                break;
            case E_ChocoRemindKind.NotWalking:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                    return false;

                CurTween = TweenButtonName[(int)TweeningButtne.LivingRoom];
                eventCount = ManagerSave.Player.InteractiveData.WalkCount;


                break;
            case E_ChocoRemindKind.ToyPlaceIdle:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                    return false;
                CurTween = TweenButtonName[(int)TweeningButtne.LivingRoom];
                // Free slots are added to -1 and the +1 restores the true count: two free slots
                // give 1, then 2; no free slot leaves -1 and fails.
                for (int i = 0; i < unitInteractiveData.PetToySlotCount; i++)
                {
                    eventCount += ManagerSave.Player.InteractiveData.IsToSlotFree(i) ? 1 : 0;
                }

                if (eventCount >= 0)
                    eventCount++;
                break;
            case E_ChocoRemindKind.ToyPlaceHarvest:

                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                    return false;

                CurTween = TweenButtonName[(int)TweeningButtne.LivingRoom];
                // Counts slots whose toy buff is ready to collect, with the same -1 start and +1
                // correction.
                for (int i = 0; i < unitInteractiveData.PetToySlotCount; i++)
                {
                    if (ManagerSave.Player.Buffs.GetToyBuff(i) != null
                        && ManagerSave.Player.Buffs.GetToyBuff(i).ToyStatus == E_ToyStatus.Collect)
                        eventCount++;
                }

                if (eventCount >= 0)
                    eventCount++;
                break;
            case E_ChocoRemindKind.PetMood:
                if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                    return false;
                CurTween = TweenButtonName[(int)TweeningButtne.LivingRoom];
                var characters = ManagerSave.Player.Characters;
                // Each character's mood, as an int, is compared to the threshold; the first match
                // returns true, otherwise eventCount stays -1 and the result is false.
                foreach (var character in characters)
                {
                    if (CheckEventCount(_chocoRemind.Chick, _chocoRemind.Count, (int)character.Mood))
                    {
                        return true;
                    }
                }
                break;
            // CrystalCount and CoinCount leave CurTween as it was.
            case E_ChocoRemindKind.CrystalCount:
                eventCount = ManagerSave.Player.PlayerCrystal;
                break;
            case E_ChocoRemindKind.CoinCount:
                eventCount = ManagerSave.Player.PlayerCoin;
                break;
            case E_ChocoRemindKind.MaterialLow:
                CurTween = TweenButtonName[(int)TweeningButtne.Town];
                eventCount = ManagerSave.Player.Materials.Count;

                break;
            case E_ChocoRemindKind.ExploreOver:
                break;
            default:
                break;
        }

        // e.g. GreaterThan with Count 5 and a measured 7 returns true.
        return eventCount < 0 ? false : CheckEventCount(_chocoRemind.Chick, _chocoRemind.Count, eventCount);
    }

    /// <summary>
    /// Compares the measured value with the threshold by check type; any other check value gives
    /// false.
    /// </summary>
    bool CheckEventCount(int _chick, int _checkCount, int _count)
    {
        bool isRemind = false;
        switch (_chick)
        {
            case (int)E_ChocoRemindCheck.GreaterThan:
                isRemind = _count > _checkCount;
                break;
            case (int)E_ChocoRemindCheck.LessThan:
                isRemind = _count < _checkCount;
                break;
            case (int)E_ChocoRemindCheck.Equal:
                isRemind = _count == _checkCount;
                break;
            default:
                break;
        }

        return isRemind;
    }

    /// <summary>
    /// Repeats the button choice made in CheckCondition; RecipesPoint, CrystalCount, CoinCount,
    /// ExploreOver and unknown kinds leave CurTween unchanged.
    /// </summary>
    void SetCurButtonText(E_ChocoRemindKind type)
    {
        switch (type)
        {
            case E_ChocoRemindKind.EventOpen:
                CurTween = TweenButtonName[(int)TweeningButtne.Adventure];
                break;
            case E_ChocoRemindKind.EquipMore:
                CurTween = TweenButtonName[(int)TweeningButtne.Equipment];
                break;
            case E_ChocoRemindKind.MaterialMore:
                CurTween = TweenButtonName[(int)TweeningButtne.Synthetic];
                break;
            case E_ChocoRemindKind.RecipesPoint:
                break;
            case E_ChocoRemindKind.CompanionMisson:
            case E_ChocoRemindKind.RecruitOpen:
                CurTween = TweenButtonName[(int)TweeningButtne.Task];
                break;
            case E_ChocoRemindKind.BatteryLow:
            case E_ChocoRemindKind.NotExplored:
            case E_ChocoRemindKind.MaterialLow:
                CurTween = TweenButtonName[(int)TweeningButtne.Town];
                break;
            case E_ChocoRemindKind.NewMail:
                CurTween = TweenButtonName[(int)TweeningButtne.Mail];
                break;
            case E_ChocoRemindKind.NotFeeding:
            case E_ChocoRemindKind.NotWalking:
            case E_ChocoRemindKind.ToyPlaceIdle:
            case E_ChocoRemindKind.ToyPlaceHarvest:
            case E_ChocoRemindKind.PetMood:
                CurTween = TweenButtonName[(int)TweeningButtne.LivingRoom];
                break;
            case E_ChocoRemindKind.CrystalCount:
            case E_ChocoRemindKind.CoinCount:
            case E_ChocoRemindKind.ExploreOver:
                break;
            default:
                break;
        }
    }





}
