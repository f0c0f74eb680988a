using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UGui;
using Xunit;
using ZalviMex;
using ZalviMex.NetworkData;

namespace Game.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test. Every test therefore gets its own server, started
	/// before it and stopped after it, and an empty error list.
	/// </summary>
	public class AdventureTests : IDisposable
	{
		readonly GameServer.Server server = new GameServer.Server();
		readonly List<string> errors = new List<string>();

		public AdventureTests()
		{
			server.Start(0);
			// logMessageReceived is static, so Dispose must take the handler off. If it stays on,
			// errors from later tests would land in this test's list.
			Application.logMessageReceived += OnLog;
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			server.Stop();
		}

		void OnLog(string message, string stack, LogType type)
		{
			// Only errors and exceptions fail a test. Warnings and plain logs never do.
			if (type == LogType.Error || type == LogType.Exception)
				errors.Add(message);
		}

		void NoErrors()
		{
			// Distinct makes an error logged over and over show once in the failure message.
			Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct()));
		}

		static void Run(Host host, params string[] lines) { StartTests.Run(host, lines); }

		Host InTheMainRoom(string name = "Tester") { return StartTests.FirstRun(server.Address, name); }

		/// <summary>From the main room, through the adventure map to the park (map 1).</summary>
		Host OnTheMap()
		{
			Host host = InTheMainRoom();
			Run(host, "send MainGameBasePanel OnButtonAdentureClicked", "wait 1", "send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/1", "wait 8");
			return host;
		}

		/// <summary>From the map, home to the main room and into the stage menu's first chapter.</summary>
		static void ToTheStageMenu(Host host)
		{
			Run(host, "send EventPanel(Clone) OnOpenMapButtonClicked", "wait 1", "send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/Base", "wait 8",
				"send MainGameBasePanel OnButtonQuestClicked", "wait 2", "send MBPage OnButtonMainBattleCharterUIClicked ChapterBarPrefab_0", "wait 1");
		}

		/// <summary>
		/// Matches only while the button can be pressed. A disabled one lists as "[button, off]",
		/// and that text does not contain "[button]".
		/// </summary>
		const string NextStep = "NextStepButton [button]";

		/// <summary>From the main room, the character panel's team page, whose first opening gives the team lesson, tapped through.</summary>
		static readonly string[] TeamLesson = { "send InspectPanel OnButtonHeadClicked", "wait 2",
			"send CharacterInfoPanel(Clone)/MainBoardUiPrefab OnPageButtonClicked PageButtonRoot/_" + (int)ECharacterInfoPage.TeamUp, "wait 1",
			"send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 2" };

		/// <summary>The tap-to-go-on panel over a battle lost.</summary>
		const string LoseTap = "ClickAndNotifyPanel(Clone)";

		/// <summary>From the battle's prepare panel: fight, with no item, at the game's double speed and with auto skills (settings that
		/// the first battle turns on and the next keep), until the victory pages can be tapped on.</summary>
		static string Fight(Host host, bool first = true)
		{
			// The returned screen is what callers assert on. Until does not fail when time runs
			// out.
			Engage(host, first);
			return Until(host, NextStep);
		}

		/// <summary>From the battle's prepare panel to the battle scene: fight, past the notice of no items, with no helper.</summary>
		static readonly string[] ToBattle = { "send MissionPage OnFightingClick", "wait 1", "click ButtonOK", "wait 1", "send PrepareFriendPanel(Clone) OnConfirmClick" };

		/// <summary>From the battle's prepare panel: fight (the first time at double speed with auto skills), until the fight is on.</summary>
		static void Engage(Host host, bool first = true)
		{
			// ToBattle's last step confirms with no helper. A test that checks the helper list
			// sends these steps itself and stops before confirming.
			Run(host, ToBattle);
			// The speed and auto buttons exist only once the battle scene is up.
			host.Execute("wait 8");
			// Both buttons are toggles that later battles keep. Clicking them again on a later
			// battle would switch them back off, so replays pass first: false.
			if (first)
				Run(host, "click SpeedButton", "click AutoButton");
		}

		/// <summary>Runs the game until what is looked for shows on the screen (at most 90 s).</summary>
		static string Until(Host host, string shown)
		{
			// Never throws. If the text has not shown after 90 one-second waits, the last screen
			// comes back without it. If the text is there at once, no wait runs.
			string screen = host.Execute("screen");
			for (int i = 0; i < 90 && !screen.Contains(shown); i++)
			{
				host.Execute("wait 1");
				screen = host.Execute("screen");
			}
			return screen;
		}

		/// <summary>On the battle's prepare panel: the bag's items at those places (in the bag's order) are taken into the battle.</summary>
		static void TakeItems(Host host, params int[] bag)
		{
			Run(host, "send MissionPage OnItemClick", "wait 1");
			// Places count from 0, so TakeItems(host, 1) takes the bag's second item. The battle's
			// item bar then holds the chosen items in slots from 0, in the order given.
			foreach (int i in bag)
				host.Execute("send PrepareItemPanel(Clone) OnBagItemClick IconPrefab_" + i);
			Run(host, "send PrepareItemPanel(Clone) OnReadyClick", "wait 1");
		}

		/// <summary>Taps the battle's item in that slot of the item bar, whose touches the bar's controller takes.</summary>
		static void UseItem(Host host, int slot)
		{
			// Down and up are sent back to back, with no wait between them.
			Run(host, "send MyItemController OnTriggerPointDown " + slot, "send MyItemController OnTriggerPointUp " + slot);
		}

		/// <summary>
		/// Looked up again on each use. After leaving, this finds the battle scene's new
		/// GameBattleMode, or null when no battle is loaded.
		/// </summary>
		static GameBattleMode Battle { get { return UnityEngine.Object.FindObjectOfType<GameBattleMode>(); } }

		/// <summary>Taps the victory pages on as a player would: their button while it can be pressed, a box of the draw and its OK, the
		/// reward page's OK; and leaves the battle.</summary>
		static void Leave(Host host)
		{
			// At most five pages are tapped, and only while the button can be pressed.
			for (int i = 0; i < 5 && host.Execute("screen").Contains(NextStep); i++)
				Run(host, "send VictoryUI OnNextStep", "wait 1");
			// The draw and the reward page are tapped only if they show. Callers that go through
			// them step by step have already passed them.
			if (host.Execute("screen").Contains("DrawingUI"))
				Run(host, "wait 4", "send DrawingUI/GiftContainer/GiftBoxObject_0 OnBoxClick", "wait 3", "send DrawingUI OnOkClick", "wait 1");
			if (host.Execute("screen").Contains("RewardUI"))
				Run(host, "wait 4", "send RewardUI OnOkClick");
			host.Execute("wait 8");
		}

		/// <summary>A start with the game data read, as the battle has it.</summary>
		static void WithData()
		{
			// The host is dropped. Only the data read into ManagerBundle matters to the tests that
			// call this.
			Host host = StartTests.Start();
			ManagerBundle.GameBundle.StartCoroutine(ManagerBundle.GameBundle.Initialize());
			host.Execute("wait 5");
		}

		/// <summary>A fighter as the battle scene holds one, with its Spine body, its skeleton loaded and no buffs.</summary>
		static FighterCommander Fighter(E_Side side)
		{
			var go = new GameObject("Fighter");
			var body = new GameObject("Body", typeof(SkeletonAnimation));
			body.transform.SetParent(go.transform);
			body.GetComponent<SkeletonAnimation>().Init(new SkeletonDataAsset(), "default");
			FighterCommander fighter = go.AddComponent<FighterCommander>();
			fighter.MySide = side;
			// Both buff maps start empty, so no buff from other code reaches these fighters.
			fighter.BuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
			fighter.DeBuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
			return fighter;
		}

		[Fact]
		public void ASingleTargetSkillStrikesOneFoe()
		{
			WithData();
			FighterCommander striker = Fighter(E_Side.Player), foe = Fighter(E_Side.Enemy);
			// The lists are shared: the striker's team is the foe's enemy list, and the other way
			// round. Each side holds only its own fighter, so a One-range skill has only the foe
			// to pick.
			striker.TeamList = foe.EnemyList = new List<FighterCommander> { striker };
			striker.EnemyList = foe.TeamList = new List<FighterCommander> { foe };
			var strike = new baseSkill();
			strike.Init();
			strike.SkillRange = E_Skill_Range.One;
			Assert.Equal(new[] { foe }, striker.SelectSkillTargets(strike));
		}

		[Fact]
		public void AHitTakingTheLastHitPointsKillsTheFighter()
		{
			WithData();
			FighterCommander fighter = Fighter(E_Side.Enemy);
			// A 15-point hit on 10 hit points must leave 0, not -5.
			fighter.Hp = fighter.TempTotalHP = 10;
			fighter.UpdateHitPoint(15);
			Assert.Equal(0, fighter.Hp);
			Assert.True(fighter.IsDead);
		}

		[Fact]
		public void TheAdventureMapTakesTheTeamToTheParkWithItsChapterTitle()
		{
			Host host = OnTheMap();
			Assert.Equal("tsMainEvent", SceneManager.GetActiveScene().name);
			Assert.Equal("城市", ManagerUI.GameUI.ChapterTitlePanel.TitleText.text);
			Assert.Contains("EventPanel(Clone)", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void TalkingToAnEventObjectPlaysItsConversation()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc3 EventAction", "wait 5");
			string screen = host.Execute("screen");
			Assert.Contains("TextBoxName \"喬可\"", screen);
			Assert.Contains("TextTalk \"你好，一起去冒險吧！\"", screen);
			Run(host, "send TalkPanel(Clone)/NormalUI OnClickNext", "wait 2");
			Assert.DoesNotContain("TalkPanel(Clone)", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void ABattleOnTheMapIsWonReportedAndLeadsBackToTheMap()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Assert.Contains("BattleVictoryPanel(Clone)", Fight(host));
			// Battle_NewBegin charged the battle's row its five biscuits; Battle_End answered: the battle's flag, and the event's flag
			// that the server keeps; the row's rewards: coins, creative points and each member's exp
			Assert.Equal(45, ManagerSave.Player.PlayerBiscuit);
			Assert.True(ManagerSave.Flags.HasBattleFlag(100002, eBattleDifficulty.Easy));
			Assert.True(ManagerSave.Flags.ChcekEvent(101011));
			host.Execute("wait 2");
			string screen = host.Execute("screen");
			Assert.Contains("CountUI \"50\"", screen);
			Assert.Contains("ExpText \"(EXP +10)\"", screen);
			Assert.Contains("CtartCount \"3\"", screen);
			// A fresh player's 1000 coins plus the 50 shown gives 1050.
			Assert.Equal(1050, ManagerSave.Player.PlayerCoin);
			Leave(host);
			// Matches the "(EXP +10)" shown for the first member.
			Assert.Equal(10, ManagerSave.Player.FindCharacter(12001).TotalExp);
			Assert.Equal("tsMainEvent", SceneManager.GetActiveScene().name);
			Assert.Contains("EventPanel(Clone)", host.Execute("screen"));
			NoErrors();
		}

		/// <summary>What the park battle's drop and the boxes of its draw may give: coins, yarn, cookies, creative points.</summary>
		static int Held()
		{
			unitPlayer player = ManagerSave.Player;
			return player.PlayerCoin + player.FindMaterialCount(1001) + player.FindItemCount(1001) + player.PlayerCreative;
		}

		[Fact]
		public void TheVictorysDrawOpensABoxAndTheRewardPageShowsItWithTheBattlesDrop()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Fight(host);
			// Battle_NewBegin's lottery: four closed boxes, the first draw free; Battle_End gave the yarn the battle dropped
			Assert.Equal(6, ManagerSave.Player.FindMaterialCount(1001));
			Until(host, "ContinueObject");
			Run(host, "send VictoryUI OnNextStep", "wait 5");
			string screen = host.Execute("screen");
			// Four boxes are numbered 0 to 3, so _3 proves all four are there.
			Assert.Contains("GiftBoxObject_3", screen);
			Assert.Contains("CrystalText \"VictoryPanel_DrawFree\"", screen);
			// Battle_Lottery: one box's gift, given; the next draw costs the first BattleLotteryCrystal
			int held = Held();
			Run(host, "send DrawingUI/GiftContainer/GiftBoxObject_0 OnBoxClick", "wait 3");
			RewardInfo box = UnityEngine.Object.FindObjectOfType<DrawingGiftPage>().OpenBoxList.Single();
			Assert.Equal(held + box.ChangeValue, Held());
			// The next draw costs 10 of the player's 100 crystals.
			Assert.Contains("CrystalText \"10/100\"", host.Execute("screen"));
			// the reward page: the box opened and what the battle gave: coins, points, each member's exp and the yarn
			Run(host, "send DrawingUI OnOkClick", "wait 5");
			screen = host.Execute("screen");
			Assert.Contains("RewardUI", screen);
			// The parentheses are escaped; without that, "(Clone)" would be a group matching
			// "Clone" with no parentheses.
			Assert.Equal(7, Regex.Matches(screen, "GiftBoxObject\\(Clone\\)").Count);
			Assert.Contains("TextName \"毛線\"", screen);
			Run(host, "send RewardUI OnOkClick", "wait 8");
			Assert.Equal("tsMainEvent", SceneManager.GetActiveScene().name);
			NoErrors();
		}

		[Fact]
		public void TheStageMenuReplaysAWonStageAndLeadsBackToTheMainRoom()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Fight(host);
			Leave(host);
			ToTheStageMenu(host);
			Run(host, "send MBStageUi OnButtonMainBattleStageUIClicked StageEntryPrefab_1", "send MBStageUi OnButtonMainBattleStageLaunchClicked", "wait 2");
			Assert.Contains("BattleVictoryPanel(Clone)", Fight(host, false));
			Leave(host);
			Assert.Equal("tsMainGame", SceneManager.GetActiveScene().name);
			// the first win made 初次勝利 done, its badge on: its gift is taken once
			Assert.Contains("NotifyTextCount0 \"1\"", host.Execute("screen"));
			int coins = ManagerSave.Player.PlayerCoin;
			const string take = "send AchievementInfoPanel(Clone) OnGotAchievementButtonClick AchievementPrefab(Clone)";
			Run(host, "send DockPanel OnButtonAchievemntClicked", "wait 2", take, "wait 3");
			// The second take after confirming leaves the coins as they were, which proves the
			// gift is given once.
			Assert.Equal(coins + 100, ManagerSave.Player.PlayerCoin);
			Run(host, "send RewardPanel(Clone) OnButtonConfirmClicked", take, "wait 3");
			Assert.Equal(coins + 100, ManagerSave.Player.PlayerCoin);
			NoErrors();
		}

		[Fact]
		public void AStageWonWithAllStarsIsSweptAndItsChaptersStarRewardTaken()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc5 EventAction", "wait 2");
			Fight(host);
			Leave(host);
			ToTheStageMenu(host);
			host.Execute("send MBStageUi OnButtonMainBattleStageUIClicked StageEntryPrefab_3");
			Assert.Contains("SweepCount \"今日可掃蕩10次\"", host.Execute("screen"));
			// battle/sweep: the stage's row costs its biscuits, as its battle did, and gives its coins and creative point
			Run(host, "send MBStageUi OnButtonSweepClicked", "wait 1", "click ButtonOK", "wait 3");
			string screen = host.Execute("screen");
			Assert.Contains("SweepCount \"今日可掃蕩9次\"", screen);
			Assert.Contains("TextBiscuit \"40/50\"", screen);
			Assert.Equal((1100, 12), (ManagerSave.Player.PlayerCoin, ManagerSave.Player.PlayerCreative));
			// battle/getNewStarReward: the chapter's three stars are worth ten crystals, once
			Run(host, "send MBStageUi OnButtonGetStarRewardClicked", "wait 2");
			// A fresh player's 100 crystals plus the reward's 10 gives 110.
			Assert.Equal(110, ManagerSave.Player.PlayerCrystal);
			// Once taken, the button is disabled, so the reward cannot be taken twice.
			Assert.Contains("ButtonGetStarReward [button, off]", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void TheActivityPageListsItsStagesAndTakesOneToTheBattlesPreparePanel()
		{
			Host host = InTheMainRoom();
			Run(host, "send MainGameBasePanel OnButtonBaseEventClicked", "wait 2",
				"send ActivityBattlePage OnButtonActivityBattleCharterUIClicked ChapterBarPrefab(Clone)", "wait 1");
			string screen = host.Execute("screen");
			Assert.Contains("StageName \"祭典的挑戰\"", screen);
			Assert.Contains("StageName \"祭典的決戰\"", screen);
			// #1 picks the second bar of that name. The assertion below checks that it is the
			// second stage.
			Run(host, "send ABStageUi OnButtonMainBattleStageUIClicked StageBarPrefab(Clone)#1", "wait 2");
			Assert.Contains("LevelNameText \"祭典的決戰\"", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void TheActivitysRankingListsThePlayersByScore()
		{
			// Bob signs up first. With both at no score, the list puts him first and Tester
			// second.
			InTheMainRoom("Bob");
			Host host = InTheMainRoom();
			Run(host, "send MainGameBasePanel OnButtonBaseEventClicked", "wait 2",
				"send ActivityBattlePage OnButtonActivityBattleCharterUIClicked ChapterBarPrefab(Clone)", "send ABStageUi OnButtonActivityBattleRankUIOpen", "wait 2");
			// Info_ActivityRank: both at no score yet, Bob first in, then Tester
			string screen = host.Execute("screen");
			Assert.Contains("NameText \"Bob\"", screen);
			// Cut from MyRank so the check reads the player's own row, not the list. If MyRank is
			// missing, IndexOf gives -1 and Substring throws.
			Assert.Contains("RankText \"Rank:2\"", screen.Substring(screen.IndexOf("MyRank")));
			NoErrors();
		}

		[Fact]
		public void TheRaidEntryShowsOnceTheTeamLessonIsDoneAndOpensTheRaidPanelWhereItsTicketIsBought()
		{
			// The same data folder makes the later start a returning player with the lessons
			// saved.
			string data = StartTests.Folder();
			Host host = StartTests.FirstRun(server.Address, data: data);
			Assert.DoesNotContain("RaidEventEntryUi", host.Execute("screen"));
			// the team lesson, then the day's reward
			Run(host, TeamLesson);
			Assert.Contains("DailyLoginRewardPanel(Clone)", host.Execute("screen"));
			// the next start finds the lessons finished and shows the entry
			host = StartTests.Start(server.Address, data);
			Run(host, "wait 1", "click GuestTapStartButton", "wait 5");
			Assert.Equal(TutorialManager.TutorialFinishedId, PlayerPrefs.GetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.Main)));
			Assert.DoesNotContain("TutorialPanel(Clone)", host.Execute("screen"));
			// the day's reward was shown today
			Assert.DoesNotContain("DailyLoginRewardPanel(Clone)", host.Execute("screen"));
			Run(host, "send RaidEventEntryUi OnButtonClicked", "wait 1");
			string screen = host.Execute("screen");
			// Cut from the raid panel so another TextCount earlier on the screen cannot match.
			Assert.Contains("TextCount \"0/99\"", screen.Substring(screen.IndexOf("RaidEventPanel(Clone)")));
			// ticket/buy: the count and the top bar's crystals show it at once
			Run(host, "send RaidEventPanel(Clone)/TicketUi OnBuyTicketClicked", "wait 1", "click ButtonOK", "wait 3");
			screen = host.Execute("screen");
			Assert.Contains("TextCount \"1/99\"", screen.Substring(screen.IndexOf("RaidEventPanel(Clone)")));
			// 100 crystals less the ticket's 10 gives 90.
			Assert.Contains("CountCrystalUi \"90\"", screen);
			NoErrors();
		}

		[Fact]
		public void TheQuestTrackerOfTheRightRoomGoesToTheQuestsMap()
		{
			Host host = InTheMainRoom();
			Run(host, "send DockPanel OnButtonToRightRoomClicked", "wait 2", "send RightRoom OnClickGameQuestHint", "wait 1");
			string screen = host.Execute("screen");
			Assert.Contains("QuestTitle \"小花的毛線\"", screen);
			Assert.Contains("ProcessStepText \"0 / 3\"", screen);
			Assert.DoesNotContain("EmptyInfoText", screen);
			// only the quest's row: the row template stays off
			Assert.DoesNotContain("QuestTrackerInfoPrefab\n", screen);
			Run(host, "send GameQuestHintPanel(Clone) OnQuestTrackButtonClick QuestTrackerInfoPrefab(Clone)", "wait 8");
			Assert.Equal("tsMainEvent", SceneManager.GetActiveScene().name);
			Assert.Equal("城市", ManagerUI.GameUI.ChapterTitlePanel.TitleText.text);
			NoErrors();
		}

		/// <summary>
		/// Lines are trimmed, so indentation does not matter. Only clones count, not the template.
		/// </summary>
		static int Hints(string screen, string side) { return screen.Split('\n').Count(l => l.Trim() == side + "HintInfoPrefab(Clone)"); }

		[Fact]
		public void TheParksDoorTakesTheTeamIntoTheRoomAndBack()
		{
			Host host = OnTheMap();
			// the park's battles off screen are hinted at on their side
			string screen = host.Execute("screen");
			// Two battles lie to the right and one to the left. Inside the room, all three are to
			// its left: (0, 3).
			Assert.Equal((2, 1), (Hints(screen, "Right"), Hints(screen, "Left")));
			Run(host, "send Event_1(Clone)/Door TeleportAction", "wait 3");
			screen = host.Execute("screen");
			Assert.Contains("EventTeleportPanel(Clone)", screen);
			Assert.Equal((0, 3), (Hints(screen, "Right"), Hints(screen, "Left")));
			float room = Host.Find("Room").transform.position.x;
			Assert.Equal((room, room), (GameObject.Find("EventCharacter").transform.position.x, Camera.main.transform.position.x));
			Run(host, "send EventTeleportPanel(Clone) OnExitClick", "wait 3");
			Assert.Equal(Host.Find("Door").transform.position.x, GameObject.Find("EventCharacter").transform.position.x);
			// a hint tapped moves the camera to its battle
			const string hint = "RightHintContainer/RightHintInfoPrefab(Clone)";
			float battle = Host.Find(hint).GetComponent<GeneralEventHintInfo>().EventObjectPos.x;
			Run(host, "send EventPanel(Clone) OnGotoEventHint " + hint, "wait 6");
			// The camera is still gliding, so it is compared within 0.2.
			Assert.Equal(battle, Camera.main.transform.position.x, 0.2f);
			NoErrors();
		}

		[Fact]
		public void AnExploreObjectDrawsTheMapsLottery()
		{
			Host host = OnTheMap();
			// the day's chances: between the park's EventLotteryCountMin and Max; the lottery event's gift: 100 coins
			int chances = ManagerSave.Player.GetMaxEventLotteryCount("1");
			Assert.InRange(chances, 1, 3);
			// The count starts at 0 used out of the day's chances.
			Assert.Contains("ExpoleEventText \"0 / " + chances + "\"", host.Execute("screen"));
			Run(host, "send ExpoleEventObject(Clone)/ExpoleEvent EventAction", "wait 3");
			string screen = host.Execute("screen");
			Assert.Contains("ExpoleEventText \"1 / " + chances + "\"", screen);
			Assert.Contains("TextCount \"x100\"", screen);
			// 1000 coins plus the lottery's 100 gives 1100.
			Assert.Equal(1100, ManagerSave.Player.PlayerCoin);
			NoErrors();
		}

		[Fact]
		public void ThePauseStopsTheBattleAndResumingGoesOn()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Engage(host);
			Run(host, "click PauseButton", "wait 1");
			// The enemies' hit points are read while paused; 20 s later they must be the same.
			int[] hp = Battle.EnemyFighters.Select(f => f.Hp).ToArray();
			Run(host, "wait 20");
			Assert.Equal(hp, Battle.EnemyFighters.Select(f => f.Hp).ToArray());
			Run(host, "send BattlePausePanel(Clone) OnFightClick");
			Assert.Contains("BattleVictoryPanel(Clone)", Until(host, NextStep));
			NoErrors();
		}

		[Fact]
		public void HandingInTheParksLastQuestOpensTheBeach()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc6 EventAction", "wait 2", "send QuestResultPanel(Clone) OnButtonCloseClicked", "wait 1");
			// the mission's task took three of the five yarn; the event's gift: 100 coins
			Assert.Equal(2, ManagerSave.Player.FindMaterialCount(1001));
			Assert.Contains("TextCount \"x100\"", host.Execute("screen"));
			Run(host, "send RewardPanel(Clone) OnButtonConfirmClicked", "wait 1");
			Assert.Contains("MapOpenInfoText \"<color=#FF0000>海岸\\n</color> 開放了！\"", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void AHelperPickedFromTheFriendlyBattleListJoinsTheBattle()
		{
			InTheMainRoom("Bob");
			Host host = OnTheMap();
			// the park's battle won unlocks the helpers (UnlockUseFriendLevel)
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Fight(host);
			Leave(host);
			// These are ToBattle's steps without its last one, so the helper list can be read
			// before confirming.
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2", "send MissionPage OnFightingClick", "wait 1", "click ButtonOK", "wait 1");
			Assert.Contains("TextName \"Bob\"", host.Execute("screen"));
			Run(host, "send PrepareFriendPanel(Clone) OnConfirmClick", "wait 8");
			Assert.Equal("Bob", ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerName);
			Assert.Contains(Battle.PlayerFighters, f => f.IsFriend && !f.IsEmpty);
			NoErrors();
		}

		[Fact]
		public void ABattleLeftMidwayIsResumedAtTheNextSignInAndItsWinReachesTheDraw()
		{
			string data = StartTests.Folder();
			Host host = StartTests.FirstRun(server.Address, data: data);
			Run(host, "send MainGameBasePanel OnButtonAdentureClicked", "wait 1", "send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/1", "wait 8",
				"send Event_1(Clone)/Npc2 EventAction", "wait 2");
			// Engage leaves the fight running when the next start, on the same data, takes over.
			Engage(host);
			// the game quits; the next start asks to go on with the battle
			host = StartTests.Start(server.Address, data);
			Run(host, "wait 1", "click GuestTapStartButton", "wait 5", "click ButtonOK");
			Until(host, "ContinueObject");
			Run(host, "send VictoryUI OnNextStep", "wait 5");
			Assert.Contains("GiftBoxObject_3", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void ALostBattleIsContinuedForCrystalsOrGivenUp()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc4 EventAction", "wait 2");
			Engage(host);
			Assert.Contains("BattleLosePanel(Clone)", Until(host, LoseTap));
			Run(host, "send " + LoseTap + " OnClicked", "wait 1");
			// Going on costs 10 of the 100 crystals.
			Assert.Contains("CrystalText \"10/100\"", host.Execute("screen"));
			// continue: Battle_Lazarus, the crystals paid, the team back on its feet and the fight on again
			Run(host, "send BattleAgainPanel(Clone) OnButtonReviveClicked", "wait 3");
			// 100 less 10 gives 90.
			Assert.Equal(90, ManagerSave.Player.PlayerCrystal);
			Assert.DoesNotContain("BattleLosePanel(Clone)", host.Execute("screen"));
			Assert.True(Battle.IsStartFight);
			Assert.All(Battle.PlayerFighters.Where(f => !f.IsEmpty), f => Assert.Equal(f.TempTotalHP, f.Hp));
			// lost again, given up: reported as a loss (no flag), back to the map
			Until(host, LoseTap);
			Run(host, "send " + LoseTap + " OnClicked", "wait 1", "send BattleAgainPanel(Clone) OnButtonRetreatClicked", "wait 8");
			Assert.False(ManagerSave.Flags.HasBattleFlag(100003, eBattleDifficulty.Easy));
			Assert.Equal("tsMainEvent", SceneManager.GetActiveScene().name);
			Assert.Contains("EventPanel(Clone)", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void TheTeamLeadersSkillShowsAtTheStartAndRaisesTheTeam()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			// ToBattle without Engage: the leader's hint shows at the fight's start, before speed
			// and auto are set.
			Run(host, ToBattle);
			// the first pet leads with "AddBaseHp" 10%: its hint over each member as the fight starts
			Assert.Contains("MessageText \"生命+10%\"", Until(host, "生命+10%"));
			// 10% on base hit points: 200 becomes 220.
			Assert.All(Battle.PlayerFighters.Where(f => !f.IsEmpty), f => Assert.Equal(f.BaseInfo.BaseHP * 110 / 100, f.BaseHp));
			// The first battle of this player, so speed and auto are switched on here. The later
			// battle below keeps them.
			Run(host, "click SpeedButton", "click AutoButton");
			Until(host, NextStep);
			Leave(host);
			// home, the second slot's pet made leader on the team page: "AddBaseAttack" 10%
			Run(host, "send EventPanel(Clone) OnOpenMapButtonClicked", "wait 1", "send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/Base", "wait 8");
			// This player has not opened the team page yet, so it still gives the lesson that
			// TeamLesson taps through.
			Run(host, TeamLesson);
			Run(host, "send BattleTeamPage OnSlotLeaderClicked Slots/SlotPrefab_1", "send CharacterInfoPanel(Clone) Close", "wait 3",
				"send MainGameBasePanel OnButtonAdentureClicked", "wait 1", "send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/1", "wait 8",
				"send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Run(host, ToBattle);
			Assert.Contains("MessageText \"攻擊+10%\"", Until(host, "攻擊+10%"));
			// the attack each member strikes with (its equip's added), the first slot's too: set up under this leader's skill, not the last battle's
			Assert.All(Battle.PlayerFighters.Where(f => !f.IsEmpty), f => Assert.Equal(f.BaseInfo.BaseAtk * 110 / 100 + f.EquipInfo.FinalAtk, f.Atk));
			NoErrors();
		}

		[Fact]
		public void TheStandaloneBattleRunsToItsResultWithNoServer()
		{
			// Standalone: the address is not the test server's, and the battle must finish without
			// it.
			var host = new Host("http://127.0.0.1:1", StartTests.Folder()) { Standalone = true };
			host.Start();
			// A fresh folder, so this battle is the first and speed and auto get switched on.
			Run(host, "wait 8", "click SpeedButton", "click AutoButton");
			Assert.Contains("BattleVictoryPanel(Clone)", Until(host, NextStep));
			// the result taken: the battle alone again, for another try, its speed switched back off for the next test
			GameBattleMode battle = Battle;
			Leave(host);
			Assert.NotSame(battle, Battle);
			host.Execute("click SpeedButton");
			NoErrors();
		}

		[Fact]
		public void AnItemUsedInBattleStrikesAndIsReportedUsed()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			TakeItems(host, 1);
			Engage(host);
			UseItem(host, 0);
			host.Execute("wait 1");
			// Bag place 1 held item 1002, now used once.
			Assert.Equal(new[] { 1002 }, Battle.UseItemList);
			Assert.Contains("BattleVictoryPanel(Clone)", Until(host, NextStep));
			// Battle_End's itemusage: the server took the slingshot used
			Assert.Equal(2, ManagerSave.Player.FindItemCount(1002));
			NoErrors();
		}

		[Fact]
		public void EachMiniGameItemPlaysItsGameInTurn()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			TakeItems(host, 2, 3, 4, 5);
			Engage(host);
			// Slots 0 to 3 hold bag places 2 to 5, in that order.
			foreach (int slot in new[] { 0, 1, 2, 3 })
				UseItem(host, slot);
			// the chick's game: tapped nine times, a perfect score
			Assert.Contains("LittleGameChick(Clone)", Until(host, "LittleGameChick(Clone)"));
			// Gives the chick's game time to start before the taps.
			host.Execute("wait 5");
			for (int i = 0; i < 9; i++)
				host.Execute("send LittleGameChick(Clone) OnClick");
			Assert.Contains("HintText \"LittleGame_PerfectClick\"", host.Execute("screen"));
			// Each game in turn shows within Until's 90 s.
			foreach (string game in new[] { "LittleGameTangle(Clone)", "LittleGameScreamDuck(Clone)", "LittleGameRoller(Clone)" })
				Assert.Contains(game, Until(host, game));
			NoErrors();
		}
	}
}
