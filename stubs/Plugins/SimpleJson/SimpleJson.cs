// Stand-in for the third-party "SimpleJson": JSON objects as dictionaries, arrays as lists, whole numbers as int (long when
// too big), other numbers as double; parsed with System.Text.Json, printed back as compact JSON by ToString.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJson
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString() { return SimpleJson.SerializeObject(this); }
	}

	public class JsonArray : List<object>
	{
		public override string ToString() { return SimpleJson.SerializeObject(this); }
	}

	public static class SimpleJson
	{
		static readonly JsonSerializerOptions s_Escape = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>
		/// Text that is not JSON throws System.Text.Json's JsonException here, where the library
		/// throws a SerializationException.
		/// </summary>
		public static object DeserializeObject(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Read(doc.RootElement);
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JsonObject();
					foreach (JsonProperty p in e.EnumerateObject())
						obj[p.Name] = Read(p.Value);
					return obj;
				case JsonValueKind.Array:
					var array = new JsonArray();
					foreach (JsonElement item in e.EnumerateArray())
						array.Add(Read(item));
					return array;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					// A whole number that fits gives an int in this stub; the library gives a long
					// for every whole number.
					if (e.TryGetInt32(out int i))
						return i;
					if (e.TryGetInt64(out long l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string SerializeObject(object value)
		{
			var sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null)
				sb.Append("null");
			else if (value is string s)
				sb.Append(JsonSerializer.Serialize(s, s_Escape));
			else if (value is bool b)
				sb.Append(b ? "true" : "false");
			else if (value is IDictionary<string, object> dict)
			{
				sb.Append('{');
				bool first = true;
				foreach (KeyValuePair<string, object> pair in dict)
				{
					if (!first)
						sb.Append(',');
					first = false;
					sb.Append(JsonSerializer.Serialize(pair.Key, s_Escape)).Append(':');
					Write(sb, pair.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable items)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in items)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else if (value is float || value is double)
				sb.Append(((System.IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
			else
				sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}
}
