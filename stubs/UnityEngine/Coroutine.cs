// Stand-in for Unity's coroutines and yield instructions: null, WaitForSeconds, WaitForEndOfFrame, a nested IEnumerator or
// Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour m_Owner;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Root;
		object m_Waiting;
		internal bool m_Done;
		internal bool m_AtEndOfFrame;
		bool m_Registered;
		int m_Frame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			Root = routine;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		bool Ready()
		{
			switch (m_Waiting)
			{
				case null: return true;
				case WaitForSeconds w: return Time.time + 1e-5f >= w.m_Due;
				case Coroutine co: return co.m_Done;
				case AsyncOperation op: return op.isDone;
				case WaitForEndOfFrame _: return true;
				default: return true;
			}
		}

		internal void Poll()
		{
			if (m_Done || !Ready() || m_Frame == Time.frameCount && !m_AtEndOfFrame)
				return;
			Step();
		}

		/// <summary>Runs the routine until its next wait.</summary>
		internal void Step()
		{
			if (m_Owner.m_Destroyed)
			{
				Stop();
				return;
			}
			m_AtEndOfFrame = false;
			while (m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_Done)
					return;
				if (!more)
				{
					m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				switch (current)
				{
					case WaitForSeconds w:
						w.m_Due = Time.time + w.m_Seconds;
						m_Waiting = w;
						break;
					case WaitForEndOfFrame _:
						m_Waiting = current;
						m_AtEndOfFrame = true;
						break;
					case Coroutine co:
						if (co.m_Done)
							continue;
						m_Waiting = co;
						break;
					case AsyncOperation op:
						if (op.isDone)
							continue;
						m_Waiting = op;
						break;
					case IEnumerator nested:
						m_Stack.Push(nested);
						continue;
					default:
						m_Waiting = null;
						break;
				}
				m_Frame = Time.frameCount;
				if (!m_Registered && m_Owner.m_Coroutines.Contains(this))
				{
					m_Registered = true;
					Engine.AddCoroutine(this);
				}
				return;
			}
			Stop();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		internal float m_Due;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// No case handles this type, so it works like yield null: the routine resumes on the next
	/// frame. Unity resumes it after the next physics step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
		internal void Complete() { m_Done = true; }
	}
}
