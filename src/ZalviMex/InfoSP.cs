/*
 * Holds fixed names used as lookup strings: preference or flag keys, a scene name, resource folder
 * paths, emoji sprite names, and music and sound effect names, plus a talk text size and an item
 * display limit.
 */
namespace ZalviMex
{
	/// <summary>
	/// SP에서만 사용하는 것들
	/// </summary>
	public class InfoSP
	{
		/// <summary>
		/// These two are const, so their values are copied into calling code at compile time;
		/// changing them means recompiling the callers, unlike the static readonly fields below.
		/// </summary>
		public const string ShowTraningKey = "ShowTraningType";
		public const string PetInteractiveEventFlag = "PetEventFlag";
		
		public static readonly string PvpSceneName = "777";
		public static readonly int MaxDisplayItemCount = 999;
		
		public static readonly string CrystalToBiscuit = "CrystalToBiscuit";
		public static readonly string CrystalToContinue = "CrystalToContinue";
		
		/// <summary>
		/// Each folder path ends with a slash, so a file name appends directly, e.g.
		/// StageSpritePath + name gives "pictures/chapters/" followed by the name.
		/// </summary>
		public static readonly string StageSpritePath = "pictures/chapters/";
		
		public static readonly string EmojiSpritePath = "emoji/";
		/// <summary>
		/// readonly fixes only the array reference; its entries can still be overwritten at
		/// runtime, and the order determines which name each index selects.
		/// </summary>
		public static readonly string[] EmojiSpriteName = {"驚訝","驚嘆號","問號","汗滴","怒筋","冒汗","三條線","愛心","小花","惱"};
		
		public static readonly string TicketAssetPath = "icons/tickets/";
		
		public static readonly string DefaultStage = "DefaultStage";

		//talk text size
		public static readonly int TalkTextSize = 32;
		
		
		public static readonly string MusicEvent = "02Event";
		public static readonly string MusicOpenMap = "02OpenMap";
		
		public static readonly string MusicBattleResult = "05BattleResult";
		public static readonly string MusicLogin = "08TeamTunTown";

		public static readonly string MusicGameBase = "16MainMenu";
		public static readonly string MusicAlertBattle = "17Conspiracy";
		
		public static readonly string MusicNormalBattle = "61NormalBattle";
		public static readonly string MusicBossBattle = "62BossBattle";
		public static readonly string MusicWinBattle = "63WinBattle";
		public static readonly string MusicLoseBattle = "64LoseBattle";
		public static readonly string MusicPvPBattle = "BattleDrumMusic";
		
		public static readonly string MusicPvPOpening = "PvpOpening";
		
		public static readonly string MusicMissionStart = "40new";
		public static readonly string MusicMissionEnd = "40end";
		
		public static readonly string SfxStartAttack = "SFX_Battle_Start";
		public static readonly string SfxStartSkill = "SFX_Battle_Skill";
		
		public static readonly string SfxBuff = "SFX_Battle_Buff";
		public static readonly string SfxDebuff = "SFX_Battle_Debuff";
		public static readonly string SfxRemoveDebuff = "SFX_battle_Removedebuff";
		
		public static readonly string SfxBossName = "SFX_UI_Bossname";
		public static readonly string SfxBossBoom = "SFX_UI_Bossboom";
	}
}
