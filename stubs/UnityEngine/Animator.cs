// Stand-in for Unity's Animator: a state it is told to play finishes at once.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get { return 1f; } }
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
