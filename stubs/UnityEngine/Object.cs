// Stand-in for Unity's UnityEngine.Object: lifetime (== null once destroyed), Instantiate, Find and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		readonly int m_Id = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name;

		public virtual string name { get { return m_Name ?? string.Empty; } set { m_Name = value; } }
		public int GetInstanceID() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
		public override int GetHashCode() { return m_Id; }

		static bool IsNull(Object o) { return o is null || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj))
				return;
			if (t > 0f)
				Engine.Schedule(Time.time + t, () => Destroy(obj));
			else
				Engine.DestroyAtFrameEnd(obj);
		}
		/// <summary>
		/// allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy an asset
		/// unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go = go.transform.root.gameObject;
				go.m_DontDestroy = true;
				go.SetScene(Engine.DontDestroyScene);
			}
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}
		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object clone = Instantiate(original, parent, false);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return Cloner.CloneGameObject(go, parent);
			if (original is Component c)
			{
				GameObject clone = Cloner.CloneGameObject(c.gameObject, parent);
				int index = Array.IndexOf(c.gameObject.m_Components.ToArray(), c);
				return clone.m_Components[index];
			}
			// MemberwiseClone copies the readonly m_Id, so the copy shares the original's
			// GetInstanceID and GetHashCode, unlike Unity, which gives every clone its own ID.
			Object copy = (Object)original.MemberwiseClone();
			copy.m_Name = original.name + "(Clone)";
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
						found.Add(c);
			}
			return found.ToArray();
		}
	}

	/// <summary>Copies a GameObject hierarchy as Unity's Instantiate does: fields that point inside the copy are pointed at the copy.</summary>
	static class Cloner
	{
		public static GameObject CloneGameObject(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(original, map);
			root.name = original.name + "(Clone)";
			foreach (object copy in map.Values.ToArray())
				if (copy is Component c && !(c is Transform))
					Remap(c, map);
			root.transform.m_Parent = null;
			root.SetScene(Engine.ActiveSceneHandle);
			// instantiateInWorldSpace is ignored: the clone always keeps its local values under
			// parent, unlike Unity, which with true keeps the original's world position.
			if (parent != null)
				root.transform.SetParent(parent, false);
			else
				Engine.AddRoot(root);
			Engine.Awaken(root);
			return root;
		}

		static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
		{
			// The copied GameObject keeps the original's m_Id, unlike Unity, where the clone gets
			// a new instance ID.
			var go = (GameObject)original.CloneShell();
			map[original] = go;
			go.m_Components = new List<Component>();
			foreach (Component c in original.m_Components)
			{
				Component copy = c.CloneShell();
				copy.m_GameObject = go;
				if (copy is Behaviour b)
					b.ResetLifecycle();
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			Transform t = go.transform;
			t.m_Children = new List<Transform>();
			foreach (Transform child in original.transform.m_Children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.m_Parent = t;
				t.m_Children.Add(childCopy.transform);
			}
			return go;
		}

		static void Remap(object target, Dictionary<object, object> map)
		{
			for (Type type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				// Every field is remapped, private ones without SerializeField too, unlike Unity's
				// Instantiate, which carries over only serialized fields.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && f.FieldType.IsValueType)
						continue;
					object value = f.GetValue(target);
					object remapped = RemapValue(value, map);
					if (!ReferenceEquals(value, remapped))
						f.SetValue(target, remapped);
				}
			}
		}

		static object RemapValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			if (map.TryGetValue(value, out object mapped))
				return mapped;
			if (value is Array array && array.Rank == 1)
			{
				var copy = (Array)array.Clone();
				if (typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(RemapValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(item is Object ? RemapValue(item, map) : item);
				return copy;
			}
			if (value is Events.UnityEventBase unityEvent)
				return unityEvent.Copy(v => RemapValue(v, map));
			Type type = value.GetType();
			if (type.IsClass && !(value is Object) && !(value is string) && !(value is Delegate) && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = MemberwiseCloneOf(value); // serialized data is the copy's own, as Unity copies it
				map[value] = copy;
				Remap(copy, map);
				return copy;
			}
			return value;
		}

		static readonly Func<object, object> MemberwiseCloneOf = (Func<object, object>)Delegate.CreateDelegate(typeof(Func<object, object>),
			typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic));
	}
}
