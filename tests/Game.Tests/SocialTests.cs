/*
 * Drives two players, Alice and Bob, through friends, room visits, guilds and PvP against one
 * local GameServer. Each player is a data folder, and SignIn replaces the current Host with a new
 * one for that folder, so client state read through ManagerSave is that of whoever signed in last.
 * The helpers MakeFriends and CreateGuild leave Alice signed in at a known point, and the tests
 * carry on from there. Bob is created in the constructor, so each test starts with him on the
 * server and his id known.
 */
using System;
using System.IO;
using Player;
using Xunit;

namespace Game.Tests
{
	/// <summary>Friends, a friend's room, the guild and PvP: two players on one server stand-in, their Hosts one after the other.</summary>
	public class SocialTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets a fresh server: the constructor
		/// starts it and Dispose stops it.
		/// </summary>
		readonly GameServer.Server server = new GameServer.Server();
		/// <summary>
		/// A player's folder only exists once a player has been started in it; SignIn uses that to
		/// tell a first run from a return.
		/// </summary>
		readonly string alice = Folder(), bob = Folder();
		/// <summary>
		/// Read from GameMain straight after Bob's first sign-in, before anyone else signs in;
		/// Alice searches for him by it.
		/// </summary>
		string bobId;

		public SocialTests()
		{
			server.Start(0);
			SignIn(bob, "Bob");
			bobId = ManagerMain.GameMain.PlayerID;
		}

		public void Dispose() { server.Stop(); }

		static string Folder() { return StartTests.Folder(); }

		/// <summary>Starts the player saved under data (a new one by that name the first time) and brings it to the main room.</summary>
		Host SignIn(string data, string name = null)
		{
			// First run: FirstRun creates the player under the given name and clears the tutorial,
			// and one more second settles the main room. The name only matters here; later calls
			// pass none.
			if (!Directory.Exists(data))
			{
				Host first = StartTests.FirstRun(server.Address, name, data);
				Run(first, "wait 1");
				return first;
			}
			// A returning player goes through the guest start button and, with the saved account,
			// skips the name box.
			Host host = StartTests.Start(server.Address, data);
			Run(host, "wait 1", "click GuestTapStartButton", "wait 5");
			return host;
		}

		static string Run(Host host, params string[] lines) { return StartTests.Run(host, lines); }

		/// <summary>Alice finds Bob by his id and invites him; Bob accepts.</summary>
		Host MakeFriends()
		{
			Host host = SignIn(alice, "Alice");
			// Page 1 of the friends panel is the search page; typing Bob's id and sending
			// OnInputTextEditOver starts the search.
			Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2", "send FriendInfoPanel(Clone) SetDefaultPage 1", "wait 2",
				"type TextSearchID " + bobId, "send SearchFriendPage OnInputTextEditOver", "wait 2");
			Assert.Contains("TextPlayerName \"Bob\"", Run(host, "screen"));
			// Detail on the found entry sends Bob the invitation.
			Run(host, "send SearchFriendPage/FriendInfoContainer/GeneralFriendPrefab(Clone) OnButtonDetailClick", "wait 2");

