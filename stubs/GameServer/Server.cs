// Stand-in for the game server: one HttpListener on 127.0.0.1 answers the client's JSON calls at /{kind}/{choose} and
// /{path}, and holds the Socket.IO room at /socket.io/. Every answer is one JSON object with "error":{"code":"0"} on success.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public class Server
	{
		HttpListener listener;
		readonly Routes routes;
		readonly SocketRoom room = new SocketRoom();

		/// <summary>The address it listens on, e.g. http://127.0.0.1:5080 (the client's server and socket address).</summary>
		public string Address { get; private set; }

		/// <summary>How far the server's clock runs ahead of this machine's: a test moves it on to a later day.</summary>
		public static TimeSpan Later;

		public Server() { routes = new Routes(); }

		/// <summary>Listens on 127.0.0.1:port; port 0 picks a free one.</summary>
		public void Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Address = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Address + "/");
			listener.Start();
			Task.Run(Listen);
		}

		public void Stop()
		{
			listener?.Close();
			room.Close();
		}

		async Task Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(context));
			}
		}

		async Task Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			if (request.IsWebSocketRequest && request.Url.AbsolutePath.StartsWith("/socket.io"))
			{
				await room.Join(context);
				return;
			}
			HttpListenerResponse response = context.Response;
			try
			{
				string text = await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync();
				JsonObject body = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
				var (status, reply) = routes.Answer(request.Url.AbsolutePath.Trim('/'), body, request.Headers["playerId"], request.Headers["token"]);
				byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
				response.StatusCode = status;
				response.ContentType = "application/json";
				await response.OutputStream.WriteAsync(bytes);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				response.StatusCode = 500;
			}
			response.Close();
		}
	}
}
