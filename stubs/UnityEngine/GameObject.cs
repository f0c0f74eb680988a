// Stand-in for Unity's GameObject: components, activation, Find, SendMessage; placeholders stand in for editor-made objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal int m_Scene;
		/// <summary>Stands in for an object that the editor would have made: it answers GetComponent by adding the component.</summary>
		internal bool m_Placeholder;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Components.Add(new Transform { m_GameObject = this });
			m_Scene = Engine.ActiveSceneHandle;
			Engine.AddRoot(this);
			foreach (Type t in components)
				AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_Components.Add(new Transform { m_GameObject = this });
			m_Scene = -1;
		}
		internal Object CloneShell() { return (Object)MemberwiseClone(); }

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and reports an
		/// error otherwise.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_ActiveSelf)
						return false;
				return m_Scene >= 0 && !m_Destroyed;
			}
		}
		/// <summary>
		/// A tag that is not defined is simply compared as a string here and gives false, unlike
		/// Unity, which reports an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		internal void SetScene(int scene)
		{
			m_Scene = scene;
			foreach (Transform child in transform.m_Children)
				child.gameObject.SetScene(scene);
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (!wasActive && activeInHierarchy)
				Engine.Awaken(this);
			else if (wasActive && !activeInHierarchy)
				Engine.Disable(this);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform))
				{
					var rt = new RectTransform();
					rt.TakeOver(transform);
					m_Components[0] = rt;
				}
				return transform;
			}
			var component = (Component)Activator.CreateInstance(type, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			// the components it requires come first, each once (two may require each other)
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
					if (t != null && !m_Components.Any(t.IsInstanceOfType))
						AddComponent(t);
			if (m_Placeholder)
				Placeholders.Fill(component);
			if (activeInHierarchy)
				Engine.Awaken(component);
			return component;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			if (m_Placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
				return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return m_Components.Where(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour))
					continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { Engine.ConvertArgument(value, ps[0].ParameterType) };
				Engine.Call(c, m, args);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
				foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.m_Parent == null && g.activeInHierarchy && g.name == parts[0]))
				{
					Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}
}
