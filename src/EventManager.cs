/*
 * Runs an adventure chapter scene. Start copies the values left in the battle and event caches
 * into fields (scenery digits, camera and character placement, pending talk and reward ids), then
 * clears those caches. Init then loads the scenery prefab, builds the event group and decides
 * which event each EventObj shows and whether it is visible, using prerequisites checked against
 * the save flags. After that it runs one entry sequence: an end talk, a failed-battle talk, a
 * reward event, the book animation or the street-name title. _bEventManagerIsBusy and each
 * EventObj's _processingAction together answer CheckHasEventObjectActioning. The static Manager
 * points at the most recently awakened instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Obrivel;
using ZalviMex;
using UGui;
using System.Text.RegularExpressions;
using System.Globalization;

/// <summary>
/// 冒險章節場景管理
/// </summary>
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Holds only the digits of the cached scenery name, so "Map20001" becomes "20001". The result
    /// keys the scenery bundle, the "Event_" prefab, the lottery scene list and the map BGM and
    /// name lookups.
    /// </summary>
    public string _SceneryName = string.Empty;
    /// <summary>
    /// Conversation and event ids copied from the battle cache in SetInfo, where zero means none.
    /// Init acts on the first nonzero one in the order end talk, failed talk, reward event.
    /// </summary>
    [HideInInspector]
    private int _endTalk = 0;
    [HideInInspector]
    private int _endRewardEvent = 0;
    [HideInInspector]
    private int _endfailedTalk = 0;
    [HideInInspector]
    private int _lastevent = 0;
    private string _EventGroupName = string.Empty;
    private EventCharacter _EventCharacter;
    private EventCharacter _EventCharacterChoko;
    private bool _hasLottery = false;
    public EventObj _LotteryObj;
    public List<EventObj> LotteryEventObjList = new List<EventObj>();
    [HideInInspector]
    private bool _isEditor = false;
    /// <summary>
    /// Scale saved for the battle NPC, restored onto the EventObj whose name matches
    /// _tempeventnpcname.
    /// </summary>
    private Vector3 _localscale = Vector3.zero;
    private EventObj _BattleEventNpc;
    /// <summary>
    /// Starts as an empty array so the loops in CheckHasEventObjectActioning,
    /// ResetEventObjectActioning and GetOutofRangeScreenEventObject do nothing before
    /// InitEventGroup fills it.
    /// </summary>
    private EventObj[] _eventChildren = new EventObj[0];
    private string _tempeventnpcname = string.Empty;
    private GameObject EventGroup;
    public static EventManager Manager = null;
    private bool BattleOver = false;
    public int ExpoleEventCount = 0; //當前關卡數量
    public int ExpoleEventTotalCount = 0; //當前關卡最大數量
    /// <summary>
    /// Bounds for scattering the ExpoleEventObject prefabs: the X range is split into equal strips
    /// and Y is drawn anywhere in its range.
    /// </summary>
    private float RandomMinX = -35;
    private float RandomMaxX = 35;
    private float RandomMinY = 2;
    private float RandomMaxY = 7;
    /// <summary>
    /// NPC found by DoExecFailTalk. FinishTalk clears its _processingAction once the talk ends.
    /// </summary>
    private EventObj _CancelEventNpc;

    /// <summary>
    /// Set while a talk or transition runs. CheckHasEventObjectActioning reports true while it is
    /// set, even if no EventObj is processing.
    /// </summary>
    public bool _bEventManagerIsBusy = false;  //事件正在執行中(對話/轉場效果等)

    void Awake()
    {
        // Only the latest instance is reachable through Manager; the static is not cleared here
        // when a scene is left.
        Manager = this;
        _localscale = Vector3.zero;
    }

    void SetInfo()
    {     
        // The character objects are looked up by exact scene object name.
        _EventCharacter = GameObject.Find("EventCharacter").GetComponent<EventCharacter>();
        // Strips every non-digit character, so a name made only of letters yields an empty string
        // and the server default map is used below.
        Regex r = new Regex("[^0-9]");
        string numericOnly = r.Replace(ManagerTempInfo.Temp.EventCache.SceneryName, string.Empty);
        _SceneryName = numericOnly;
        Debug.Log("EventManager-SetInfo _SceneryName:" + _SceneryName);

        if (string.IsNullOrEmpty(_SceneryName))
        {
            _SceneryName = ManagerSave.Player.ServerDefaultMap;
            Debug.Log("EventManager-SetInfo _SceneryName is Empty!!!!!!! Set to Server DefaultMap" + _SceneryName);
        }

        if (_EventCharacterChoko == null)
        {
            _EventCharacterChoko = GameObject.Find("EventCharacterChoko").GetComponent<EventCharacter>();
        }

        //初始化攝影機位置/角色大小/位置
        if (!ManagerTempInfo.Temp.NewBattleCache.CamPos().Equals(Vector3.zero))
        {
            Camera.main.transform.position = ManagerTempInfo.Temp.NewBattleCache.CamPos();
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.CharScale().Equals(Vector3.zero))
        {
            Vector3 charscale = ManagerTempInfo.Temp.NewBattleCache.CharScale();
            _EventCharacter._tranScale = new Vector3(charscale.x, charscale.y, charscale.z);
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.CharPos().Equals(Vector3.zero))
        {
            Vector3 tempvector3 = ManagerTempInfo.Temp.NewBattleCache.CharPos();
            _EventCharacter.transform.position = new Vector3(tempvector3.x, tempvector3.y, tempvector3.z);
        }
        //初始化事件內容
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.EndTalk.Equals(0))
        {
            _endTalk = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndTalk;
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.EndFailedTalk.Equals(0))
        {
            _endfailedTalk = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndFailedTalk;
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.EndRewardEvent.Equals(0))
        {
            _endRewardEvent = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndRewardEvent;
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleEventObjName.Equals(string.Empty))
        {
            _tempeventnpcname = ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleEventObjName;
            _localscale = ManagerTempInfo.Temp.NewBattleCache.NPCScale();
        }
        // BattleOver is copied unconditionally. It only matters in Init's book-animation branch.
        BattleOver = ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleOver;
        if (ManagerTempInfo.Temp.NewBattleCache.EventID != 0)
        {
            _lastevent = ManagerTempInfo.Temp.NewBattleCache.EventID;
        }
        // The caches are reset after copying so they are not replayed on the next load. SetInfo
        // must therefore run before anything else here reads them.
        ManagerTempInfo.Temp.NewBattleCache.Init();
        ManagerTempInfo.Temp.NewBattleCache.Clear();

        if (ManagerTempInfo.Temp.EventCache.CacheExist())
        {
            ManagerTempInfo.Temp.EventCache.ClearCache();
        }

        // Scenery "20001" hides the Choko character.
        if (_EventCharacterChoko && _SceneryName.Equals("20001"))
        {
            UIHelper.SetActive(_EventCharacterChoko, false);
        }
    }

    /// <summary>
    /// Looks up the EventObj whose name matches the cached battle object name (the last match wins)
    /// and plays the cached failed-battle conversation anchored to it. _processingAction stays true
    /// until FinishTalk. The caches are reset afterwards whether or not an NPC was found.
    /// </summary>
    public void DoExecFailTalk()
    {
        string _EventObjName = ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleEventObjName;

        // Reads the cache fields directly rather than the copies made in SetInfo, so it depends on
        // the cache holding data at call time.
        foreach (EventObj child in _eventChildren)
        {
            if (child.name.Equals(_EventObjName))
            {
                _CancelEventNpc = child;
            }
        }

        if (_CancelEventNpc != null)
        {
            _CancelEventNpc._processingAction = true;

            int endtalkid = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndFailedTalk;
            baseConversation conversation = ManagerData.GameData.GetConversation(endtalkid);

            TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
            if (panel != null)
            {
                panel.Play(conversation, FinishTalk, _CancelEventNpc.transform);
            }
        }
        
        ManagerTempInfo.Temp.NewBattleCache.Init();
        ManagerTempInfo.Temp.NewBattleCache.Clear();
        if (ManagerTempInfo.Temp.EventCache.CacheExist())
        {
            ManagerTempInfo.Temp.EventCache.ClearCache();
        }
    }

    /// <summary>
    /// SetInfo has to run first, because it fills _SceneryName, which the group name and BGM lookup
    /// need.
    /// </summary>
    void Start()
    {
        SetInfo();

        // For example, scenery "20001" gives "Event_20001", loaded from Resources under "event/".
        _EventGroupName = string.Format("{0}{1}", "Event_", _SceneryName);//EventGroup名字

        Debug.Log("EventManager-Start _EventGroupName:" + _EventGroupName);
        StartCoroutine(Init());

		//紀錄畫面到GA
		GoogleAnalyticsSingleton.Instance.LogScreen();

        // A map-specific BGM wins; an empty result falls back to the generic event music.
        string customBgm = ManagerData.GameData.GetBgmFromMap(_SceneryName);
        if (string.IsNullOrEmpty(customBgm))
            AudioSingleton.Instance.PlayBGM(InfoSP.MusicEvent, true, true, 2);
        else
            AudioSingleton.Instance.PlayBGM(customBgm, true, true, 2);
    }

    /// <summary>
    /// The steps run in order: the scenery bundle finishes loading, then the event group is built
    /// and filtered, a one-second pause, the transition, then exactly one entry branch. The
    /// branches are checked as end talk, failed talk, reward event, book animation, street name.
    /// </summary>
    IEnumerator Init()
    {
        yield return StartCoroutine(InitScenery());
        InitEventGroup();
        yield return new WaitForSeconds(1f);

        PlayTransition(false);

        Debug.Log("Event Manager Init _endTalk:"+_endTalk+",_endfailedTalk"+_endfailedTalk);
        if (!_endTalk.Equals(0))
        {
            yield return new WaitForEndOfFrame();
            _StartEndTalk();
        }
        else if (!_endfailedTalk.Equals(0))
        {
            yield return new WaitForSeconds(0.5f);
            _StartBattleFailedTalk();
        }
        else if (!_endRewardEvent.Equals(0))
        {
            yield return new WaitForEndOfFrame();
            // The reward branch shows the event panel and starts the reward before hiding the
            // BlockPanel.
            ShowEventPanel();
            _EndRewardEvent();
            CanvasControl.Instance.HidePanel<BlockPanel>();
        }
        else if (BattleOver && Util.EventHelper.CheckAndSaveBookOpen(_lastevent))
        {
            //顯示冒險之書動畫(需要在Player各種數據有同步完後才播動畫)
            yield return new WaitForSeconds(1.2f);
            // The book-animation check is evaluated only when BattleOver is true, because of the
            // &&. The completion callback does the same cleanup as the street-name path: it clears
            // busy and processing flags, sends "EventEntryFinished", hides the block panel and
            // shows the event panel.
            Util.EventHelper.ShowBookAnimation(_lastevent,() =>
            {
                _bEventManagerIsBusy = false;
                ResetEventObjectActioning();
                Util.FrameworkManager.Instance.SendMessage("EventEntryFinished");
                CanvasControl.Instance.HidePanel<BlockPanel>();
                ShowEventPanel();
            });
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            _StartDisplayStreetName();
        }
    }

    IEnumerator InitScenery()
    {
        // Lottery only applies when this scenery id is in the player's EventLotteryScenes.
        _hasLottery = ManagerSave.Player.EventLotteryScenes.Contains(_SceneryName);

        bool bWait = true;
        // The callback clears bWait, and the loop below polls it once per frame. If the callback
        // never fires, this coroutine and Init never continue.
        ManagerBundle.GameBundle.InstantiatePrefabAsync(E_BundleKind.ScenePhotograph, _SceneryName, (callback) =>
        {
            bWait = false;
            ManagerBundle.ReAssignShader(callback);
        });

        while (bWait)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
    }


    void InitEventGroup()
    {
        // The group prefab must exist at Resources/event/Event_<digits>.
        EventGroup = Instantiate(Resources.Load<GameObject>("event/" + _EventGroupName)) as GameObject;
        // Runs before GetComponentsInChildren so anything it adds under EventGroup is collected
        // into _eventChildren.
        InitExpoleEventObjs();

        _eventChildren = EventGroup.transform.GetComponentsInChildren<EventObj>();

        if (_hasLottery)
        {
            List<EventObj> lotteryObjs = new List<EventObj>();
            foreach (EventObj obj in _eventChildren)
            {
                if (obj.EventIDs.Count == 0)
                    continue;

                // Candidates are the objects whose first event id string is "700001". Random.Range
                // with ints excludes its upper bound, so any index in the list can be drawn.
                if (obj.EventIDs[0].Equals("700001"))
                {
                    lotteryObjs.Add(obj);
                }
            }

            //抽一個觸發幸運抽獎喔
            int randomIndex = UnityEngine.Random.Range(0, lotteryObjs.Count);
            _LotteryObj = lotteryObjs[randomIndex];
        }
        


        // Restores the saved scale onto the battle NPC and remembers it. If several children share
        // the name, the last one wins.
        if (!_tempeventnpcname.Equals(string.Empty))
        {
            foreach (EventObj child in _eventChildren)
            {
                if (child.name.Equals(_tempeventnpcname))
                {
                    child.transform.localScale = _localscale;
                    _BattleEventNpc = child;
                }
            }
        }

        // Runs after _BattleEventNpc is set, so prerequisite visibility is applied to the restored
        // NPC too.
        UpdateEventObjs();
        Singleton<TeleportSingleton>.Instance.LoadLocalCache();
    }

    public void InitExpoleEventObjs()
    {
        // The count is max minus current lottery count for this scenery. Zero or a negative value
        // means the loop does not run.
        ExpoleEventTotalCount = ManagerSave.Player.GetMaxEventLotteryCount(_SceneryName) - ManagerSave.Player.GetCurrentEventLotteryCount(_SceneryName);
        for (int i = 0; i < ExpoleEventTotalCount; i++)
        {
            // Each object gets its own X strip of width 70/n. With n=5 the strips are 14 wide, and
            // i=2 draws X from -7 up to 7.
            float count = Mathf.Abs(RandomMinX - RandomMaxX) / ExpoleEventTotalCount;
            float randomvalue = UnityEngine.Random.Range(RandomMinX + count * i, RandomMinX + count * (i+1));
            float randomvalueY = UnityEngine.Random.Range(RandomMinY, RandomMaxY);

            GameObject go = Util.ResourceHelper.Load<GameObject>("event/ExpoleEventObject");
            go.transform.SetParent(EventGroup.transform, false);
            go.transform.position = new Vector3(randomvalue, randomvalueY, go.transform.position.z);
        }
    }

    public void UpdateEventObjs()
    {
        for (int i = 0; i < _eventChildren.Length; ++i)
        {
            EventObj evenObj = _eventChildren[i];
            // While _isEditor is false, every child goes through CheckPrerequisites.
            if (!_isEditor)
            {
                CheckPrerequisites(evenObj);
            }
        }
    }

    /// <summary>
    /// Picks CurEventIndex from the object's EventIDs, then shows or hides the object. In the scan,
    /// a lottery event is taken at once. A Conversation is taken at once when it is the only id.
    /// Otherwise a Conversation whose conditions are both "none" is a low-priority fallback, and
    /// one with both passing and at least one actually met is a higher-priority fallback. Other
    /// kinds are taken when both conditions pass and they are not already flagged or finished; a
    /// permanent one ends the scan, and a non-permanent one can be overridden by later ids.
    /// </summary>
    public void CheckPrerequisites(EventObj _obj)
    {
        if (_obj.EventIDs.Count <= 0) return;

        // int.Parse throws on an id string that is not an integer.
        baseEvent Event = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[0]));
        int _scondIndex = -1;
        int _thirdIndex = -1;
        int _maxindex = _obj.EventIDs.Count;

        bool bFlag = false;

        for (int i = 0; i < _maxindex; i++)
        {
            Event = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[i]));

            // Events with ID 0 are skipped and never chosen.
            if (Event.ID == 0)
                continue;

            if (Event.Kind == E_EventKind.EventLottery)
            {
                bFlag = true;
                _obj.CurEventIndex = i;
                break; //因為只會指定其中一個物件是幸運事件
            }
            else if (Event.Kind == E_EventKind.Conversation)
            {
                if (_obj.EventIDs.Count > 1)
                {
                    // Both conditions are "none" here (0 and 0). The later of such entries becomes
                    // the lowest-priority fallback.
                    if (CheckPrerequisitesCondition(Event, 0).Equals(0) && CheckPrerequisitesCondition(Event, 1).Equals(0))
                    {
                        //前提條件皆符合 //跳過，去找下一個前提條件
                        _scondIndex = i;
                    }
                    else if (CheckPrerequisitesCondition(Event, 0).Equals(1) || CheckPrerequisitesCondition(Event, 0).Equals(0))
                    {
                        // Both conditions pass (0 or 1) and they are not both 0, so at least one
                        // is actually met. This fallback outranks _scondIndex.
                        if (CheckPrerequisitesCondition(Event, 1).Equals(1) || CheckPrerequisitesCondition(Event, 1).Equals(0))
                        {
                            _thirdIndex = i;
                        }
                        else
                            continue;
                    }
                    else
                        continue;
                }
                else
                {
                    bFlag = true;
                    _obj.CurEventIndex = i;
                    break;
                }
            }
            else
            {
                if (CheckPrerequisitesCondition(Event, 0).Equals(-1)
                    || CheckPrerequisitesCondition(Event, 1).Equals(-1))
                {
                    continue;
                }
                else
                {
                    // Activity and Battle events stay selectable after being triggered. Other
                    // kinds are skipped once the save flags record them.
                    if (Event.Kind != E_EventKind.Activity && Event.Kind != E_EventKind.Battle && ManagerSave.Flags.ChcekEvent(Event.ID))
                    {
                        continue;
                    }

                    if (Event.Timing == E_EventTiming.IsPermanent)
                    {
                        bFlag = true;
                        _obj.CurEventIndex = i;
                        break;
                    }
                    else
                    {
                        if (HasFlag(E_PrerequisitesKind.Event, Event.ID))
                        {
                            continue;
                        }

                        if (IsMissiondone(Event.MarkFinishedMissionID)) continue;

                        bFlag = true;
                        _obj.CurEventIndex = i;
                    }
                }
            }
        }
        // Fallback example: ids [A,B], where A is a Conversation with both conditions None and B
        // has condition 0 met. Then _scondIndex=0 and _thirdIndex=1, and index 1 is chosen. If
        // nothing qualifies, CurEventIndex is left as it was and Event is the last event looked up
        // in the loop.
        if (bFlag)
        {
            Event = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
        }
        else
        {
            if (_thirdIndex != -1)
            {
                _obj.CurEventIndex = _thirdIndex;
                Event = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
            }
            else
            {
                if (_scondIndex != -1)
                {
                    _obj.CurEventIndex = _scondIndex;
                    Event = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
                }
            }
        }

        bool isAllAccord = false;
        bool isAllAccord1 = false;


        // 幸運抽獎編輯特判
        bool isLottery = Event.Kind == E_EventKind.EventLottery;
        // A lottery object is shown unless it is already in LotteryEventObjList, in which case it
        // is hidden.
        if (isLottery)
        {
            isAllAccord = true;
            isAllAccord1 = true;

            EventObj lotteryObj = LotteryEventObjList.Find(x => x == _obj);
            if (lotteryObj)
            {
                isAllAccord = false;
                isAllAccord1 = false;
            }
        }
        else
        {
            // Non-permanent events hide their object once used. A MixMission hides when its
            // mission flag exists with Step 1; any other kind hides as soon as its event flag
            // exists.
            if (Event.Timing == E_EventTiming.NotPermanent)
            {
                //mix
                bool isMix = Event.Kind == E_EventKind.MixMission;
                if (isMix)
                {
                    bool hasMissionFlag = HasFlag(E_PrerequisitesKind.Mission, Event.MixMissionID);
                    if (hasMissionFlag)
                    {
                        if (CheckMissionFinished(Event.MixMissionID))
                        {
                            _obj.SetActive(false);
                            return;
                        }
                    }
                }
                else
                {
                    bool hasFlag = HasFlag(E_PrerequisitesKind.Event, Event.ID);
                    if (hasFlag)
                    {
                        _obj.SetActive(false);
                        return;
                    }
                }
            }

            // The object is visible only when neither condition returns -1 (not met).
            isAllAccord = CheckPrerequisitesCondition(Event, 0).Equals(-1) ? false : true;
            isAllAccord1 = CheckPrerequisitesCondition(Event, 1).Equals(-1) ? false : true;
        }

        if (isAllAccord && isAllAccord1)
        {
            // The object is only activated if it is not already active.
            if (!_obj.gameObject.activeSelf) _obj.SetActive(true);
        }
        else
        {
            _obj.SetActive(false);
        }
    }

    // 0 是無條件, 1 是符合, -1 是不符合
    private int CheckPrerequisitesCondition(baseEvent _event, int conditionindex)
    {
        // Start and end strings are parsed exactly as "yyyyMMddHHmm". A string in any other shape
        // makes ParseExact throw.
        IFormatProvider format = new CultureInfo("zh-TW", true);
        // Starts at -1, so any kind without a matching branch, such as Achievement, counts as not
        // met.
        int accordco = -1;

        switch (_event.PrerequisitesKind[conditionindex])
        {
            // Callers only ever pass condition index 0 or 1, so each event needs at least two
            // entries in PrerequisitesKind and Prerequisites.
            case E_PrerequisitesKind.None:
                {
                    accordco = 0;
                }
                break;
            case E_PrerequisitesKind.Owner:
                {
                    if (HasItem(_event.Prerequisites[conditionindex].OwnerKind,
                                             _event.Prerequisites[conditionindex].OwnerID,
                                             _event.Prerequisites[conditionindex].OwnerValue))
                    {
                        accordco = 1;
                    }
                }
                break;
            case E_PrerequisitesKind.Event:
                {
                    if (HasFlag(_event.PrerequisitesKind[conditionindex],
                                            _event.Prerequisites[conditionindex].MissionID))
                    {
                        accordco = 1;
                    }
                }
                break;
            case E_PrerequisitesKind.Achievement:
                break;
            case E_PrerequisitesKind.DayOfWeek:
                {
                    // Weeks is indexed by the server day cast to int, so it needs an entry for
                    // every value that day can take.
                    if (_event.Prerequisites[conditionindex].Weeks[(int) ManagerMain.GameMain.ServerDay])
                        accordco = 1;
                }
                break;
            case E_PrerequisitesKind.DateTime:
                {
                    DateTime start = DateTime.ParseExact(_event.Prerequisites[conditionindex].DateStart, "yyyyMMddHHmm", format);
                    DateTime end = DateTime.ParseExact(_event.Prerequisites[conditionindex].DateEnd, "yyyyMMddHHmm", format);

                    double startcalc = (Util.DateTimeHelper.DateTimeNow - start).TotalSeconds;
                    double endcalc = (Util.DateTimeHelper.DateTimeNow - end).TotalSeconds;
                    // The window includes the start and excludes the end: when the current time
                    // equals the start the condition is met, and when it equals the end it is not.
                    if (startcalc >= 0 && endcalc < 0)
                    {
                        accordco = 1;
                    }
                }
                break;
            case E_PrerequisitesKind.BetweenChapters:
                {   //不顯示物件判斷
                    // Met while the "from" event is flagged (or "from" is 0) and the "to" event is
                    // not yet flagged.
                    if (HasFlag(_event.PrerequisitesKind[conditionindex],
                                            _event.Prerequisites[conditionindex].BetweenEventFrom) || _event.Prerequisites[conditionindex].BetweenEventFrom == 0)
                    {
                        if (!HasFlag(_event.PrerequisitesKind[conditionindex],
                                            _event.Prerequisites[conditionindex].BetweenEventTo))
                        {
                            accordco = 1;
                        }
                    }
                }
                break;
            case E_PrerequisitesKind.Mission:
                {
                    // Step 3 means "mission not recorded at all"; any other step requires a
                    // recorded flag whose Step equals it.
                    if (_event.Prerequisites[conditionindex].FinishedMissionStep == 3)
                    {
                        if (!HasFlag(E_PrerequisitesKind.Mission,
                                            _event.Prerequisites[conditionindex].FinishedMissionID))
                        {
                            accordco = 1;
                        }
                    }
                    else //找種類下的狀態相同 產生true
                    {
                        if (HasFlag(E_PrerequisitesKind.Mission,
                                                _event.Prerequisites[conditionindex].FinishedMissionID) && CheckMissionStep(_event.Prerequisites[conditionindex].FinishedMissionID, _event.Prerequisites[conditionindex].FinishedMissionStep))
                        {
                            accordco = 1;
                        }
                    }

                }
                break;
        }
        return accordco;
    }

    /// <summary>
    /// Returns true when the player owns a matching entry. Characters need Level at least _value,
    /// Items need OwnerCount at least _value and Materials need Count at least _value. Equips match
    /// on DataID alone, and any other kind returns false.
    /// </summary>
    private bool HasItem(E_OwnerKind _kind, int _id, int _value)
    {
        bool accord = false;
        int tempindex = -1;
        switch (_kind)
        {
            case E_OwnerKind.Character:
                {
                    tempindex = ManagerSave.Player.Characters.FindIndex(delegate(unitCharacter x) { return x.DataID.Equals(_id) && !(x.Level < _value); });
                }
                break;
            case E_OwnerKind.Equip:
                {
                    tempindex = ManagerSave.Player.Equips.FindIndex(x => x.DataID.Equals(_id));
                }
                break;
            case E_OwnerKind.Item:
                {
                    tempindex = ManagerSave.Player.Items.FindIndex(x => x.DataID.Equals(_id) && !(x.OwnerCount < _value));
                }
                break;
            case E_OwnerKind.Material:
                {
                    tempindex = ManagerSave.Player.Materials.FindIndex(x => x.DataID.Equals(_id) && !(x.Count < _value));
                }
                break;
        }
        accord = !tempindex.Equals(-1);
        return accord;
    }

    #region Missiondone Flag

    /// <summary>
    /// Id 0 means no mission is tied to the event, so it never counts as done. Otherwise it is done
    /// only when the mission flag exists with Step 1.
    /// </summary>
    public bool IsMissiondone(int _id)
    {
        if (_id == 0) return false;

        bool accord = HasFlag(E_PrerequisitesKind.Mission, _id);
        if (accord)
        {   //有該通關事件判斷是否已經通關過 預期通關設定必須為通關過
            if (CheckMissionFinished(_id))
                return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Event and BetweenChapters both search EventFlags. Kinds without a case return false.
    /// </summary>
    public bool HasFlag(E_PrerequisitesKind _kind, int _id)
    {
        bool accord = false;
        int tempindex = -1;
        switch (_kind)
        {
            case E_PrerequisitesKind.Event:
                {
                    tempindex = ManagerSave.Flags.EventFlags.FindIndex(x => x.EventID.Equals(_id));
                }
                break;
            case E_PrerequisitesKind.Achievement:
                {
                    tempindex = ManagerSave.Flags.AchievementFlags.FindIndex(x => x.DataID.Equals(_id));
                }
                break;
            case E_PrerequisitesKind.BetweenChapters:
                {
                    tempindex = ManagerSave.Flags.EventFlags.FindIndex(x => x.EventID.Equals(_id));
                }
                break;
            case E_PrerequisitesKind.Mission:
                {
                    tempindex = ManagerSave.Flags.MissionFlags.FindIndex(x => x.ID.Equals(_id));
                }
                break;
        }
        accord = !tempindex.Equals(-1);
        return accord;
    }

    /// <summary>
    /// Only the first flag with this id is checked, and Step 1 is treated as finished.
    /// </summary>
    public bool CheckMissionFinished(int _missionid)
    {
        int tempindex = -1;
        tempindex = ManagerSave.Flags.MissionFlags.FindIndex(x => x.ID.Equals(_missionid));
        if (!tempindex.Equals(-1))
        {
            unitMission flag = ManagerSave.Flags.MissionFlags[tempindex];
            if (flag.Step == 1)
            { //已經完成
                return true;
            }
        }
        return false;
    }

    public bool CheckMissionStep(int _missionid, int _step)
    {
        int tempindex = -1;
        tempindex = ManagerSave.Flags.MissionFlags.FindIndex(x => x.ID.Equals(_missionid));
        if (!tempindex.Equals(-1))
        {
            unitMission flag = ManagerSave.Flags.MissionFlags[tempindex];
            if (flag.Step == _step)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the end conversation. When it closes, it continues into the reward event if one is
    /// pending, otherwise into FinishTalk. With no end talk, it goes straight to the reward event.
    /// </summary>
    void _StartEndTalk()
    {
        ShowEventPanel();
        if (_endTalk == 0)
        {
            if (!_endRewardEvent.Equals(0))
            {
                _EndRewardEvent();
            }
            return;
        }

        baseConversation conversation = ManagerData.GameData.GetConversation(_endTalk);

        Action callback = null;
        if (!_endRewardEvent.Equals(0))
        {
            callback = _EndRewardEvent;
        }
        else
        {
            callback = FinishTalk;
        }

        CanvasControl.Instance.HidePanel<BlockPanel>();
        //Play
        _bEventManagerIsBusy = true;
        TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
        if (panel != null)
        {
            panel.Play(conversation, callback, null);
            // A conversation that opens on a background also gets a black LoadingPanel shown on
            // top.
            if (conversation.FirstTalkHaveBackground)
            {
                LoadingPanel loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
                if (loadingPanel != null)
                {
                    loadingPanel.Refresh(LoadingParam.BlackParam);
                }
            }
        }
        // Zeroed so a second call does not replay the same talk.
        _endTalk = 0;
    }

    /// <summary>
    /// A teleport entry with a LocalizeMapName replaces the title from map data. The board's close
    /// callback finishes scene entry.
    /// </summary>
    void _StartDisplayStreetName()
    {
        string MapSrtreetName = ManagerData.GameData.GetMapNameFromMapData(_SceneryName);
        string TitleName = ManagerData.GameData.GetLocationNameFromMapData(_SceneryName);

        EventTeleport eventTeleport = Singleton<TeleportSingleton>.Instance.GetEventTeleport();
        if (eventTeleport != null && !string.IsNullOrEmpty(eventTeleport.LocalizeMapName))
        {
            TitleName = LocalizeManager.Instance.GetMessage(eventTeleport.LocalizeMapName);
        }

        ManagerUI.GameUI.ChapterTitlePanel.SetContentMessage(TitleName, MapSrtreetName);
        ManagerUI.GameUI.ChapterTitlePanel.BoardOpen(() =>
        {
            _bEventManagerIsBusy = false;
            ResetEventObjectActioning();
            Util.FrameworkManager.Instance.SendMessage("EventEntryFinished");
            CanvasControl.Instance.HidePanel<BlockPanel>();
            ShowEventPanel();
	    });
    }

    void _StartBattleFailedTalk()
    {
        Debug.Log("_StartBattleFailedTalk ID:" + _endfailedTalk);
        if (_endfailedTalk == 0)
        {
            return;
        }

        baseConversation conversation = ManagerData.GameData.GetConversation(_endfailedTalk);

        CanvasControl.Instance.HidePanel<BlockPanel>();
        TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
        // When the battle NPC was restored, the talk is anchored to it and the NPC is marked
        // processing until FinishTalk; otherwise the talk plays without an anchor.
        if (_BattleEventNpc)
        {
            _BattleEventNpc._processingAction = true;
            if (panel != null)
            {
                panel.Play(conversation, FinishTalk, _BattleEventNpc.transform);
            }
        }
        else
        {
            if (panel != null)
            {
                panel.Play(conversation, FinishTalk);
            }
        }
        _endfailedTalk = 0;
    }

    /// <summary>
    /// 顯示事件面板
    /// </summary>
    void ShowEventPanel()
    {
        // Does nothing outside the MainEvent scene, and never opens a second EventPanel when one
        // is already found.
        if (!Util.SceneHelper.CheckScene(E_Scene.MainEvent))
            return;

        EventPanel panel = CanvasControl.Instance.FindPanel<EventPanel>();
        if (panel == null)
        {
            CanvasControl.Instance.ShowPanel<EventPanel>("UGuiPrefabs/EventPanel");
        }
    }

    /// <summary>
    /// Common talk-end cleanup: it clears both NPCs' processing flags and the busy flag, then runs
    /// the map-open hint for _lastevent once.
    /// </summary>
    void FinishTalk()
    {
        ShowEventPanel();
        if (_BattleEventNpc)
        {
            _BattleEventNpc._processingAction = false;
        }
        if (_CancelEventNpc)
        {
            _CancelEventNpc._processingAction = false;
        }
        _bEventManagerIsBusy = false;

        //任務是該場景最後一個任務 且有感情狀況下 按照order排列顯示開啟新場景提示訊息
        Util.EventHelper.CheckMapOpenAndShowHint(_lastevent);
        _lastevent = 0;
    }

    /// <summary>
    /// Ends early with busy cleared when there is no reward id or the save flags already record the
    /// event. Otherwise the restored battle NPC performs its action. With no such NPC, a temporary
    /// EventObj is added to this GameObject, given the reward id at Easy difficulty, and destroyed
    /// in its completion callback, which also runs the map-open hint.
    /// </summary>
    void _EndRewardEvent()
    {
        if (_endRewardEvent.Equals(0))
        {
            _bEventManagerIsBusy = false;
            return;
        }

        //之前有觸發過的回應事件一律中斷
        if(ManagerSave.Flags.ChcekEvent(_endRewardEvent))
        {
            _bEventManagerIsBusy = false;
            return;
        }

        _bEventManagerIsBusy = false;
        if (_BattleEventNpc)
        {
            _BattleEventNpc.EventAction();
        }
        else
        {
            //將給獎事件包成一個臨時EventObj
            EventObj _eventLauncher = gameObject.AddComponent<EventObj>();

            _eventLauncher.EventSceneSystem = false;
            _eventLauncher.SetEventID(_endRewardEvent, eBattleDifficulty.Easy);
            //添加回調判定冒險之書，由提示列出現後再顯示冒險之書動畫(畫面不衝突比較好)
            _eventLauncher.DynamicAction(() =>
            {
                Destroy(_eventLauncher);

                //任務是該場景最後一個任務 且有感情狀況下 按照order排列顯示開啟新場景提示訊息
                Util.EventHelper.CheckMapOpenAndShowHint(_lastevent);
                _lastevent = 0;                
            });
        }
    }

    public void PlayTransition(bool _isReverse)
    {
        // Shows the LoadingPanel with the enter-scene parameters and plays the scene-change sound.
        LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        panel.Refresh(LoadingParam.EnterSceneParam);
        UIAudioHelper.Play(eAudioType.ChangeScene);
    }

    /// <summary>
    /// True when any enabled child is mid-action or the manager itself is busy.
    /// </summary>
    public bool CheckHasEventObjectActioning()
    {
        int length = _eventChildren.Length;
        for (int i = 0; i < length; ++i)
        {
            if(_eventChildren[i].enabled && _eventChildren[i]._processingAction)
            {
                return true;
            }
        }

        if (_bEventManagerIsBusy)
            return true;

        return false;
    }

    public void ResetEventObjectActioning()
    {
        int length = _eventChildren.Length;
        for (int i = 0; i < length; ++i)
        {
            // The null check skips children that have been destroyed.
            if (_eventChildren[i])
            {
                _eventChildren[i]._processingAction = false;
            }            
        }
    }

    //用於排除顯示圖中的事件，要保護玩家可能觸發的事件
    public bool CheckEventPreCondition(baseEvent inEvent)
    {
        // Uses the same pass rule as object visibility: neither of the two conditions may return
        // -1.
        bool isAllAccord1 = CheckPrerequisitesCondition(inEvent, 0).Equals(-1) ? false : true;
        bool isAllAccord2 = CheckPrerequisitesCondition(inEvent, 1).Equals(-1) ? false : true;
        return (isAllAccord1 && isAllAccord2);
    }

    //用於顯示顯示圖之外的事件提示
    public List<EventHintData> GetOutofRangeScreenEventObject()
    {
        // Collects hints for enabled objects that are far to the side but near the camera's
        // height. With an X distance of 12, the scaled value is 1200, which is above 1136 and so
        // included, provided the Y distance is under 15. Objects whose hint kind is -1 are
        // skipped.
        List<EventHintData> result = new List<EventHintData>();
        int length = _eventChildren.Length;
        for (int i = 0; i < length; ++i)
        {
            if (!_eventChildren[i].enabled)
                continue;

            float fXDist = _eventChildren[i].GetMainCameraDistX();
            float fYDist = _eventChildren[i].GetMainCameraDistY();
            float fXScreenDis = Mathf.Abs(fXDist) * 100.0f;
            if (fXScreenDis > 1136.0f && Mathf.Abs(fYDist) < 15.0f)
            {
                EventHintData hintdata = new EventHintData();
                hintdata.hintkind = _eventChildren[i].GetHintKind();
                if (hintdata.hintkind == -1)
                    continue;

                hintdata.fdist = fXDist;
                // A positive X distance sets bRight to false, and a zero or negative one sets it
                // to true.
                if (fXDist > 0.0f)
                {
                    hintdata.bRight = false;
                }
                else
                {
                    hintdata.bRight = true;
                }
                hintdata.EventObjTrans = _eventChildren[i].transform.position;
                result.Add(hintdata);
            }
        }
        return result;
    }
}
