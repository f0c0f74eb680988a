/*
 * Runs several independent tutorials, one per E_TutorialFlag value, each moving step by step
 * through table rows. StartTutorial marks a flag's state as started and calls ProcessTutorial.
 * That method advances the step id, loads the row, builds the processor type mapped to the row's
 * Event string, and executes it with OnTutorialStepFinished as its completion callback. The
 * callback may save progress to PlayerPrefs and clears the processor, then either ends the
 * tutorial or leaves it for Update, which starts the next step of any started flag that has no
 * processor. Whether a tutorial counts as finished depends on the bypass switch, the client-side
 * rules and the player's flag bitmask in TutorialInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Obrivel;
using Tutorial;
/// <summary>
/// Completion bitmask with one bit per E_TutorialFlag, at the position equal to the flag's numeric
/// value.
/// </summary>
public class TutorialInfo
{
    public int TutorialFlags = 0;

    public static int FlagToValue(E_TutorialFlag inFlag)
    { 
        // A flag whose value is 3 maps to 1 << 3 = 8. Because the mask is an int, only flag values
        // 0 to 31 get separate bits, and C# uses only the low five bits of the shift count, so 32
        // would map back to bit 0.
        return (1 << (int)inFlag);
    }

    public bool GetFlag(E_TutorialFlag inFlag)
    {
        int value = FlagToValue(inFlag);
        // This is true only when that bit is set. With TutorialFlags = 10 (bits 1 and 3), flag 3
        // gives 10 & 8 = 8, so the result is true.
        return value == (TutorialFlags & value);
    }

    public void SetFlag(E_TutorialFlag inFlag, bool inOnOff)
    {
        int value = FlagToValue(inFlag);

        if (inOnOff)
        {
            TutorialFlags |= value;
        }
        else
        {
            // Only that bit is cleared and the other bits keep their values.
            TutorialFlags &= ~value;
        }
    }
}

public class TutorialManager : Util.Framework
{
    public const string EVENT_BUTTON = "BUTTON";
    public const string EVENT_TALK = "TALK";
    public const string EVENT_UI = "UI";
    public const string EVENT_MESSAGE = "MESSAGE";
    public const string EVENT_WAIT_GAME_EVENT = "WAIT_GAME_EVENT";
    public const string EVENT_WAIT = "WAIT";
    public const string EVENT_GRID_BUTTON = "GRID_BUTTON";
    public const string EVENT_GRID_BUTTON_CHILD = "GRID_BUTTON_CHILD";
    public const string EVENT_GENERAL_ICON = "GENERAL_ICON";
    public const string EVENT_CHARACTER_ICON = "CHARACTER_ICON";
    public const string EVENT_FRAGMENT_ICON = "FRAGMENT_ICON";
    public const string EVENT_PET_IN_BASE = "PET_IN_BASE";
    public const string EVENT_BATTLE_START = "BATTLE_START";
    public const string EVENT_BATTLE_PAUSE = "BATTLE_PAUSE";
    public const string EVENT_BATTLE_RESUME = "BATTLE_RESUME";
    public const string EVENT_BATTLE_FULL_AP = "BATTLE_FULL_AP";
    public const string EVENT_FIGHTER = "FIGHTER";
    public const string EVENT_RIGHT_ROOM = "RIGHT_ROOM";
    public const string EVENT_TIP = "TIP";
    public const string EVENT_BUTTON_EXEC = "BUTTON_EXEC";
    public const string EVENT_EVENT_OBJECT = "EVENT_OBJECT";
    public const string EVENT_FINISH = "FINISH";
    /// <summary>
    /// Step id that marks a tutorial as complete; IsClientTutorialFinished treats any id at or
    /// above it as finished.
    /// </summary>
    public const int TutorialFinishedId = 999;
    public const string AllTutorialByPassKey = "AllTutorialByPass";
    /// <summary>
    /// PlayerPrefs key prefix for each tutorial; GetTutorialKey appends the flag's enum name.
    /// </summary>
    public const string TutorialIdKey = "TutorialId_";

    /// <summary>
    /// Runtime state for one flag. Id is -1 until it is loaded, which tells GetTutorialId to read
    /// PlayerPrefs. Processor is set while a step runs. Start stays true from StartTutorial until
    /// OnTutorialStepFinished ends the tutorial.
    /// </summary>
    public class TutorialState
    { 
        public E_TutorialFlag Flag;
        public int Id = -1;
        public TutorialTableData Data;
        public Tutorial.BaseTutorialProcessor Processor;
        public bool Start;
    }

    /// <summary>
    /// One game-event subscription per flag; a later RegisterGameEvent for the same flag replaces
    /// its name and callback.
    /// </summary>
    public class TutorialEvent
    {
        public string Name;
        public Action Callback;
    }

    public static string GetTutorialKey(E_TutorialFlag inFlag)
    {
        return TutorialIdKey + inFlag;
    }

    /// <summary>
    /// Maps a table row's Event string to the processor type built for it; several button-like
    /// events share ButtonTutorialProcessor.
    /// </summary>
    private Dictionary<string, System.Type> _processorMap;
    /// <summary>
    /// Every flag value. Init creates one state for each entry, so _states lookups with these flags
    /// always succeed.
    /// </summary>
    private E_TutorialFlag[] _tutorialFlags;
    private Dictionary<E_TutorialFlag, TutorialState> _states = new Dictionary<E_TutorialFlag, TutorialState>();
    private Dictionary<E_TutorialFlag, TutorialEvent> _tutorialEvents = new Dictionary<E_TutorialFlag, TutorialEvent>();

    public bool AllTutorialByPass
    {
        protected set;
        get;
    }

	void Awake () 
    {
        Init();
	}

	void Update () 
    {
        // Steps run one after another. When a step finishes without ending the tutorial, Start is
        // still true and Processor is null, so on the next frame ProcessTutorial runs the
        // following id. A step whose processor could not be created also leaves Processor null, so
        // that id is skipped on the next frame.
        foreach (E_TutorialFlag flag in _tutorialFlags)
        {
            var state = _states[flag];

            if (state.Start && state.Processor == null)
            {
                ProcessTutorial(flag);
            }
        }
	}

    protected virtual void Init()
    {
        _processorMap = new Dictionary<string, Type>()
        {
            { EVENT_BUTTON, typeof(ButtonTutorialProcessor) },
            { EVENT_GRID_BUTTON, typeof(ButtonTutorialProcessor) },
            { EVENT_GRID_BUTTON_CHILD, typeof(ButtonTutorialProcessor) },
            { EVENT_GENERAL_ICON, typeof(ButtonTutorialProcessor) },
            { EVENT_CHARACTER_ICON, typeof(ButtonTutorialProcessor) },
            { EVENT_FRAGMENT_ICON, typeof(ButtonTutorialProcessor) },
            { EVENT_PET_IN_BASE, typeof(ButtonTutorialProcessor) },
            { EVENT_TALK, typeof(TalkTutorialProcessor) },
            { EVENT_UI, typeof(Tutorial.UiTutorialProcessor) },
            { EVENT_MESSAGE, typeof(Tutorial.MessageTutorialProcessor) },
            { EVENT_WAIT_GAME_EVENT, typeof(Tutorial.WaitGameEventTutorialProcessor) },
            { EVENT_WAIT, typeof(Tutorial.WaitTutorialProcessor) },            
            { EVENT_BATTLE_START, typeof(Tutorial.BattleStartTutorialProcessor) },
            { EVENT_BATTLE_PAUSE, typeof(Tutorial.BattlePauseTutorialProcessor) },
            { EVENT_BATTLE_RESUME, typeof(Tutorial.BattleResumeTutorialProcessor) },
            { EVENT_BATTLE_FULL_AP, typeof(BattleFullApTutorialProcessor) },
            { EVENT_FIGHTER, typeof(FighterTutorialProcessor) },
            { EVENT_RIGHT_ROOM, typeof(RightRoomTutorialProcessor) },
            { EVENT_TIP, typeof(Tutorial.TipTutorialProcessor) },
            { EVENT_BUTTON_EXEC, typeof(Tutorial.ButtonExecTutorialProcessor) },
            { EVENT_EVENT_OBJECT, typeof(Tutorial.EventObjectTutorialProcessor) },
            { EVENT_FINISH, typeof(FinishTutorialProcessor) },
        };

        _tutorialFlags = EnumHelper.GetValues<E_TutorialFlag>();

        foreach (E_TutorialFlag flag in _tutorialFlags)
        {
            var state = new TutorialState();
            state.Flag = flag;
            _states[flag] = state;
        }

        // The setting is stored as an int, where 1 means bypass. A locked tutorial system switch
        // turns bypass on whatever the stored value is.
        AllTutorialByPass = PlayerPrefs.GetInt(AllTutorialByPassKey, 0) == 1;

		if (SystemSwitchHelper.IsLock(eSystemSwitchType.Tutorial))
		{
		    AllTutorialByPass = true;
		}
    }

    protected virtual BaseTutorialProcessor CreateProcessor(E_TutorialFlag inFlag, TutorialTableData inData)
    {
        Type foundType;

        if (_processorMap.TryGetValue(inData.Event, out foundType))
        {
            // The mapped type needs a constructor that takes (E_TutorialFlag, TutorialTableData).
            // An Event string that is not in the map gives null.
            return Activator.CreateInstance(foundType, inFlag, inData) as BaseTutorialProcessor;
        }

        return null;
    }

    public TutorialState GetState(E_TutorialFlag inFlag)
    {
        return _states[inFlag];
    }

    public int GetTutorialId(E_TutorialFlag inFlag)
    {
        var state = GetState(inFlag);

        // The first call reads PlayerPrefs, using 0 when no value is stored. Later calls return
        // the cached id until it is reset to -1.
        if (state.Id >= 0)
        {
            return state.Id;
        }

        state.Id = PlayerPrefs.GetInt(GetTutorialKey(inFlag), 0);

        return state.Id;
    }

    public void SetTutorialId(E_TutorialFlag inFlag, int inId)
    {
        Debug.Log("Set tutorial(" + inFlag + ") Id:" + inId);
        var state = GetState(inFlag);
        // This changes memory only; SaveTutorialId is what writes PlayerPrefs.
        state.Id = inId;
    }

    public virtual void SaveFinsihed(E_TutorialFlag inFlag)
    {
        SetTutorialId(inFlag, TutorialFinishedId);
        SaveTutorialId(inFlag, TutorialFinishedId);
    }

    public virtual void SaveTutorialId(E_TutorialFlag inFlag, int inId)
    {
        Debug.Log("Save(PlayerPrefs) tutorial(" + inFlag + ") Id:" + inId);
        PlayerPrefs.SetInt(GetTutorialKey(inFlag), inId);
    }

    public void ResetAllTutorialId()
    {
        foreach (var pair in _states)
        {
            // After this, every flag reads its id from PlayerPrefs again on its next
            // GetTutorialId.
            pair.Value.Id = -1;
        }
    }

    public void ResetTutorialId(E_TutorialFlag inFlag)
    {
        var state = GetState(inFlag);
        state.Id = -1;
    }

    public bool IsClientSpecialFinished(E_TutorialFlag inFlag)
    {
        int id = GetTutorialId(inFlag);
        var state = GetState(inFlag);

        if (state == null)
        {
            return true;
        }

        // A running tutorial never counts as specially finished, so these rules cannot cut its
        // steps short.
        if (state.Start)
        {
            return false;
        }

        switch (inFlag)
        {
            case E_TutorialFlag.Main:
            case E_TutorialFlag.MainPart2:
                // Main and MainPart2 count as done once the player owns the character with id
                // 12002.
                var unit = ManagerSave.Player.FindCharacter(12002);

                if (unit != null)
                {
                    return true;
                }

                break;

            case E_TutorialFlag.EditTeam:
                //沒武器就別教
                int count = ManagerSave.Player.FindEquipCount(11001);

                if (count == 0)
                {
                    return true;
                }

                break;

            case E_TutorialFlag.EquipReform:
                //1~15關
                if (id < 16)
                {
                    //沒武器就別教
                    count = ManagerSave.Player.FindEquipCount(11001);

                    if (count == 0)
                    {
                        return true;
                    }
                }

                break;
        }

        return false;
    }

    public bool IsClientTutorialFinished(E_TutorialFlag inFlag)
    {
        int id = GetTutorialId(inFlag);

        if (IsClientSpecialFinished(inFlag))
        {
            return true;
        }

        // A saved id of 999 or more gives true, while a saved checkpoint such as 5 gives false.
        bool result = id >= TutorialFinishedId;

        return result;
    }

    public bool IsTutorialFinished(E_TutorialFlag inFlag)
    {
        if (AllTutorialByPass)
        {
            return true;
        }

        var tutorialData = ManagerSave.Player.TutorialData;

        if (IsClientTutorialFinished(inFlag))
        {
            // If the client treats the tutorial as done but the bitmask lacks its bit, the bit is
            // set and a server save is requested with no result callback.
            if (tutorialData.GetFlag(inFlag) == false)
            {
                tutorialData.SetFlag(inFlag, true);
                Debug.Log("Request Save Tutorial(Server):" + ManagerSave.Player.TutorialData.TutorialFlags);
                RequestSaveTutorial(null);
            }
            return true;
        }

        // Otherwise the bit in the player's bitmask alone decides.
        return tutorialData.GetFlag(inFlag);
    }

    public bool IsTuroialDataRunOut(E_TutorialFlag inFlag)
    {
        // This becomes true once the id passes the table's last id for the flag; for example, a
        // last id of 20 and a current id of 21 give true.
        bool result = GetTutorialId(inFlag) > TutorialTableData.GetLastId(inFlag);
        if (result)
        {
            Debug.Log("Tutorial " + inFlag + " Data run out.");
        }

        return result;
    }

    public virtual void HidePanel()
    {
        UGui.CanvasControl.Instance.HidePanel<TutorialPanel>();
    }

    public void StartTutorial(E_TutorialFlag inFlag)
    {
        if (IsTutorialFinished(inFlag))
        {
            return;
        }

        var state = GetState(inFlag);

        if (state.Start)
        {
            return;
        }

        Debug.Log("Start Tutorial : " + inFlag);

        // Processor and Data are cleared before the first step runs, and the id is kept, so the
        // tutorial continues from the loaded id plus one.
        state.Processor = null;
        state.Data = null;
        state.Start = true;

        ProcessTutorial(inFlag);
    }

    protected TutorialTableData GetTableData(E_TutorialFlag inFlag, int inId)
    {
        return TutorialTableData.GetTableData(inFlag, inId);
    }

    protected virtual void LogProgressEvent(E_TutorialFlag inFlag, string inAction, string inEvent, int inId)
    {
        GoogleAnalyticsSingleton.Instance.LogEvent("Tutorial_:" + inFlag, inAction, "Step_" + inId, 0);
    }

    protected void ProcessTutorial(E_TutorialFlag inFlag)
    {
        var state = GetState(inFlag);

        // The id is incremented before the lookup. A stored 0 therefore runs row 1 first, and a
        // saved checkpoint n resumes at row n+1.
        ++state.Id;

        Debug.Log("Tutorial[" + inFlag + "] (" + state.Id + ") start.");

        state.Data = GetTableData(inFlag, state.Id);

        if (state.Data == null)
        {
            Debug.Log("Tutorial[" + inFlag + "] (" + state.Id + ") data is null.");
            // A missing row is treated as a finished step. If the id has passed the table's last
            // id, the tutorial ends; otherwise Start stays true and Update moves on to the next
            // id.
            OnTutorialStepFinished(inFlag);
            return;
        }

        state.Processor = CreateProcessor(inFlag, state.Data);

        if (state.Processor == null)
        {
            Debug.LogWarning("Create TutorialProcess [" + state.Data.Event + "] failed.");
            return;
        }

        // OnTutorialStepFinished is given to the processor as its completion callback.
        state.Processor.Execute(OnTutorialStepFinished);
    }

    public void OnTutorialStepFinished(E_TutorialFlag inFlag)
    {
        var state = GetState(inFlag);

        Debug.Log("Tutorial[" + inFlag + "] (" + state.Id + ") finished.");

        if (state.Data != null)
        {
            LogProgressEvent(inFlag, "Finished", state.Data.Event, state.Id);
        }

        // Only rows with a positive SaveProgress write to PlayerPrefs. They write that value
        // rather than the current id, so a later load resumes after that checkpoint.
        if (state.Data != null && state.Data.SaveProgress > 0)
        {
            SaveTutorialId(inFlag, state.Data.SaveProgress);
        }

        state.Processor = null;
        
        // This check uses the in-memory id, so reaching id 999 or running past the table's last
        // row ends the tutorial. The special rules cannot apply here because Start is still true.
        if (IsClientTutorialFinished(inFlag) || IsTuroialDataRunOut(inFlag))
        {
            Debug.Log("Tutorial " + inFlag + " end.");

            state.Start = false;
            UGui.CanvasControl.Instance.HidePanel<TutorialPanel>();
        }
    }

    private TutorialEvent GetTutorialEvent(E_TutorialFlag inFlag)
    {
        TutorialEvent foundEvent;

        // The entry is created on first use, so each flag has a single entry that is reused.
        if (!_tutorialEvents.TryGetValue(inFlag, out foundEvent))
        {
            foundEvent = new TutorialEvent();
            _tutorialEvents[inFlag] = foundEvent;
        }

        return foundEvent;
    }

    public virtual void RegisterGameEvent(E_TutorialFlag inFlag, string inEventName, Action inCallback)
    {
        var tutorialEvent = GetTutorialEvent(inFlag);

        tutorialEvent.Callback = inCallback;
        tutorialEvent.Name = inEventName;

        // Every registration is routed to OnGameManagerEventReceived, which dispatches by event
        // name.
        FrameworkManager.Instance.RegisterEvent(inEventName, this, OnGameManagerEventReceived);
    }

    public virtual void UnRegisterGameEvent(string inEvnetName)
    {
        foreach (var pair in _tutorialEvents)
        {
            // Every entry with this name is cleared, whichever flag registered it.
            if (pair.Value.Name == inEvnetName)
            {
                pair.Value.Callback = null;
                pair.Value.Name = string.Empty;
            }
        }

        FrameworkManager.Instance.UnRegisterEvent(inEvnetName, this);
    }

    protected virtual void OnGameManagerEventReceived(string inEvent, object inObject)
    {
        // The subscription is dropped at the end of the frame, so the callbacks below still run
        // and the event is handled only once.
        StartCoroutine(ProcessUnRegister(inEvent));

        foreach (var pair in _tutorialEvents)
        {
            if (pair.Value.Name == inEvent && pair.Value.Callback != null)
            {
                pair.Value.Callback();
            }
        }
    }

    protected virtual IEnumerator ProcessUnRegister(string inEvent)
    {
        yield return new WaitForEndOfFrame();

        UnRegisterGameEvent(inEvent);
    }

    public void RequestSaveTutorial(Action<bool> inCallback)
    {
        // Without ManagerConnect.Info the request is skipped and inCallback is never called.
        if (ManagerConnect.Info != null)
        {
            ManagerConnect.Info.RequestSaveTutorial(inCallback);
        }
    }

    public void WaitTime(float inSec, Action inCallback)
    {
        StartCoroutine(ProcessWaitTime(inSec, inCallback));
    }

    protected IEnumerator ProcessWaitTime(float inSec, Action inCallback)
    {
        yield return new WaitForSeconds(inSec);

        if (inCallback != null)
        {
            inCallback();
        }
    }

    public static bool CanShowCharacterInfo()
    {
        // This uses the same ownership check as the Main rule in IsClientSpecialFinished, so
        // owning character 12002 allows it even while the tutorial is unfinished.
        return FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Main) || ManagerSave.Player.FindCharacter(12002) != null;
    }
}
