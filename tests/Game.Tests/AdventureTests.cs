using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
	public class AdventureTests : IDisposable
	{
		readonly GameServer.Server server = new GameServer.Server();
		readonly List<string> errors = new List<string>();

		public AdventureTests()
		{
			server.Start(0);
			Application.logMessageReceived += OnLog;
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			server.Stop();
		}

		void OnLog(string message, string stack, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception)
				errors.Add(message);
		}

		void NoErrors()
		{
			Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct()));
		}

		static void Run(Host host, params string[] lines)
		{
			foreach (string line in lines)
				host.Execute(line);
		}

		/// <summary>A first run as a guest, past the team name and the tutorial's messages, then through the adventure map to the
		/// park (map 1).</summary>
		Host OnTheMap()
		{
			Host host = StartTests.Start(server.Address);
			Run(host, "wait 1", "click GuestTapStartButton", "wait 3", "type InputMessage Tester", "click ButtonOK", "wait 5",
				"send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"send MainGameBasePanel OnButtonAdentureClicked", "wait 1", "send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/1", "wait 8");
			return host;
		}

		const string NextStep = "NextStepButton [button]";

		/// <summary>From the battle's prepare panel: fight, with no item, at the game's double speed and with auto skills (settings that
		/// the first battle turns on and the next keep), until the victory pages can be tapped on.</summary>
		static string Fight(Host host, bool first = true)
		{
			Run(host, "send MissionPage OnFightingClick", "wait 1", "click ButtonOK", "wait 1", "send PrepareFriendPanel(Clone) OnConfirmClick", "wait 8");
			if (first)
				Run(host, "click SpeedButton", "click AutoButton");
			string screen = host.Execute("screen");
			for (int i = 0; i < 90 && !screen.Contains(NextStep); i++)
			{
				host.Execute("wait 1");
				screen = host.Execute("screen");
			}
			return screen;
		}

		/// <summary>Taps the victory pages' button while it can be pressed, as a player would, and leaves the battle.</summary>
		static void Leave(Host host)
		{
			for (int i = 0; i < 5 && host.Execute("screen").Contains(NextStep); i++)
				Run(host, "send VictoryUI OnNextStep", "wait 1");
			host.Execute("wait 8");
		}

		/// <summary>A start with the game data read, as the battle has it.</summary>
		static void WithData()
		{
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
			fighter.BuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
			fighter.DeBuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
			return fighter;
		}

		[Fact]
		public void ASingleTargetSkillStrikesOneFoe()
		{
			WithData();
			FighterCommander striker = Fighter(E_Side.Player), foe = Fighter(E_Side.Enemy);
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
			// Battle_End answered: the battle's flag, and the event's flag that the server keeps
			Assert.True(ManagerSave.Flags.HasBattleFlag(100002, eBattleDifficulty.Easy));
			Assert.True(ManagerSave.Flags.ChcekEvent(101011));
			Leave(host);
			Assert.Equal("tsMainEvent", SceneManager.GetActiveScene().name);
			Assert.Contains("EventPanel(Clone)", host.Execute("screen"));
			NoErrors();
		}

		[Fact]
		public void TheStageMenuReplaysAWonStageAndLeadsBackToTheMainRoom()
		{
			Host host = OnTheMap();
			Run(host, "send Event_1(Clone)/Npc2 EventAction", "wait 2");
			Fight(host);
			Leave(host);
			Run(host, "send EventPanel(Clone) OnOpenMapButtonClicked", "wait 1",
				"send MapPanel(Clone) OnMapObjectClicked MapObjectRoot/Base", "wait 8", "send MainGameBasePanel OnButtonQuestClicked", "wait 2",
				"send MBPage OnButtonMainBattleCharterUIClicked ChapterBarPrefab_0", "wait 1",
				"send MBStageUi OnButtonMainBattleStageUIClicked StageEntryPrefab_1", "send MBStageUi OnButtonMainBattleStageLaunchClicked", "wait 2");
			Assert.Contains("BattleVictoryPanel(Clone)", Fight(host, false));
			Leave(host);
			Assert.Equal("tsMainGame", SceneManager.GetActiveScene().name);
			NoErrors();
		}
	}
}
