/*
 * Static definition of one character as loaded from game data: base stats, art and Spine
 * references, leader skill, PvP and voice settings, plus localized texts read through
 * baseLocalMessage. Localization keys are built from ID with the format constants. Chat lines sit
 * in one flat array indexed by mood, appetite and a random slot. Because this is a struct, copies
 * share the arrays and the list it holds. Init must run before the array-based getters are used,
 * because a default instance leaves those arrays null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct baseCharacter
{
	public const int ChatMoodCount = 3;
	public const int ChatAppetiteCount = 2;
	public const int ChatRandomCount = 3;
	public const int ChatCount = 18;
	public const int ConversationCount = 3;
	public const int LeaderSkillParaCount = 3;

	//
	// 本地化訊息 start
	//
	public const string LocalizeKeyName = "{0}_Name";
	public baseLocalMessage LocalizeName;
	public string Name{get {return LocalizeName.GetMessage();}}
	/// <summary>
	/// Each key is the ID followed by a suffix; ID 7 gives "7_Name".
	/// </summary>
	public string KeyName{get {return string.Format(LocalizeKeyName, ID);}}
	public const string LocalizeKeyArtTitle = "{0}_ArtTitle";
	public baseLocalMessage LocalizeArtTitle;
	public string ArtTitle{get {return LocalizeArtTitle.GetMessage();}}
	public string KeyArtTitle{get {return string.Format(LocalizeKeyArtTitle, ID);}}
	public const string LocalizeKeyDescription = "{0}_Description";
	public baseLocalMessage LocalizeDescription;
	public string Description{get {return LocalizeDescription.GetMessage();}}
	public string KeyDescription{get {return string.Format(LocalizeKeyDescription, ID);}}
	public const string LocalizeKeyBreed = "{0}_Breed";
	public baseLocalMessage LocalizeBreed;
	public string Breed{get {return LocalizeBreed.GetMessage();}}
	public string KeyBreed{get {return string.Format(LocalizeKeyBreed, ID);}}
	public const string LocalizeKeyLeaderTitle = "{0}_LeaderTitle";
	public baseLocalMessage LocalizeLeaderTitle;
	public string LeaderTitle{get {return LocalizeLeaderTitle.GetMessage();}}
	public string KeyLeaderTitle{get {return string.Format(LocalizeKeyLeaderTitle, ID);}}
	/// <summary>
	/// Conversation and chat keys pad the index to two digits: ID 12 with index 3 gives
	/// "12_03_Conversation".
	/// </summary>
	public const string LocalizeKeyConversation = "{0}_{1:00}_Conversation";
	public baseLocalMessage[] LocalizeConversations;
	public string GetKeyConveration(int inId){return string.Format(LocalizeKeyConversation, ID, inId);}
	public string GetConversation(int inId)
	{
		// An index past the end of the array yields an empty string instead of throwing.
		if(inId >= LocalizeConversations.Length)
			return string.Empty;
		return LocalizeConversations[inId].GetMessage();
	}
	public const string LocalizeKeyChat = "{0}_{1:00}_Chat";
	public baseLocalMessage[] LocalizeChats;
	public string GetKeyChat(int inId){return string.Format(LocalizeKeyChat, ID, inId);}
	public string GetChat(int inId)
	{
		if(inId >= LocalizeChats.Length)
			return string.Empty;
		return LocalizeChats[inId].GetMessage();
	}
	/// <summary>
	/// Chats form blocks of ChatRandomCount lines, one block per mood/appetite pair, so 3 moods × 2
	/// appetites × 3 lines fill the 18 ChatCount slots. Inputs wrap with %, so mood 2 and appetite
	/// 1 give 2*6 + 1*3 = 15, which is the block 15 to 17.
	/// </summary>
	public static int GetChatsId(int inMood, int inAppetite)
	{
		inMood %= ChatMoodCount;
		inAppetite %= ChatAppetiteCount;
		return inMood * ChatAppetiteCount * ChatRandomCount + inAppetite * ChatRandomCount;
	}
	/// <summary>
	/// Adds the random slot, wrapped to 0..2, to the block start: mood 1, appetite 0 and id 4 give
	/// 6 + 1 = 7.
	/// </summary>
	public static int GetChatId(int inMood, int inAppetite, int inId)
	{
		return GetChatsId(inMood, inAppetite) + inId % ChatRandomCount;
	}
	public string[] GetChats(int inMood, int inAppetite)
	{
		int lStartId = GetChatsId(inMood, inAppetite);
		// Returns exactly the three lines of the block; any line past the array end comes back
		// empty.
		return new string[]{GetChat(lStartId), GetChat(lStartId+1), GetChat(lStartId+2)};
	}
	public string GetChat(int inMood, int inAppetite, int inId)
	{
		inId %= ChatRandomCount;
		int lStartId = GetChatsId(inMood, inAppetite);
		return GetChat(lStartId+inId);
	}
	public string RandomChat(int inMood, int inAppetite)
	{
		string[] lChats = GetChats(inMood, inAppetite);
		if(lChats == null || lChats.Length == 0)
			return string.Empty;

		// Random.Range with int bounds excludes the upper bound, so any of the three lines can be
		// picked; the player-name placeholder is then replaced with the saved player name.
		string lChat = lChats[Random.Range(0, lChats.Length)];
		return lChat.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
	}
	//
	// 本地化訊息 end
	//

	public int ID;

	//最高等級，依光石數而定
	public int MaxLevel;	
	public E_Feature Feature;
	public E_Mold Mold;
	public E_GrowClass GrowClass;
	public int BaseHP;
	public int BaseAtk;
	public int BaseDef;
	public int BaseSpeed;
	public int BaseAngry;
	public int[] TalentID;
	public int[] TalentLevel;
	public string IconID;
	public string PictureID;
	public Vector2[] PictureDelta;
	public float TalkScale;		// 談話大小
	public bool[] PictureMirror;
	public baseSpineModule BattleMold;
	public baseSpineModule EventMold;
	public int SummonCount;
	public int TrainingCount;
	public string ChatStrings;
	public bool Enable;

	public Vector2[] MoodOffsetPos;
	public Vector2[] MoodOffsetRot;
	public Vector2[] MoodOffsetScale;

	public eCharacterSize Size;
	public eCreatureType CreatureType;
	public eSexType SexType;
	public eJoinType JoinType;

	public int NormalAttackSkill;
	public Vector2[] FaceOffDelta;
	public int StartFriendShip;
	public string ArtName;

	public int BaseCritical;

	public eLeaderSkill LeaderSkill;
	public float[] LeaderSkillPara;
	public E_Skill_Amount LeaderAmount;
	public int LeaderSkillID;
	public string LeaderIcon;

	public int UnlockEventFlag;
	public int AlbumScaleSize;

	public float PvpPictureScale;
	public bool PvpLeftMirror;
	public bool PvpRightMirror;

	public string VoiceNormal;
	public string VoiceInteractive;

	public List<unitSkill> ExtraSkill;

	/// <summary>
	/// Sets defaults and allocates the arrays at fixed sizes; the chat and conversation getters
	/// depend on these lengths for their bounds checks.
	/// </summary>
	public void Init()
	{
		ID = 0;
		MaxLevel = 0;
		Feature = E_Feature.None;
		Mold = E_Mold.Impulse;
		GrowClass = E_GrowClass.Normal;
		BaseHP = 10;
		BaseAtk = 10;
		BaseDef = 10;
		BaseSpeed = 10;
		BaseAngry = 10;
		TalentID = new int[3];
		TalentLevel = new int[3];
		PictureMirror = new bool[2];
		IconID = PictureID = string.Empty;
		PictureDelta = new Vector2[2];
		PictureDelta[0] = Vector2.zero;
		PictureDelta[1] = Vector2.zero;
		TalkScale = 1.0f;
		PictureMirror[0] = false;
		PictureMirror[1] = false;
		BattleMold.Init();
		EventMold.Init();
		Enable = false;

        // Ten mood slots each get a position offset of (0, 333) and unit scale; rotation offsets
        // stay at Vector2.zero.
        const int lMoodCount = 10;
		MoodOffsetPos = new Vector2[lMoodCount];
		MoodOffsetRot = new Vector2[lMoodCount];
		MoodOffsetScale = new Vector2[lMoodCount];
		for(int i = 0; i < lMoodCount; i ++)
		{
			MoodOffsetPos[i] = new Vector2(0, 333f);
			MoodOffsetScale[i] = new Vector2(1, 1);
		}

		Size = eCharacterSize.Normal;
		CreatureType = eCreatureType.Undefine;

		NormalAttackSkill = 0;
		FaceOffDelta = new Vector2[2];
		FaceOffDelta[0] = Vector2.zero;
		FaceOffDelta[1] = Vector2.zero;
		StartFriendShip = 0;
		ArtName = string.Empty;

		BaseCritical = 0;

		LeaderSkill = eLeaderSkill.None;
		LeaderSkillPara = new float[(int)baseCharacter.LeaderSkillParaCount];
		for(int i = 0; i < LeaderSkillPara.Length; i ++)
			LeaderSkillPara[i] = 0;
		LeaderAmount = E_Skill_Amount.Unit;
		LeaderSkillID = 0;
		LeaderIcon = string.Empty;

		SexType = eSexType.UnDefine;
		JoinType = eJoinType.Bronze;
		UnlockEventFlag = 0;
		AlbumScaleSize = 100;

		LocalizeName = new baseLocalMessage();
		LocalizeArtTitle = new baseLocalMessage();
		LocalizeDescription = new baseLocalMessage();
		LocalizeBreed = new baseLocalMessage();
		LocalizeLeaderTitle = new baseLocalMessage();
		// One message object is created per conversation and chat slot, so GetConversation and
		// GetChat can index any slot below ConversationCount and ChatCount.
		LocalizeConversations = new baseLocalMessage[baseCharacter.ConversationCount];
		for(int i = 0; i < baseCharacter.ConversationCount; i ++)
			LocalizeConversations[i] = new baseLocalMessage();
		LocalizeChats = new baseLocalMessage[ChatCount];
		for(int i = 0; i < ChatCount; i ++)
			LocalizeChats[i] = new baseLocalMessage();

		PvpPictureScale = 1;
		PvpLeftMirror = PvpRightMirror = false;

		VoiceNormal = VoiceInteractive = string.Empty;

		ExtraSkill = new List<unitSkill>();
	}
}
