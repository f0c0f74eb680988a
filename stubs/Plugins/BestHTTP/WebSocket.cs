// Stand-in for BestHTTP's WebSocket (BestHTTP.WebSocket): a text WebSocket over System.Net.WebSockets.ClientWebSocket whose
// events come on the main thread. The Socket.IO manager is its user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
	public class WebSocket
	{
		readonly Uri uri;
		ClientWebSocket client;
		Task sending = Task.CompletedTask;
		bool closing;

		public Action<WebSocket> OnClosed;
		public Action<WebSocket, string> OnMessage, OnError;

		public WebSocket(Uri uri) { this.uri = uri; }

		public void Open()
		{
			MainThread.Ensure();
			closing = false;
			client = new ClientWebSocket();
			Task connect = client.ConnectAsync(uri, CancellationToken.None);
			sending = connect;
			Task.Run(() => Receive(client, connect));
		}

		async Task Receive(ClientWebSocket socket, Task connect)
		{
			try
			{
				await connect;
				var buffer = new byte[8192];
				var bytes = new List<byte>();
				while (true)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					bytes.AddRange(buffer.Take(result.Count));
					if (!result.EndOfMessage)
						continue;
					// Every frame, binary ones too, is decoded as UTF-8 and raised through
					// OnMessage here; BestHTTP's WebSocket gives binary frames to OnBinary and
					// signals the connection through OnOpen, which this stub lacks.
					string text = Encoding.UTF8.GetString(bytes.ToArray());
					bytes.Clear();
					MainThread.Post(() => OnMessage?.Invoke(this, text));
				}
			}
			catch (Exception e)
			{
				if (!closing)
					MainThread.Post(() => OnError?.Invoke(this, e.Message));
			}
			MainThread.Post(() => OnClosed?.Invoke(this));
		}

		/// <summary>Sends a text message once connected, in order.</summary>
		public void Send(string text)
		{
			ClientWebSocket socket = client;
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			lock (this)
				sending = sending.ContinueWith(_ => socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
		}

		/// <summary>Closes after what is being sent.</summary>
		public void Close()
		{
			closing = true;
			ClientWebSocket socket = client;
			lock (this)
				sending = sending.ContinueWith(_ => socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)).Unwrap();
		}
	}
}
