// Stand-in for Unity's JsonUtility, as Unity does it: the public and [SerializeField] fields of [Serializable] types, arrays and
// List<T> of them, enums as numbers; properties and dictionaries are left out; a missing member keeps its default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return string.Empty;
			var sb = new StringBuilder();
			WriteObject(sb, obj, 0);
			if (!prettyPrint)
				return sb.ToString();
			// The indented text uses System.Text.Json's two-space indentation, unlike Unity's
			// pretty print, which indents by four spaces.
			using (JsonDocument doc = JsonDocument.Parse(sb.ToString()))
				return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true });
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				// Any type is created here, MonoBehaviour included, unlike Unity, which refuses to
				// make new MonoBehaviour or ScriptableObject instances from JSON and throws an
				// ArgumentException.
				object target = Activator.CreateInstance(type, true);
				Populate(target, doc.RootElement);
				return target;
			}
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType, true))
						yield return f;
		}

		static bool IsSerializable(Type type, bool allowList)
		{
			if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
				return false;
			if (type.IsArray)
				return allowList && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return allowList && IsSerializable(type.GetGenericArguments()[0], false);
			if (type.Namespace == "UnityEngine" && type.IsValueType)
				return true;
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface
				&& !(type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type));
		}

		static void WriteObject(StringBuilder sb, object obj, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				object value = f.GetValue(obj);
				if (value == null && !f.FieldType.IsArray && f.FieldType != typeof(string) && !IsList(f.FieldType) && depth + 1 >= MaxDepth)
					continue;
				if (!first)
					sb.Append(',');
				first = false;
				WriteString(sb, f.Name);
				sb.Append(':');
				WriteValue(sb, value, f.FieldType, depth + 1);
			}
			sb.Append('}');
		}

		static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

		static void WriteValue(StringBuilder sb, object value, Type type, int depth)
		{
			if (type == typeof(string))
				WriteString(sb, (string)value ?? string.Empty);
			else if (type == typeof(bool))
				sb.Append((bool)value ? "true" : "false");
			else if (type.IsEnum)
				sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			else if (type == typeof(float))
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else if (type == typeof(double))
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			else if (type == typeof(char))
				sb.Append((int)(char)value);
			else if (type.IsPrimitive || type == typeof(decimal))
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (type.IsArray || IsList(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (value != null)
					foreach (object item in (IEnumerable)value)
					{
						if (!first)
							sb.Append(',');
						first = false;
						WriteValue(sb, item ?? Activator.CreateInstance(element, true), element, depth);
					}
				sb.Append(']');
			}
			else
				WriteObject(sb, value ?? Activator.CreateInstance(type, true), depth);
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append(JsonSerializer.Serialize(s, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}

		static void Populate(object target, JsonElement json)
		{
			var values = new Dictionary<string, JsonElement>();
			foreach (JsonProperty p in json.EnumerateObject())
				values[p.Name] = p.Value;
			foreach (FieldInfo f in Fields(target.GetType()))
				if (values.TryGetValue(f.Name, out JsonElement e))
					f.SetValue(target, Read(e, f.FieldType, f.GetValue(target)));
		}

		static object Read(JsonElement e, Type type, object existing)
		{
			if (type == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? existing : e.GetRawText();
			if (type == typeof(bool))
				return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0
					|| e.ValueKind == JsonValueKind.String && (e.GetString() == "1" || e.GetString().Equals("true", StringComparison.OrdinalIgnoreCase));
			if (type.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String && !double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
					return Enum.Parse(type, e.GetString(), true);
				return Enum.ToObject(type, (long)Number(e));
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (type == typeof(char))
					return (char)(long)Number(e);
				double n = Number(e);
				if (type != typeof(float) && type != typeof(double) && type != typeof(decimal))
					n = Math.Truncate(n);
				return Convert.ChangeType(n, type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray || IsList(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = new List<object>();
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in e.EnumerateArray())
						items.Add(Read(item, element, null));
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++)
						array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in items)
					list.Add(item);
				return list;
			}
			object target = existing ?? Activator.CreateInstance(type, true);
			if (e.ValueKind == JsonValueKind.Object)
				Populate(target, e);
			return target;
		}

		static double Number(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return 1;
				case JsonValueKind.String:
					return double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
				default: return 0;
			}
		}
	}
}
