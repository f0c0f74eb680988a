/*
 * Starts a local GameServer and drives the client's connection layer against it: a hello call,
 * account creation, sign-in and a PvP info request. It then stops the server to see how failures
 * reach the caller and the screen. Replies arrive through callbacks, so the Await helper advances
 * host frames until a callback has set its variable.
 */
using System;
using Player;
using UGui;
using Xunit;
using ZalviMex.NetworkData;

namespace Game.Tests
{
	public class NetworkTests
	{
		/// <summary>
		/// Polls the getter, advancing the host 0.1 s per try, for at most 100 tries (about 10 s),
		/// then returns whatever the getter gives, which may still be null. The class constraint is
		/// why the bool? below is passed boxed as object.
		/// </summary>
		static T Await<T>(Host host, Func<T> result) where T : class
		{
			for (int i = 0; i < 100 && result() == null; i++)
				host.Execute("wait 0.1");
			return result();
		}

		[Fact]
		public void CallsReachTheServerAndFailuresBecomeTheServerError()
		{
			var server = new GameServer.Server();
			server.Start(0);
			Host host = StartTests.Start(server.Address);

			JSONObject hello = null;
			ManagerConnect.Login.DoHelloWorld(v => hello = v);
			// The connect panel is up while the call is in flight and must be gone once the answer
			// comes back.
			Assert.True(CanvasControl.Instance.IsPanelShow<ConnectPanel>());
			Assert.Equal(1, Await(host, () => hello)["status"].IntNum);
			Assert.False(CanvasControl.Instance.IsPanelShow<ConnectPanel>());

			JSONObject account = new JSONObject(), created = null, signIn = null;
			account.AddField("accountInfo", new JSONObject());
			account["accountInfo"].AddField("accountName", "network-test");
			account.AddField("playerinfo", new JSONObject());
			account["playerinfo"].AddField("new_name", "Tester");
			ManagerConnect.Login.DoCreateNewPlayer(account, v => created = v);
			Await(host, () => created);
			JSONObject login = new JSONObject();
			login.AddField("accountName", "network-test");
			ManagerConnect.Login.DoSignIn(login, v => signIn = v);
			// The PvP request below needs the token and player id from sign-in set on GameMain.
			ManagerMain.GameMain.Token = Await(host, () => signIn).GetStrValue("token");
			ManagerMain.GameMain.PlayerID = signIn.GetStrValue("playerId");

			bool? ok = null;
			ResponsePvpInfo info = null;
			ManagerConnect.PvpConnect.RequestPvpInfo((r, response) => { ok = r; info = response; });
			Await(host, () => ok as object);
			Assert.True(ok);
			Assert.Equal(1, info.rank);
			// The response is also kept on the save as the very same object.
			Assert.Same(info, ManagerSave.Player.PvpInfo);

			server.Stop();
			JSONObject failed = null;
			ManagerConnect.Login.DoHelloWorld(v => failed = v);
			// With the server stopped the callback still fires, with a null JSON object.
			// ServerCallbackCheck rejects it, and after one more frame step the Server_404 message
			// is on screen.
			Assert.True(Await(host, () => failed).IsNull);
			Assert.False(ManagerInfo.ServerCallbackCheck("Hello", failed));
			host.Execute("wait 0.1");
			Assert.Contains(LocalizeManager.Instance.GetMessage("Server_404"), host.Execute("screen"));

			// ok is reset so Await waits for the new callback instead of returning the earlier
			// true at once.
			ok = null;
			ManagerConnect.PvpConnect.RequestPvpInfo((r, response) => ok = r);
			Await(host, () => ok as object);
			Assert.False(ok);
		}
	}
}
