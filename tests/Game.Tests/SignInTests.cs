/*
 * Plays the first-run sign-in screens against a local GameServer through the host's click, type,
 * wait and screen commands. The guest test takes the team-name box through an empty name, a name
 * the server turns down and an accepted one, then checks the main room's name and balances. The
 * Facebook test signs in twice on one data folder and expects the same player back, then checks
 * that a Facebook start abandoned at the name box leaves a later guest start at that box too.
 */
using Player;
using Xunit;

namespace Game.Tests
{
	public class SignInTests
	{
		[Fact]
		public void FirstRunAsksATeamNameCreatesTheAccountAndReachesTheMainRoom()
		{
			var server = new GameServer.Server();
			server.Start(0);
			Host host = StartTests.Start(server.Address);
			host.Execute("wait 1");
			host.Execute("click GuestTapStartButton");
			host.Execute("wait 3");
			// A new guest is asked for a team name, with an empty input.
			Assert.Contains("InputMessage [input \"\"]", host.Execute("screen"));

			host.Execute("click ButtonOK");
			// An empty name brings up the System_TeamNameEmpty message; the next ButtonOK
			// dismisses it before typing.
			Assert.Contains("TextMessage \"" + LocalizeManager.Instance.GetMessage("System_TeamNameEmpty") + "\"", host.Execute("screen"));
			host.Execute("click ButtonOK");
			// This name is answered with the Server_2011 message instead of an account.
			host.Execute("type InputMessage 隊伍名稱七個字");
			host.Execute("click ButtonOK");
			Assert.Contains("TextMessage \"" + LocalizeManager.Instance.GetMessage("Server_2011") + "\"", host.Execute("screen"));
			host.Execute("click ButtonOK");

			host.Execute("type InputMessage Tester");
			host.Execute("click ButtonOK");
			host.Execute("wait 5");
			string screen = host.Execute("screen");
			// The accepted name reaches the dock with a new player's 1000 coins and 100 crystals.
			Assert.Contains("DockPanel", screen);
			Assert.Contains("TextName \"Tester\"", screen);
			Assert.Contains("CountCoinUi \"1000\"", screen);
			Assert.Contains("CountCrystalUi \"100\"", screen);
			Assert.False(string.IsNullOrEmpty(UnityEngine.PlayerPrefs.GetString("accountName")));
			server.Stop();
		}

		[Fact]
		public void FacebookStartMakesTheAccountOfItsUserAndSignsItInAgain()
		{
			var server = new GameServer.Server();
			server.Start(0);
			// Both starts share this folder, so the second one finds what the first saved.
			string data = StartTests.Folder();
			StartTests.Run(StartTests.Start(server.Address, data), "wait 1", "click FacebookTapStartButton", "wait 3", "type InputMessage Tester", "click ButtonOK", "wait 5");
			string id = ManagerMain.GameMain.PlayerID;
			// A Facebook start records sign-in type 1.
			Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("SignInType"));

			// No name box this time: the start button leads straight to the main room with the
			// same player id.
			string screen = StartTests.Run(StartTests.Start(server.Address, data), "wait 1", "click FacebookTapStartButton", "wait 5", "screen");
			Assert.Contains("TextName \"Tester\"", screen);
			Assert.Equal(id, ManagerMain.GameMain.PlayerID);
			// a Facebook start left at the team-name box, then a guest start: a new guest account is asked for
			string left = StartTests.Folder();
			StartTests.Run(StartTests.Start(server.Address, left), "wait 1", "click FacebookTapStartButton", "wait 3");
			Assert.Contains("InputMessage [input \"\"]", StartTests.Run(StartTests.Start(server.Address, left), "wait 1", "click GuestTapStartButton", "wait 3", "screen"));
			server.Stop();
		}
	}
}
