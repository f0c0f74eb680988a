// Stand-in for Unity's Animator: it keeps parameters; a state it is told to play finishes at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_Length;
		public float normalizedTime { get { return 1f; } }
		public float length { get { return m_Length; } }
		public int fullPathHash { get { return m_Hash; } }
		public int shortNameHash { get { return m_Hash; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		int m_State;

		public float speed { get; set; } = 1f;
		public bool isInitialized { get { return true; } }
		public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { m_State = StringToHash(stateName); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { m_State = stateNameHash; }
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0f) { Play(stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Hash = m_State }; }
		public bool IsInTransition(int layerIndex) { return false; }
		public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Parameters[id] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(StringToHash(name)); }
		public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public bool GetBool(string name) { return m_Parameters.TryGetValue(StringToHash(name), out object v) && (bool)v; }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public int GetInteger(string name) { return m_Parameters.TryGetValue(StringToHash(name), out object v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public float GetFloat(string name) { return m_Parameters.TryGetValue(StringToHash(name), out object v) ? (float)v : 0f; }
		public void Rebind() { m_Parameters.Clear(); }
		public void Update(float deltaTime) { }
	}
}
