using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Tests share statics such as ManagerSave, PlayerPrefs and Application settings, so parallel
	/// runs are turned off for the assembly.
	/// </summary>
	public class StartTests
	{
		/// <summary>
		/// The folder is only named here, not created; SocialTests reads its absence as a player
		/// not yet saved.
		/// </summary>
		public static string Folder() { return Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName()); }

		public static Host Start(string server = "http://127.0.0.1:1", string data = null)
		{
			var host = new Host(server, data ?? Folder());
			// statics outlive a test's world: each start asks for the despatches again
			UGui.DespatchPanel.DespatchRefreshTime = default;
			host.Start();
			return host;
		}

		/// <summary>Carries out the commands; returns what the last one printed.</summary>
		public static string Run(Host host, params string[] commands)
		{
			string output = null;
			foreach (string command in commands)
				output = host.Execute(command);
			return output;
		}

		/// <summary>A first run as a guest: the team name, then the tutorial's two messages, to the main room.</summary>
		public static Host FirstRun(string server, string name = "Tester", string data = null)
		{
			Host host = Start(server, data);
			Run(host, "wait 1", "click GuestTapStartButton", "wait 3", "type InputMessage " + name, "click ButtonOK", "wait 5",
				"send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1");
			return host;
		}

		[Fact]
		public void PlayerStartsSceneZeroAndRunsItsFrames()
		{
			// -1 is set first so that the 60 checked below can only come from the game's own
			// start.
			Application.targetFrameRate = -1;
			Host host = Start();
			host.Execute("wait 1");
			Assert.NotNull(Object.FindObjectOfType<ManagerSystem>());
			Assert.Equal(60, Application.targetFrameRate);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Assert.Contains("TapToStart", host.Execute("screen"));
		}
	}
}
