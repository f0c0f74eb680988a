// Stand-in for Unity's AnimationCurve: the curve an inspector would draw. None is drawn here, so a curve is empty and evaluates to 0,
// as an empty curve does in Unity.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		public float Evaluate(float time) { return 0f; }
	}
}
