/*
 * Defines event table data: basePrerequisites holds one condition loaded from JSON, and baseEvent
 * holds an event's server row plus client localized messages with two prerequisite slots. Both are
 * structs, so each Init writes into the instance it is called on, and baseEvent.Init prepares its
 * prerequisite slots by initializing them in place. The JSON overload resets every field first,
 * then copies the keyed values over it.
 */
using UnityEngine;

using ZalviMex;
using System;
using Cyrivan.Utilitys;



[System.Serializable]
public struct basePrerequisites
{
    public E_OwnerKind OwnerKind;
	public int OwnerID;
	public int OwnerValue;
	public int MissionID;
    public int AchievementID;
	public bool[] Weeks;
	public string DateStart;
    public string DateEnd;
	public int BetweenEventFrom;
	public int BetweenEventTo;
    public int FinishedMissionID;
    public int FinishedMissionStep;

	public void Init()
	{
        OwnerKind = E_OwnerKind.None;
		OwnerID = 0;
		OwnerValue = 0;
		MissionID = 0;
        AchievementID = 0;
        // Seven day flags are allocated here because the JSON overload writes into this array by
        // index rather than creating one.
        Weeks = new bool[7];
		DateStart = string.Empty;
		DateEnd = string.Empty;
		BetweenEventFrom = 0;
		BetweenEventTo = 0;
        FinishedMissionID = 0;
        FinishedMissionStep = 0;
    }

	public void Init(JSONObject _json)
	{
		// Resetting first leaves FinishedMissionID and FinishedMissionStep at zero when the JSON
		// lacks FinishedMissionID.
		Init();
		OwnerKind = (E_OwnerKind)_json["OwnerKind"].IntNum;
		OwnerID = _json["OwnerID"].IntNum;
		OwnerValue = _json["OwnerValue"].IntNum;
		MissionID = _json["MissionID"].IntNum;
        AchievementID = _json["AchievementID"].IntNum;
        // Exactly indices 0 through 6 of the "Weeks" JSON array are read, one per slot of the
        // seven-element array.
        Weeks[0] = _json["Weeks"][0].b;
		Weeks[1] = _json["Weeks"][1].b;
		Weeks[2] = _json["Weeks"][2].b;
		Weeks[3] = _json["Weeks"][3].b;
		Weeks[4] = _json["Weeks"][4].b;
		Weeks[5] = _json["Weeks"][5].b;
		Weeks[6] = _json["Weeks"][6].b;
		DateStart = _json["DateStart"].str;
		DateEnd = _json["DateEnd"].str;
		// The JSON keys here are BetweenEvents_From and BetweenEvents_To, not the field names.
		BetweenEventFrom = _json["BetweenEvents_From"].IntNum;
		BetweenEventTo = _json["BetweenEvents_To"].IntNum;
        // Only FinishedMissionID is tested, and FinishedMissionStep is read whenever it is
        // present.
        if (_json.HasField("FinishedMissionID") == true)
        {
            FinishedMissionID   = _json["FinishedMissionID"].IntNum;
            FinishedMissionStep = _json["FinishedMissionStep"].IntNum;
        }
    }
}

[System.Serializable]
public struct baseEvent
{
    // Client Localize.
    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeSceneryName;
    public baseLocalMessage LocalizeChapterTitle;
    public baseLocalMessage LocalizeChapterName;
    public baseLocalMessage LocalizeConfirmConversation;
    public baseLocalMessage LocalizeStageSlogan1;
    public baseLocalMessage LocalizeStageSlogan2;
    public baseLocalMessage LocalizeActivityInfo;

    // Server Table.
    public int ID;
	public E_EventTiming Timing;
	public int Chances;
	public E_EventKind Kind;
    /// <summary>
    /// Init gives this array and Prerequisites two slots each.
    /// </summary>
    public E_PrerequisitesKind[] PrerequisitesKind; // Svr
    public basePrerequisites[] Prerequisites; // Svr	
	public int[] ConversationID;
	public int FinalEvent;
	public int BattleID;
	public string ChapterIcon;  // CS;
	public string ChapterBackGround; // Cs;
	public string Picture;
	public E_OwnerKind TaskKind;
	public int TaskID;
	public int TaskCount;
	public baseGift Gift;
	public int MixMissionID;
	public int MixListID;
	public bool Enable;
	public int MarkFinishedMissionID;
    public string CharterIndex;
    public string StageIndex;
    public bool bActivityBattle;
    public bool bDailyEvent;
    public string Facial;
    public ActivityRewardImage ActivityReward;
    public bool bActivityRank;
    public string LockEventStatus;   

    public int nStageIndex
    {
        // Parsed on every read with int.Parse; Init's default "1" yields 1.
        get { return int.Parse(StageIndex); }
    }

	public void Init()
	{
		ID = 0;
        Kind = E_EventKind.Battle;
		Timing = E_EventTiming.NotPermanent;
		Chances = 100;
        PrerequisitesKind = new E_PrerequisitesKind[2];
        Prerequisites = new basePrerequisites[2];
        // Init is called through the array index, so it changes the stored element itself and
        // fills that slot's Weeks array.
        Prerequisites[0].Init();
        Prerequisites[1].Init();
        
		// Five conversation slots start at zero.
		ConversationID = new int[5];
		FinalEvent = 0;
		BattleID = 0;
		ChapterIcon = string.Empty;
		ChapterBackGround = string.Empty;
		TaskKind = E_OwnerKind.None;
		TaskID = 0;
		TaskCount = 0;
		Gift.Init();
		MixMissionID = 0;
		MixListID = 0;
		Enable = false;
		MarkFinishedMissionID = 0;
        CharterIndex = "1";
        StageIndex = "1";
        bActivityBattle = false;
        bDailyEvent = false;
        Facial = string.Empty;
        ActivityReward = ActivityRewardImage.None;
        bActivityRank = false;
        LockEventStatus = string.Empty;   

        // Each localized message field is set to a newly constructed baseLocalMessage.
        LocalizeName            = new baseLocalMessage();
        LocalizeSceneryName     = new baseLocalMessage();
        LocalizeChapterTitle    = new baseLocalMessage();
        LocalizeChapterName     = new baseLocalMessage();
        LocalizeConfirmConversation     = new baseLocalMessage();
        LocalizeStageSlogan1    = new baseLocalMessage();
        LocalizeStageSlogan2    = new baseLocalMessage();
        LocalizeActivityInfo    = new baseLocalMessage();
    }
}
