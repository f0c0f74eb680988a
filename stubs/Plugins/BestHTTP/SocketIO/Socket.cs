// Stand-in for BestHTTP's Socket.IO socket and packet (BestHTTP.SocketIO): handlers by event name, events sent as
// 42[name,args...] (42<ackId>[...] when an ack is wanted). JSON objects arrive as Dictionary<string,object>, arrays as List<object>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BestHTTP.SocketIO.Events;
using UnityEngine;

namespace BestHTTP.SocketIO
{
	/// <summary>One packet as received: Payload is its text after the type digits.</summary>
	public class Packet
	{
		public string Payload { get; private set; }
		public Packet(string payload) { Payload = payload; }
	}

	public class Socket
	{
		readonly SocketManager manager;
		readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();
		readonly Dictionary<int, SocketIOAckCallback> acks = new Dictionary<int, SocketIOAckCallback>();
		int lastAck;

		internal Socket(SocketManager manager) { this.manager = manager; }

		public void On(SocketIOEventTypes type, SocketIOCallback callback) { On(type.ToString().ToLowerInvariant(), callback); }
		public void On(string eventName, SocketIOCallback callback)
		{
			if (!handlers.TryGetValue(eventName, out var list))
				handlers[eventName] = list = new List<SocketIOCallback>();
			list.Add(callback);
		}

		public Socket Emit(string eventName, SocketIOAckCallback callback, params object[] args)
		{
			string id = "";
			if (callback != null)
			{
				acks[++lastAck] = callback;
				id = lastAck.ToString();
			}
			manager.Send("2" + id + JsonSerializer.Serialize(new object[] { eventName }.Concat(args)));
			return this;
		}

		/// <summary>A Socket.IO packet from the manager ("0" connect, "1" disconnect, "2" event, "3" ack, "4" error).</summary>
		internal void Receive(string text)
		{
			string id = new string(text.Skip(1).TakeWhile(char.IsDigit).ToArray());
			var packet = new Packet(text.Substring(1 + id.Length));
			// This stub reads only root-namespace text packets: a namespace prefix or the binary
			// packet types 5 and 6, which BestHTTP's socket handles, are not parsed, and other
			// types are dropped.
			switch (text[0])
			{
				case '0': Raise(SocketIOEventTypes.Connect, packet); break;
				case '1': Raise(SocketIOEventTypes.Disconnect, packet); break;
				case '2':
					object[] args = Parse(packet.Payload);
					Raise(args[0] as string, packet, args.Skip(1).ToArray());
					break;
				case '3':
					if (int.TryParse(id, out int ack) && acks.Remove(ack, out var callback))
						Call(() => callback(this, packet, Parse(packet.Payload)));
					break;
				// The error packet's payload is not read into the Error here, which holds only a
				// code; BestHTTP's Error also carries the message the server sent.
				case '4': Raise(SocketIOEventTypes.Error, packet, new Error(SocketIOErrors.User)); break;
			}
		}

		internal void Raise(SocketIOEventTypes type, Packet packet, params object[] args) { Raise(type.ToString().ToLowerInvariant(), packet, args); }
		void Raise(string eventName, Packet packet, params object[] args)
		{
			if (eventName != null && handlers.TryGetValue(eventName, out var list))
				foreach (SocketIOCallback callback in list.ToArray())
					Call(() => callback(this, packet, args), eventName != "error");
		}
		void Call(Action action, bool reportError = true)
		{
			try { action(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				if (reportError)
					Raise(SocketIOEventTypes.Error, null, new Error(SocketIOErrors.User));
			}
		}

		static object[] Parse(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
				return ((List<object>)Value(document.RootElement)).ToArray();
		}
		static object Value(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Value).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
