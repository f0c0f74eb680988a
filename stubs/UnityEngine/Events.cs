// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent, and the editor's UnityEventTools that wires a listener as the
// inspector does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public enum UnityEventCallState { Off, EditorAndRuntime }

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_Calls = new List<Delegate>();
		/// <summary>The listeners wired in the editor, each a method of an object; called before those added at run time.</summary>
		internal readonly List<Delegate> m_PersistentCalls = new List<Delegate>();
		public void RemoveAllListeners() { m_Calls.Clear(); }
		/// <summary>
		/// Ignored here, so a persistent listener set Off is still called; in Unity, Off stops that
		/// listener from being called.
		/// </summary>
		public void SetPersistentListenerState(int index, UnityEventCallState state) { }
		public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
		internal void Raise(params object[] args)
		{
			foreach (Delegate call in m_PersistentCalls.Concat(m_Calls).ToArray())
			{
				try { call.DynamicInvoke(args); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		}
		/// <summary>A copy's own event (Instantiate): the listeners added at run time stay with their object, the editor's call the copy's objects.</summary>
		internal UnityEventBase Copy(Func<object, object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (Delegate call in m_PersistentCalls)
				copy.m_PersistentCalls.Add(Delegate.CreateDelegate(call.GetType(), remap(call.Target), call.Method));
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void Invoke() { Raise(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void Invoke(T0 arg0) { Raise(arg0); }
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.m_PersistentCalls.Add(call); }
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.m_PersistentCalls.Add(call); }
	}
}
