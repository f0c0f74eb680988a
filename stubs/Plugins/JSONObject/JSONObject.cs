// Stand-in for the third-party "JSONObject" (a JSON tree for Unity): parses with System.Text.Json into a tree of typed nodes
// (objects keep their keys in order) and prints it back as compact JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public long i;
	public bool useInt;
	public bool b;

	public JSONObject() { }
	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY || t == Type.OBJECT)
			list = new List<JSONObject>();
		if (t == Type.OBJECT)
			keys = new List<string>();
	}
	/// <summary>
	/// This stub ignores maxDepth, storeExcess and strict and parses with System.Text.Json, unlike
	/// the library, whose own parser uses them; text that does not parse logs a warning and leaves
	/// this node NULL.
	/// </summary>
	public JSONObject(string str, int maxDepth = -2, bool storeExcess = false, bool strict = false)
	{
		if (string.IsNullOrWhiteSpace(str))
			return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(str, new JsonDocumentOptions { AllowTrailingCommas = true }))
				Read(doc.RootElement);
		}
		catch (JsonException)
		{
			UnityEngine.Debug.LogWarning("JSONObject: not JSON: " + str);
		}
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					var child = new JSONObject();
					child.Read(p.Value);
					keys.Add(p.Name);
					list.Add(child);
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					var child = new JSONObject();
					child.Read(item);
					list.Add(child);
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				useInt = e.TryGetInt64(out i);
				n = useInt ? i : e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.GetBoolean();
				break;
		}
	}

	public static JSONObject CreateStringObject(string val) { return new JSONObject { type = Type.STRING, str = val }; }
	static JSONObject Float(float val) { return new JSONObject { type = Type.NUMBER, n = double.Parse(val.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) }; }
	static JSONObject Number(long val) { return new JSONObject { type = Type.NUMBER, i = val, n = val, useInt = true }; }

	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public float f { get { return (float)n; } }
	public int Count { get { return list == null ? -1 : list.Count; } }

	public JSONObject this[int index]
	{
		get { return list != null && index < list.Count ? list[index] : null; }
		set { list[index] = value; }
	}
	public JSONObject this[string key]
	{
		get { return GetField(key); }
		set { SetField(key, value); }
	}

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY)
		{
			type = Type.ARRAY;
			list = list ?? new List<JSONObject>();
		}
		list.Add(obj ?? new JSONObject());
	}
	public void Add(string val) { Add(CreateStringObject(val)); }
	public void Add(int val) { Add(Number(val)); }
	public void Add(float val) { Add(Float(val)); }
	public void Add(bool val) { Add(new JSONObject { type = Type.BOOL, b = val }); }

	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT)
		{
			type = Type.OBJECT;
			list = list ?? new List<JSONObject>();
			keys = keys ?? new List<string>();
			while (keys.Count < list.Count)
				keys.Add(keys.Count.ToString(CultureInfo.InvariantCulture));
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
	public void AddField(string name, int val) { AddField(name, Number(val)); }
	public void AddField(string name, long val) { AddField(name, Number(val)); }
	public void AddField(string name, bool val) { AddField(name, new JSONObject { type = Type.BOOL, b = val }); }

	public void SetField(string name, JSONObject obj)
	{
		int index = keys == null || type != Type.OBJECT ? -1 : keys.IndexOf(name);
		if (index < 0)
			AddField(name, obj);
		else
			list[index] = obj ?? new JSONObject();
	}
	public void SetField(string name, int val) { SetField(name, Number(val)); }

	public JSONObject GetField(string name)
	{
		int index = keys == null || type != Type.OBJECT ? -1 : keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}
	public bool HasField(string name) { return GetField(name) != null; }

	public void Clear()
	{
		type = Type.NULL;
		list?.Clear();
		keys?.Clear();
		str = null;
		n = i = 0;
		b = false;
	}

	public override string ToString()
	{
		var sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	static readonly JsonSerializerOptions s_Escape = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING:
				sb.Append(JsonSerializer.Serialize(str ?? string.Empty, s_Escape));
				break;
			case Type.NUMBER:
				sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
			case Type.ARRAY:
				sb.Append(type == Type.OBJECT ? '{' : '[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0)
						sb.Append(',');
					if (type == Type.OBJECT)
						sb.Append(JsonSerializer.Serialize(keys[k], s_Escape)).Append(':');
					list[k].Print(sb);
				}
				sb.Append(type == Type.OBJECT ? '}' : ']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}
}
