// Stand-in for BestHTTP's Socket.IO manager (BestHTTP.SocketIO): one Engine.IO 3 connection over a WebSocket to
// {uri}?EIO=3&transport=websocket (http becomes ws). Engine.IO "0" open, "2" ping / "3" pong, "4" carries Socket.IO packets.
using System;

namespace BestHTTP.SocketIO
{
	public class SocketOptions
	{
		public bool AutoConnect = true;
		public bool Reconnection = true;
	}

	public class SocketManager
	{
		readonly Uri uri;
		WebSocket.WebSocket transport;

		/// <summary>The root namespace "/".</summary>
		public Socket Socket { get; private set; }

		public SocketManager(Uri uri, SocketOptions options)
		{
			this.uri = uri;
			Socket = new Socket(this);
			if (options == null || options.AutoConnect)
				Open();
		}

		public void Open()
		{
			Close();
			var builder = new UriBuilder(uri) { Scheme = uri.Scheme == "https" ? "wss" : "ws", Query = "EIO=3&transport=websocket" };
			var socket = transport = new WebSocket.WebSocket(builder.Uri);
			socket.OnMessage = (ws, text) => { if (ws == transport) Receive(text); };
			socket.OnError = (ws, message) => { if (ws == transport) Socket.Raise(SocketIOEventTypes.Error, new Packet(message), new Error(SocketIOErrors.Internal)); };
			socket.OnClosed = ws =>
			{
				if (ws != transport)
					return;
				transport = null;
				Socket.Raise(SocketIOEventTypes.Disconnect, new Packet(""));
			};
			socket.Open();
		}

		/// <summary>Leaves the room; no event is raised for it.</summary>
		public void Close()
		{
			WebSocket.WebSocket socket = transport;
			transport = null;
			if (socket == null)
				return;
			socket.Send("41");
			socket.Close();
		}

		internal void Send(string packet) { transport?.Send("4" + packet); }

		void Receive(string text)
		{
			if (text == "2")
				transport.Send("3");
			else if (text.Length > 1 && text[0] == '4')
				Socket.Receive(text.Substring(1));
		}
	}
}
