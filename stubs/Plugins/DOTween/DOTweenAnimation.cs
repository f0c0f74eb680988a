// Stand-in for DOTween Pro's DOTweenAnimation: a tween set up in the inspector on its own object. Its kind and end values are the
// editor's, which nothing here sets, so it makes no tween and playing it does nothing; it keeps the values the game reads and sets.
using UnityEngine;

namespace DG.Tweening
{
	public class DOTweenAnimation : MonoBehaviour
	{
		public float delay;
		public float duration = 1f;
		public float endValueFloat;
		public Color endValueColor = Color.white;

		public void CreateTween() { }

		public void DOPlay() { }
		public void DOPause() { }
		public void DOPlayForward() { }
		public void DOPlayBackwards() { }
		public void DORewind() { }
		public void DORestart(bool fromHere = false) { }
	}
}
