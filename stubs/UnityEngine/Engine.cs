// Stand-in for the Unity player loop: one frame is 1/60 s of game time. It calls the lifecycle messages,
// resumes coroutines, runs Invoke timers, destroys at the frame's end and loads scenes. The start (stubs/Player) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Game time moves by exactly this step each frame, however long the frame really took.
		/// Unity's frame time follows the real clock.
		/// </summary>
		public const float FrameTime = 1f / 60f;
		public const int DontDestroyScene = 0;

		internal class Timer
		{
			public string Name;
			public float Due;
			public float Repeat = -1f;
			public bool Cancelled;
			public MonoBehaviour Owner;
			public Action Action;
		}

		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Timer> s_Timers = new List<Timer>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(Task task, Action then)> s_Pending = new List<(Task, Action)>();
		static readonly List<Action> s_FrameEnd = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
		internal static int ActiveSceneHandle = 1;

		/// <summary>Empties the world: every object is destroyed, time and scenes start again (tests).</summary>
		public static void Reset()
		{
			for (GameObject[] roots; (roots = s_Roots.ToArray()).Length > 0;) // what an OnDestroy makes meanwhile goes too
			{
				s_Roots.Clear();
				foreach (GameObject go in roots)
					DestroyNow(go);
			}
			s_DestroyQueue.Clear();
			s_Timers.Clear();
			s_Coroutines.Clear();
			s_FrameEnd.Clear();
			s_Pending.Clear();
			Time.Reset();
			Random.InitState(0);
			SceneManagement.SceneManager.Reset();
			PlayerPrefs.Reload();
		}

		/// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroys and scene loads.</summary>
		public static void RunFrame()
		{
			WaitPending();
			foreach (Behaviour b in Behaviours())
				if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
				{
					b.m_Started = true;
					CallMessage(b, "Start");
				}
			foreach (Behaviour b in Behaviours())
				if (b.m_Started && b.isActiveAndEnabled)
					CallMessage(b, "Update");
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && !co.m_AtEndOfFrame)
					co.Poll();
			foreach (Timer t in s_Timers.Where(t => !t.Cancelled && t.Due <= Time.time + 1e-5f).OrderBy(t => t.Due).ToArray())
			{
				if (t.Owner != null && t.Owner.m_Destroyed)
					t.Cancelled = true;
				if (t.Cancelled)
					continue;
				if (t.Repeat > 0f)
					t.Due += t.Repeat;
				else
					t.Cancelled = true;
				try { t.Action(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			s_Timers.RemoveAll(t => t.Cancelled);
			foreach (Behaviour b in Behaviours())
				if (b.m_Started && b.isActiveAndEnabled)
					CallMessage(b, "LateUpdate");
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && co.m_AtEndOfFrame)
					co.Poll();
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (Action a in s_FrameEnd.ToArray())
			{
				s_FrameEnd.Remove(a);
				a();
			}
			while (s_DestroyQueue.Count > 0)
			{
				Object o = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			SceneManagement.SceneManager.LoadPending();
			Time.Advance();
		}

		/// <summary>Runs frames until that much game time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames; i++)
				RunFrame();
		}

		/// <summary>Work outside the frames (an HTTP request); the next frame starts by waiting for it and then runs its continuation
		/// on the main thread, so a run repeats exactly.</summary>
		internal static void AddPending(Task task, Action then = null)
		{
			lock (s_Pending)
				s_Pending.Add((task, then));
		}
		static void WaitPending()
		{
			(Task task, Action then)[] pending;
			lock (s_Pending)
			{
				pending = s_Pending.ToArray();
				s_Pending.Clear();
			}
			if (pending.Length == 0)
				return;
			// Unlike Unity, where a request finishes in the background while frames go on, the
			// frame here stops until the pending work ends or 60 seconds pass. Work still
			// unfinished is queued again for the next frame.
			Task.WaitAll(pending.Select(p => p.task.ContinueWith(_ => { })).ToArray(), TimeSpan.FromSeconds(60));
			foreach (var p in pending)
			{
				if (!p.task.IsCompleted)
					AddPending(p.task, p.then);
				else if (p.then != null)
				{
					try { p.then(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}

		internal static void AddTimer(Timer t) { s_Timers.Add(t); }
		internal static void Schedule(float due, Action action) { s_Timers.Add(new Timer { Due = due, Action = action }); }
		internal static void AddCoroutine(Coroutine co) { s_Coroutines.Add(co); }

		internal static void AddRoot(GameObject go)
		{
			if (go.m_Scene >= 0 && !s_Roots.Contains(go))
				s_Roots.Add(go);
		}
		internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
		internal static IEnumerable<GameObject> Roots(int scene) { return s_Roots.Where(g => g.m_Scene == scene && !g.m_Destroyed).ToArray(); }
		internal static IEnumerable<GameObject> AllRoots() { return s_Roots.Where(g => !g.m_Destroyed).ToArray(); }

		/// <summary>Every GameObject in the loaded scenes, depth first.</summary>
		public static IEnumerable<GameObject> SceneObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject root in s_Roots.ToArray())
				Collect(root.transform, list);
			return list;
		}
		static void Collect(Transform t, List<GameObject> list)
		{
			if (t.gameObject.m_Destroyed)
				return;
			list.Add(t.gameObject);
			foreach (Transform child in t.m_Children.ToArray())
				Collect(child, list);
		}
		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					list.AddRange(go.m_Components.OfType<Behaviour>());
			return list;
		}

		/// <summary>Awake and OnEnable for what has just become active.</summary>
		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components.ToArray())
				Awaken(c);
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf)
					Awaken(child.gameObject);
		}
		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b.m_Destroyed || !c.gameObject.activeInHierarchy)
				return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				CallMessage(b, "Awake");
			}
			if (b.m_Enabled && !b.m_OnEnabled && !b.m_Destroyed && c.gameObject.activeInHierarchy)
			{
				b.m_OnEnabled = true;
				CallMessage(b, "OnEnable");
			}
		}
		internal static void Disable(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is Behaviour b)
				{
					DisableBehaviour(b);
					(b as MonoBehaviour)?.StopAllCoroutines();
				}
			foreach (Transform child in go.transform.m_Children.ToArray())
				Disable(child.gameObject);
		}
		internal static void DisableBehaviour(Behaviour b)
		{
			if (!b.m_OnEnabled)
				return;
			b.m_OnEnabled = false;
			CallMessage(b, "OnDisable");
		}

		internal static void DestroyAtFrameEnd(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj))
				s_DestroyQueue.Add(obj);
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_Destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_Children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray().Reverse())
					DestroyComponent(c);
				go.m_Destroyed = true;
				Transform parent = go.transform.m_Parent;
				if (parent != null)
					parent.m_Children.Remove(go.transform);
				s_Roots.Remove(go);
			}
			else if (obj is Transform t)
				DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.m_GameObject?.m_Components.Remove(c);
			}
			else
				obj.m_Destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			if (c is Behaviour b)
			{
				DisableBehaviour(b);
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					mb.CancelInvoke();
				}
				if (b.m_Awoken)
					CallMessage(b, "OnDestroy");
			}
			c.m_Destroyed = true;
		}

		/// <summary>Calls a Unity message (Awake, Start, Update, ...) if the script has one; a thrown exception is logged, as Unity does.</summary>
		internal static void CallMessage(Component c, string message)
		{
			MethodInfo m = Message(c.GetType(), message);
			if (m == null || c.m_Destroyed)
				return;
			object result = Call(c, m, null);
			if (result is IEnumerator routine && c is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy)
				mb.StartCoroutine(routine);
		}
		static MethodInfo Message(Type type, string name)
		{
			lock (s_Messages)
			{
				if (!s_Messages.TryGetValue((type, name), out MethodInfo m))
				{
					for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
						m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					s_Messages[(type, name)] = m;
				}
				return m;
			}
		}
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>A method by name with no parameter or one, as SendMessage, Invoke and StartCoroutine(string) find it.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				MethodInfo match = value == null
					? ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault()
					: ms.FirstOrDefault(m => m.GetParameters().Length == 1 && CanConvert(value, m.GetParameters()[0].ParameterType))
						?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
				if (match != null)
					return match;
			}
			return null;
		}
		static bool CanConvert(object value, Type type)
		{
			if (type.IsInstanceOfType(value))
				return true;
			try { ConvertArgument(value, type); return true; }
			catch { return false; }
		}
		internal static object ConvertArgument(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) // an object argument, as the editor wires one: its component
				return go.GetComponents(type).FirstOrDefault() ?? throw new InvalidCastException();
			if (type.IsEnum)
				return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
			return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
