// Stand-in for Unity's Animator: a state it is told to play finishes at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		public float normalizedTime { get { return 1f; } }
	}

	public class Animator : Behaviour
	{
		int m_State;
		public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { m_State = StringToHash(stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Hash = m_State }; }
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
