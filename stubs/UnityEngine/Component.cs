// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lifecycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public override string name { get { return m_GameObject?.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		internal Component CloneShell() { return (Component)MemberwiseClone(); }

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.FindInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.AllInChildren(includeInactive).OfType<T>().ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_Parent)
				foreach (Component c in t.gameObject.m_Components)
					if (c is T found)
						return found;
			return default(T);
		}
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnabled;

		internal void ResetLifecycle()
		{
			m_Awoken = false;
			m_Started = false;
			m_OnEnabled = false;
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy)
				{
					if (value)
						Engine.Awaken(this);
					else
						Engine.DisableBehaviour(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal readonly List<Engine.Timer> m_Invokes = new List<Engine.Timer>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			// Unity returns null here. This stub returns a coroutine already marked done, so a
			// routine that yields it goes on at once.
			if (!m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return new Coroutine(this, routine) { m_Done = true };
			}
			var co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			co.Step();
			return co;
		}
		/// <summary>
		/// Needs a method with that name to exist. If none matches, this throws a
		/// NullReferenceException instead of logging an error.
		/// </summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.FindMethod(GetType(), methodName, value);
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args));
		}
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
				if (co.Root != null && co.Root.GetType().Name.StartsWith("<" + methodName + ">"))
					co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
				co.Stop();
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			var m = Engine.FindMethod(GetType(), methodName, null);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			var timer = new Engine.Timer { Name = methodName, Due = Time.time + Math.Max(time, 0f), Repeat = repeatRate, Owner = this };
			timer.Action = () => Engine.Call(this, m, null);
			m_Invokes.Add(timer);
			Engine.AddTimer(timer);
		}
		public void CancelInvoke()
		{
			foreach (Engine.Timer t in m_Invokes)
				t.Cancelled = true;
			m_Invokes.Clear();
		}
		public void CancelInvoke(string methodName)
		{
			foreach (Engine.Timer t in m_Invokes.Where(t => t.Name == methodName).ToArray())
			{
				t.Cancelled = true;
				m_Invokes.Remove(t);
			}
		}
		public bool IsInvoking() { return m_Invokes.Any(t => !t.Cancelled); }
		public bool IsInvoking(string methodName) { return m_Invokes.Any(t => !t.Cancelled && t.Name == methodName); }
	}
}
