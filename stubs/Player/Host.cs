// The start's engine side: loads scene 0, lets Scenes fill each loaded scene, runs frames and carries out the commands
// click, send, type, wait, screen and quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
	public class Host
	{
		public readonly string Server;
		public readonly string DataPath;
		public bool Quit { get; private set; }
		/// <summary>Starts at the battle scene with its standalone setting on, instead of scene 0.</summary>
		public bool Standalone;
		/// <summary>The host whose scenes are loading: one world runs at a time.</summary>
		static Host s_Current;

		public Host(string server, string dataPath)
		{
			Server = server.TrimEnd('/');
			DataPath = Path.GetFullPath(dataPath);
		}

		public void Start()
		{
			Engine.Reset();
			ManagerData.IsReady = ManagerMain.IsReady = false; // as in a new process: a second start in one (tests) reads the game data again
			Application.persistentDataPath = DataPath;
			if (s_Current == null)
				SceneManager.sceneLoaded += (scene, mode) => Scenes.Fill(scene.name, s_Current);
			Placeholders.PrefabMade = Prefabs.Fill;
			s_Current = this;
			SceneManager.LoadScene(Standalone ? "tsMainBattle" : "tsSignIn");
			Engine.RunFrame();
		}

		/// <summary>Carries out one command; returns what it prints.</summary>
		public string Execute(string line)
		{
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return null;
			string output = null;
			switch (words[0])
			{
				case "click":
					output = Click(Arg(words, 1));
					break;
				case "send":
					string[] rest = Arg(words, 2)?.Split(' ', 2) ?? new string[0];
					output = Send(Arg(words, 1), rest.FirstOrDefault(), rest.Length > 1 ? rest[1] : null);
					break;
				case "type":
					output = Type(Arg(words, 1), words.Length > 2 ? words[2] : string.Empty);
					break;
				case "wait":
					Engine.RunSeconds(float.Parse(Arg(words, 1) ?? "1", CultureInfo.InvariantCulture));
					return null;
				case "screen":
					return ScreenText();
				case "quit":
					Quit = true;
					return null;
				default:
					return "unknown command: " + words[0];
			}
			Engine.RunFrame();
			return output;
		}

		static string Arg(string[] words, int i) { return i < words.Length ? words[i] : null; }

		/// <summary>The active object (or with hidden, any object) at PATH: its name, or the end of its path with '/'; NAME#N is the
		/// N-th (from 0) of the children of one parent so named.</summary>
		public static GameObject Find(string path, bool hidden = false)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy && !hidden)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && Is(t, parts[i]))
				{
					t = t.parent;
					i--;
				}
				if (i < 0)
					return go;
			}
			return null;
		}

		static bool Is(Transform t, string part)
		{
			int hash = part.LastIndexOf('#');
			if (hash < 0 || !int.TryParse(part.Substring(hash + 1), out int n))
				return t.name == part;
			string name = part.Substring(0, hash);
			return t.name == name && t.parent != null && t.parent.Cast<Transform>().Where(c => c.name == name).ElementAtOrDefault(n) == t;
		}

		string Click(string path)
		{
			GameObject go = Find(path);
			if (go == null)
				return "nothing at " + path;
			if (go.GetComponents<Button>().FirstOrDefault() is Button button)
			{
				if (!button.IsInteractable())
					return path + " cannot be pressed";
				button.Press();
				return null;
			}
			if (go.GetComponents<Toggle>().FirstOrDefault() is Toggle toggle)
			{
				if (toggle.IsInteractable())
					toggle.isOn = !toggle.isOn;
				return null;
			}
			return "no Button or Toggle at " + path;
		}

		string Send(string path, string method, string arg)
		{
			GameObject go = Find(path);
			if (go == null)
				return "nothing at " + path;
			if (method == null)
				return "send PATH METHOD [ARG]";
			go.SendMessage(method, (object)(Find(arg) ?? Find(arg, true)) ?? arg, SendMessageOptions.RequireReceiver);
			return null;
		}

		string Type(string path, string text)
		{
			GameObject go = Find(path);
			InputField field = go?.GetComponents<InputField>().FirstOrDefault();
			if (field == null && go?.GetComponents<Text>().FirstOrDefault() is Text shown)
			{
				shown.text = text; // the Text of a field the prefab would hold: the page reads it
				return null;
			}
			field ??= go?.GetComponentInChildren<InputField>();
			if (field == null)
				return "no InputField at " + path;
			field.EndEdit(text);
			return null;
		}

		/// <summary>The active objects under the canvases, indented, with each Text's string, each Button's and Toggle's
		/// state and each InputField's text.</summary>
		public static string ScreenText()
		{
			var sb = new StringBuilder();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy && go.GetComponents<Canvas>().Length > 0 && (go.transform.parent == null || go.transform.parent.GetComponentInParent<Canvas>() == null))
					Print(sb, go.transform, 0);
			return sb.ToString().TrimEnd('\n');
		}

		static void Print(StringBuilder sb, Transform t, int depth)
		{
			GameObject go = t.gameObject;
			if (!go.activeInHierarchy)
				return;
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go.GetComponents<Component>())
			{
				switch (c)
				{
					case Text text when text.enabled:
						sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
						break;
					case Button button:
						sb.Append(button.IsInteractable() ? " [button]" : " [button, off]");
						break;
					case Toggle toggle:
						sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
						break;
					case InputField input:
						sb.Append(" [input \"").Append(input.text).Append("\"]");
						break;
				}
			}
			sb.Append('\n');
			foreach (Transform child in t)
				Print(sb, child, depth + 1);
		}
	}
}
