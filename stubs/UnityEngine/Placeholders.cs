// Stands in for the editor: prefabs, scene objects and art that the repository does not hold. A missing prefab at .../Name is a
// GameObject whose root holds the game's MonoBehaviour named Name; a placeholder answers GetComponent<T>() by adding T, and a
// component added to it gets a placeholder in each serialized Object field that is still null. Missing art is a blank object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Placeholders
	{
		static Dictionary<string, Type> s_Behaviours;
		/// <summary>Gives a missing prefab what the editor put in it, by its path (the start sets it).</summary>
		public static Action<string, GameObject> PrefabMade;

		/// <summary>The game's MonoBehaviour with that name, case aside.</summary>
		public static Type FindBehaviour(string name)
		{
			if (s_Behaviours == null)
			{
				s_Behaviours = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp"))
					foreach (Type t in a.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
						if (!s_Behaviours.ContainsKey(t.Name))
							s_Behaviours[t.Name] = t;
			}
			return s_Behaviours.TryGetValue(name, out Type type) ? type : null;
		}

		/// <summary>A new placeholder GameObject in the active scene (what a scene would hold).</summary>
		public static GameObject Create(string name, Transform parent = null)
		{
			var go = new GameObject(name) { m_Placeholder = true };
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go;
		}

		internal static Object Asset(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name, true) { m_Placeholder = true };
				Type behaviour = FindBehaviour(name);
				if (behaviour != null)
					go.AddComponent(behaviour);
				PrefabMade?.Invoke(path, go);
				if (type == typeof(Object) || type == typeof(GameObject))
					return go;
				return go.GetComponent(type);
			}
			if (type.IsAbstract)
				return null;
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		/// <summary>Gives each serialized field of a component added to a placeholder what the editor would: a placeholder for an Object
		/// (a game behaviour on the way up is not repeated but linked; an engine component is its own part), Unity's default for the rest.</summary>
		internal static void Fill(Component component)
		{
			if (component.GetType().Assembly == typeof(Object).Assembly)
			{
				// an engine component holds its art in properties: a blank asset where it has none (an AudioSource's clip, ...)
				foreach (PropertyInfo p in component.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if (typeof(Object).IsAssignableFrom(p.PropertyType) && !typeof(Component).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(GameObject)
						&& !p.PropertyType.IsAbstract && p.PropertyType != typeof(Object) && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetValue(component) as Object == null)
						p.SetValue(component, Make(component, component.name, p.PropertyType));
				return;
			}
			for (Type type = component.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
			{
				foreach (FieldInfo f in SerializedFields(type))
				{
					object held = f.GetValue(component);
					if (!typeof(Object).IsAssignableFrom(f.FieldType))
						f.SetValue(component, Serialized(f.FieldType, held, 0));
					else if (held as Object == null && Make(component, f.Name, f.FieldType) is object value)
						f.SetValue(component, value);
				}
			}
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)));
		}

		/// <summary>What Unity's serializer gives a field it holds: an empty string, array or list, a new serializable object; and the
		/// same to the fields of a serializable object or struct, all the way down (its object references stay null).</summary>
		static object Serialized(Type type, object held, int depth)
		{
			if (held == null && type == typeof(string))
				return string.Empty;
			if (held == null && type.IsArray)
				return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (held == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			bool serializable = type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "UnityEngine";
			if (!serializable || depth > 10 || type.IsPrimitive || type.IsEnum || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type)
				|| held == null && type.IsClass && type.GetConstructor(Type.EmptyTypes) == null)
				return held;
			object value = held ?? Activator.CreateInstance(type);
			if (type.Assembly != typeof(Object).Assembly)
				foreach (FieldInfo f in SerializedFields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)))
					f.SetValue(value, Serialized(f.FieldType, f.GetValue(value), depth + 1));
			return value;
		}

		static object Make(Component owner, string fieldName, Type type)
		{
			if (type == typeof(GameObject))
				return Create(fieldName, owner.transform, owner.gameObject.m_Scene).gameObject;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.ContainsGenericParameters)
					return null;
				// a game behaviour on the way up is the one the editor links (a page's owning panel), never a repeat; an engine
				// component is a part of its own (a panel's own Canvas)
				if (type.Assembly != typeof(Object).Assembly && OnTheWayUp(owner.transform, type) is Component up)
					return up;
				GameObject child = Create(fieldName, owner.transform, owner.gameObject.m_Scene);
				return type == typeof(Transform) ? child.transform : child.AddComponent(type);
			}
			if (type.IsAbstract || type == typeof(Object))
				return null;
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = fieldName;
			return asset;
		}

		static GameObject Create(string name, Transform parent, int scene)
		{
			var go = new GameObject(name, true) { m_Placeholder = true, m_Scene = scene };
			go.transform.m_Parent = parent;
			parent.m_Children.Add(go.transform);
			return go;
		}

		static Component OnTheWayUp(Transform t, Type type)
		{
			for (; t != null; t = t.m_Parent)
				if (t.gameObject.m_Components.FirstOrDefault(c => c.GetType() == type) is Component c)
					return c;
			return null;
		}
	}
}