			host = SignIn(bob);
			// Page 0 on Bob's side lists the pending invitations, where Alice's shows.
			Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2", "send FriendInfoPanel(Clone) SetDefaultPage 0", "wait 2");
			Assert.Contains("TextPlayerName \"Alice\"", Run(host, "screen"));
			Run(host, "send NoticeFriendPage/FriendInfoContainer/GeneralFriendPrefab(Clone) OnButtonDetailClick", "wait 2");
			// Accepting adds Alice to Bob's friend list; Find takes the entry that has a player
			// id.
			Assert.Equal("Alice", ManagerSave.Player.GetPlayerFriends().Find(f => f.PlayerID != null).PlayerName);
			// no invitation left: the dock's badge goes, its count with it
			Assert.DoesNotContain("NotifyTextCount3", Run(host, "send FriendInfoPanel(Clone) Close", "wait 2", "screen"));
			// The helper ends with Alice signed in again, now Bob's friend.
			return SignIn(alice);
		}

		[Fact]
		public void AFriendIsInvitedAcceptedGivenAGiftAndDeleted()
		{
			Host host = MakeFriends();
			Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2");
			Assert.Contains("TextPlayerName \"Bob\"", Run(host, "screen"));

			// Giving Bob a gift leaves item 1001 counted at 2 and marks him Supped 1, which turns
			// the gift button off.
			Run(host, "send MyFriendPage/FriendInfoContainer/GeneralFriendPrefab(Clone) OnButtonDetailClick", "wait 1", "send MyFriendPage OnSelectItem",
				"wait 1", "click ButtonOK", "wait 2");
			Assert.Equal(2, ManagerSave.Player.Items.Find(i => i.DataID == 1001).OwnerCount);
			Assert.Equal(1, ManagerSave.Player.GetFriend(bobId).Supped);
			Assert.Contains("ButtonSupper [button, off]", Run(host, "screen"));
			// the server keeps the day's gift: after a restart Bob is still given to
			host = SignIn(alice);
			Assert.Contains("ButtonSupper [button, off]", Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2", "screen"));

			// Deletion is checked on both sides: Alice's list is empty at once, and Bob's once he
			// reopens his friends panel.
			Run(host, "send MyFriendPage/FriendInfoContainer/GeneralFriendPrefab(Clone) OnButtonDeleteClick", "wait 1", "click ButtonOK", "wait 2");
			Assert.Equal(0, ManagerSave.Player.PlayerFriendsAmount);
			Assert.DoesNotContain("TextPlayerName \"Bob\"", Run(host, "screen"));
			host = SignIn(bob);
			Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2");
			Assert.Equal(0, ManagerSave.Player.PlayerFriendsAmount);
		}

		[Fact]
		public void RefreshingTheFriendListKeepsTheFriendsAlreadyKnown()
		{
			Host host = MakeFriends();
			// The refresh asks the server for the list again; the known friend must remain, not
			// drop out or be counted twice.
			Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2", "send MyFriendPage SendFriendListRequestToServer", "wait 2");
			Assert.Equal(1, ManagerSave.Player.PlayerFriendsAmount);
		}

		[Fact]
		public void AFriendsRoomIsVisitedAndTheVisitorLeavesAGiftInTheirRoom()
		{
			Host host = MakeFriends();
			// Closes the friends board, opens the list of friends' rooms and visits the first
			// entry, Bob's.
			Run(host, "send DockPanel OnButtonFriendsClicked", "wait 2", "send FriendInfoPanel(Clone)/MainBoardUiPrefab OnButtonCloseClicked", "wait 1",
				"send DockPanel OnButtonGoFriendRoomClicked", "wait 2",
				"send FriendInteractivePanel(Clone) OnButtonFriendInteractiveClicked FriendInfoContainer/GeneralFriendPrefab(Clone)", "wait 3");
			string room = Run(host, "screen");
			// Only the part of the dump from the room panel on is searched, so names shown
			// elsewhere can't satisfy the asserts.
			room = room.Substring(room.IndexOf("FriendPetRoomPanel"));
			Assert.Contains("FriendName \"Bob的家\"", room);
			Assert.Contains("PetInBase_13001", room);

			host = SignIn(bob);
			// In Bob's own room an entry PetInBase_Friend_11001 appears; clicking it shows x10 and
			// raises his FriendCoin to 10.
			Assert.Contains("PetInBase_Friend_11001", Run(host, "wait 2", "screen"));
			Assert.Contains("TextCount \"x10\"", Run(host, "send PetInBase_Friend_11001 OnButtonPetClicked", "wait 2", "screen"));
			Assert.Equal(10, ManagerSave.Player.FriendCoin);
		}

		/// <summary>Alice, past the guild's first talk, creates the guild Cats.</summary>
		Host CreateGuild()
		{
			Host host = SignIn(alice, "Alice");
			// OnClickNext passes the first talk; page 0 of the welcome panel leads to the create
			// page, where Cats is typed as the name.
			Run(host, "send DockPanel OnButtonGuildClcked", "wait 3", "send NormalUI OnClickNext", "wait 2", "send GuildWelcomePanel(Clone) SetDefaultPage 0",
				"send CreatePage OnButtonCreateClicked", "wait 1", "type PlayerEnterText Cats", "send GuildCreatePanel(Clone) OnButtonCreateClicked", "wait 3");
			return host;
		}

		[Fact]
		public void AGuildIsCreatedJoinedOnRequestListedAndLeft()
		{
			Host host = CreateGuild();
			Assert.Contains("GuildNameText \"Cats\"", Run(host, "screen"));
			// Editing the announcement to Hello must show it on the info page.
			Assert.Contains("AnnounceText \"Hello\"", Run(host, "send InfoPage OnEditorAnnounceClicked", "wait 1", "type ItsInputField Hello",
				"send EditorAnnouncePanel(Clone) OnButtonOkClicked", "wait 3", "screen"));
			// Of the 100 crystals a new player starts with, 50 are left after these guild steps.
			Assert.Equal(50, ManagerSave.Player.PlayerCrystal);

			host = SignIn(bob);
			// Bob searches for "Cat", part of the guild's name, and applies to the result.
			Run(host, "send DockPanel OnButtonGuildClcked", "wait 3", "send NormalUI OnClickNext", "wait 4", "type SearchTargetText Cat",
				"send SearchPage OnButtonSearchClicked", "wait 2", "send SearchPage OnButtonApplyClicked", "wait 2");
			Assert.Contains("TextMessage \"GuildPanel_ApplySuccess\"", Run(host, "screen"));

			host = SignIn(alice);
			// the join page's button shows its tip: a request waits
			Assert.Matches("Localize \"Join\"\\s+HintImage", Run(host, "send DockPanel OnButtonGuildClcked", "wait 3", "screen"));
			// Page 0 is the join page, where Alice accepts the request; page 1 then lists two of
			// 30 members.
			Run(host, "send GuildHomePanel(Clone) SetDefaultPage 0", "wait 2", "send JoinPage OnButtonApplyClicked",
				"wait 2", "send GuildHomePanel(Clone) SetDefaultPage 1", "wait 2");
			Assert.Contains("MemberCountText \"2/30\"", Run(host, "screen"));
			string screen = Run(host, "send MemberPage/SortUi OnSortButtonAscClicked", "screen");
			Assert.True(screen.IndexOf("NameText \"Bob\"") < screen.IndexOf("NameText \"Alice\""), "members sorted by class, descending");

			host = SignIn(bob);
			// Bob leaves from the member page and confirms twice; reopening the guild then shows
			// the welcome panel again.
			Run(host, "send DockPanel OnButtonGuildClcked", "wait 3", "send GuildHomePanel(Clone) SetDefaultPage 1", "wait 2", "send MemberPage OnButtonExitClicked",
				"wait 1", "click ButtonOK", "wait 2", "click ButtonOK", "send DockPanel OnButtonGuildClcked", "wait 3");
			Assert.Contains("GuildWelcomePanel", Run(host, "screen"));
		}

		[Fact]
		public void TheGuildsProductTakesADonationAndGivesTheDaysReward()
		{
			Host host = CreateGuild();
			// Page 2 is the product page; the invest panel previews level 1 at 10 of 20 exp for
			// this donation.
			string screen = Run(host, "send GuildHomePanel(Clone) SetDefaultPage 2", "wait 2", "send ItemPage OnButtonInvestClicked", "wait 1", "screen");
			Assert.Contains("LevelText \"Lv.1\"", screen);
			Assert.Contains("ExpText \"10/20\"", screen);
			screen = Run(host, "send InvestPanel(Clone) OnButtonOKClicked", "wait 2", "screen");
			Assert.Contains("InvestButton [button, off]", screen);
			// The donation takes 100 of the 1000 starting coins and turns the invest button off
			// for the day.
			Assert.Equal(900, ManagerSave.Player.PlayerCoin);
			Assert.Equal(10, ManagerSave.Player.GetProductExp(1));
			screen = Run(host, "send ItemPage OnButtonGetTodayRewardClicked", "wait 2", "screen");
			Assert.Contains("RewardPanel", screen);
			Assert.Contains("RewardButton [button, off]", screen);
			// The day's reward brings item 1001 to 4.
			Assert.Equal(4, ManagerSave.Player.FindItemCount(1001));
			// the next day's donation reaches the level's 20: the product is level 2, and its day's reward its Count, 2
			Util.DateTimeHelper.ServerTime = DateTime.Now.AddDays(1);
			screen = Run(host, "send RewardPanel(Clone) OnButtonConfirmClicked", "send GuildHomePanel(Clone) SetDefaultPage 2", "wait 2",
				"send ItemPage OnButtonInvestClicked", "wait 1", "screen");
			Assert.Contains("ChangeLevelText \"+1\"", screen);
			Run(host, "send InvestPanel(Clone) OnButtonOKClicked", "wait 2", "send ItemPage OnButtonGetTodayRewardClicked", "wait 2");
			Assert.Equal(2, ManagerSave.Player.GetProductLevel(1));
			// Level 2's reward adds 2 more of item 1001: 4 becomes 6.
			Assert.Equal(6, ManagerSave.Player.FindItemCount(1001));
		}

		[Fact]
		public void PvpSavesTheTeamAndListsTheOpponentsAndTheRankBoard()
		{
			// an opponent is a player who saved a PvP team by opening PvP
			Run(SignIn(bob), "send DockPanel OnButtonPvpClicked", "wait 5", "send TalkPanel(Clone)/NormalUI OnClickNext", "wait 1");
			// Alice's first PvP visit saves her team as well.
			Host host = SignIn(alice, "Alice");
			Run(host, "send DockPanel OnButtonPvpClicked", "wait 5", "send TalkPanel(Clone)/NormalUI OnClickNext", "wait 1");
			// The saved team is three pets and an empty fourth slot, 0.
			Assert.Equal(new[] { 11001, 12001, 13001, 0 }, ManagerSave.Player.PvpTeams.CurrentTeam.members);
			Assert.Contains("NameText \"Bob\"", Run(host, "send PvpPreparePanel(Clone) OnRefreshOpponentClicked", "wait 2", "screen"));
			string board = Run(host, "send PvpPreparePanel(Clone) OnRankBoardClicked", "wait 3", "screen");
			Assert.Contains("Name \"Alice\"", board);
			Assert.Contains("Name \"Bob\"", board);
		}

		[Fact]
		public void APvpMatchIsFoughtAfterTheArenaTalkAndEndsInTheResult()
		{
			Run(SignIn(bob), "send DockPanel OnButtonPvpClicked", "wait 5", "send TalkPanel(Clone)/NormalUI OnClickNext", "wait 1");
			Host host = SignIn(alice, "Alice");
			// The arena talk shows on Alice's first PvP visit and must be passed before the
			// prepare panel.
			Assert.Contains("TextTalk \"在競技場和其他玩家比賽吧！\"", Run(host, "send DockPanel OnButtonPvpClicked", "wait 5", "screen"));
			// Challenges the first opponent listed, who must be Bob, the only other player with a
			// saved team.
			string screen = Run(host, "send TalkPanel(Clone)/NormalUI OnClickNext", "wait 3",
				"send PvpPreparePanel(Clone) OnChallengeClicked OpponentList/OpponentContainer/OpponentUnit(Clone)", "wait 5", "screen");
			Assert.Contains("NameText \"Bob\"", screen.Substring(screen.IndexOf("VsFightingPanel")));
			// the VS animation's end calls NotifyCallback; the battle runs at double speed with auto skills
			Run(host, "send VsFightingPanel(Clone) NotifyCallback", "click SpeedButton", "click AutoButton");
			// Polls up to 20 times, five seconds apart, until the result's exit button shows
			// without off.
			for (int i = 0; i < 20 && !screen.Contains("ExitButton [button]"); i++)
				screen = Run(host, "wait 5", "screen");
			Assert.Contains("ExitButton [button]", screen);
			Assert.Contains("MainGameBasePanel", Run(host, "send PvpResultPanel(Clone) OnExitClicked", "wait 8", "screen"));
		}
	}
}
