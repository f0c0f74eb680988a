// Stand-in for the game server: lenient reading and small builders over System.Text.Json nodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class Json
	{
		/// <summary>A number, a numeric string or a bool as an int (the client sends ids both ways, bools as 1/0).</summary>
		public static int Int(this JsonNode n)
		{
			if (n is JsonValue v)
			{
				if (v.TryGetValue(out int i)) return i;
				if (v.TryGetValue(out long l)) return (int)l;
				if (v.TryGetValue(out double d)) return (int)d;
				if (v.TryGetValue(out bool b)) return b ? 1 : 0;
				if (v.TryGetValue(out string s) && double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return (int)d;
			}
			return 0;
		}
		public static int Int(this JsonNode o, string key) { return o?[key]?.Int() ?? 0; }
		public static string Str(this JsonNode n) { return n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToJsonString() ?? ""; }
		public static string Str(this JsonNode o, string key) { return (o?[key]).Str(); }
		public static bool True(this JsonNode o, string key) { return o.Int(key) != 0; }

		/// <summary>The array under key, made (and stored) when missing.</summary>
		public static JsonArray Arr(this JsonObject o, string key)
		{
			if (o[key] is JsonArray a)
				return a;
			o[key] = a = new JsonArray();
			return a;
		}
		public static IEnumerable<JsonObject> Objs(this JsonObject o, string key) { return o.Arr(key).OfType<JsonObject>().ToArray(); }
		public static JsonObject Find(this JsonObject o, string key, string field, int id) { return o.Objs(key).FirstOrDefault(x => x.Int(field) == id); }

		public static JsonObject Obj(params (string Key, JsonNode Value)[] fields)
		{
			var o = new JsonObject();
			foreach (var f in fields)
				o[f.Key] = f.Value;
			return o;
		}
		public static JsonArray Ints(params int[] values) { return new JsonArray(values.Select(v => (JsonNode)v).ToArray()); }
		public static JsonArray Array(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }
		public static JsonNode Copy(this JsonNode n) { return n?.DeepClone(); }

		/// <summary>Times go out as milliseconds since 1970, in a string.</summary>
		public static string Ms(DateTime time) { return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds().ToString(); }
		/// <summary>The server's clock (UTC).</summary>
		public static DateTime UtcNow { get { return DateTime.UtcNow + Server.Later; } }
		public static string Now { get { return Ms(UtcNow); } }
		public static string Tomorrow { get { return Ms(UtcNow.Date.AddDays(1)); } }
		/// <summary>The day (yyyy-MM-dd, UTC).</summary>
		public static string Today { get { return UtcNow.ToString("yyyy-MM-dd"); } }
	}
}
