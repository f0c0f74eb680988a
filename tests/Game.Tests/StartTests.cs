using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class StartTests
	{
		public static Host Start(string server = "http://127.0.0.1:1")
		{
			string data = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
			var host = new Host(server, data);
			// statics outlive a test's world: each start asks for the despatches again
			UGui.DespatchPanel.DespatchRefreshTime = default;
			host.Start();
			return host;
		}

		[Fact]
		public void PlayerStartsSceneZeroAndRunsItsFrames()
		{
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
