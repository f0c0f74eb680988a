// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent (no listeners wired in the editor).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public enum UnityEventCallState { Off, EditorAndRuntime }

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_Calls = new List<Delegate>();
		public void RemoveAllListeners() { m_Calls.Clear(); }
		public void SetPersistentListenerState(int index, UnityEventCallState state) { }
		internal void Raise(params object[] args)
		{
			foreach (Delegate call in m_Calls.ToArray())
			{
				try { call.DynamicInvoke(args); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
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
