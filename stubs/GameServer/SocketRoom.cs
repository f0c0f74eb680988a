// Stand-in for the game server's Socket.IO room (Engine.IO 3 / Socket.IO 2 text packets over a WebSocket): open "0{...}",
// connect "40", ping "2" / pong "3", events "42[...]" and acks "42<id>[...]" / "43<id>[]". A "cmd" loudlyPublic message is
// told to every connected socket as a player_broadcast.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Each accepted WebSocket is kept with its own one-slot semaphore, so sends to it, whether
	/// from its own loop or relayed from another socket, never overlap; a send to a socket already
	/// removed is dropped. Join reads whole messages until a close frame or an error, then removes
	/// and disposes the socket.
	/// </summary>
	class SocketRoom
	{
		readonly Dictionary<WebSocket, SemaphoreSlim> sockets = new Dictionary<WebSocket, SemaphoreSlim>();

		public async Task Join(HttpListenerContext context)
		{
			WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
			lock (sockets)
				sockets[socket] = new SemaphoreSlim(1);
			try
			{
				await Send(socket, "0{\"sid\":\"" + Guid.NewGuid().ToString("N") + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
				await Send(socket, "40");
				string packet;
				while ((packet = await Receive(socket)) != null)
					await Handle(socket, packet);
			}
			catch (Exception) { }
			lock (sockets)
				sockets.Remove(socket);
			socket.Dispose();
		}

		async Task Handle(WebSocket socket, string packet)
		{
			if (packet == "2")
				await Send(socket, "3");
			else if (packet.StartsWith("42"))
			{
				string ack = new string(packet.Skip(2).TakeWhile(char.IsDigit).ToArray());
				JsonNode args = JsonNode.Parse(packet.Substring(2 + ack.Length));
				JsonNode data = args[1];
				if (args[0].Str() == "cmd" && data.Str("fun") == "loudlyPublic")
				{
					string text = "42" + new JsonArray("cmd", Json.Obj(("fun", "player_broadcast"), ("message", data["args"].Str("message")))).ToJsonString();
					WebSocket[] all;
					lock (sockets)
						all = sockets.Keys.ToArray();
					foreach (WebSocket other in all)
						await Send(other, text);
				}
				if (ack.Length > 0)
					await Send(socket, "43" + ack + "[]");
			}
			else if (packet == "41")
				await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
		}

		static async Task<string> Receive(WebSocket socket)
		{
			var buffer = new byte[8192];
			var bytes = new List<byte>();
			WebSocketReceiveResult result;
			do
			{
				result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
					return null;
				bytes.AddRange(buffer.Take(result.Count));
			}
			while (!result.EndOfMessage);
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		async Task Send(WebSocket socket, string text)
		{
			SemaphoreSlim gate;
			lock (sockets)
				if (!sockets.TryGetValue(socket, out gate))
					return;
			await gate.WaitAsync();
			try { await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None); }
			catch (Exception) { }
			finally { gate.Release(); }
		}

		public void Close()
		{
			lock (sockets)
				foreach (WebSocket socket in sockets.Keys)
					socket.Abort();
		}
	}
}
