// Stand-in for Unity's Resources and TextAsset: a file under the game's Resources folder (copied beside the program) loads as a
// TextAsset by its path without extension; missing prefabs and art load as placeholders (see Placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		/// <summary>The folder that the game's Resources files are copied to.</summary>
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir))
				return null;
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string file = FindFile(path);
			if (file != null)
			{
				if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
					return null;
				if (!s_Cache.TryGetValue(path, out Object asset))
					s_Cache[path] = asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				return asset;
			}
			if (systemTypeInstance == typeof(TextAsset))
				return null;
			// Unity returns null when no asset is at a path, but this stub returns a placeholder
			// instead, cached per path and type; only a TextAsset request still gets null.
			string key = path + "|" + systemTypeInstance.FullName;
			if (!s_Cache.TryGetValue(key, out Object placeholder) || placeholder == null)
				s_Cache[key] = placeholder = Placeholders.Asset(path, systemTypeInstance);
			return placeholder;
		}
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The request is complete as soon as it is returned, where Unity's finishes in a later
			// frame.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Complete();
			return request;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
