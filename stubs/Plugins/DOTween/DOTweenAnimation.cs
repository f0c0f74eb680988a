// Stand-in for DOTween Pro's DOTweenAnimation: a tween set up in the inspector on its own object, made on Awake and kept for replays.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum DOTweenAnimationType { None, Move, LocalMove, LocalRotate, Scale, Color, Fade }

	public class DOTweenAnimation : MonoBehaviour
	{
		public DOTweenAnimationType animationType;
		public float delay;
		public float duration = 1f;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;
		public LoopType loopType;
		public bool isRelative;
		public bool autoPlay = true;
		public float endValueFloat;
		public Vector3 endValueV3;
		public Color endValueColor = Color.white;
		public Tween tween;

		void Awake() { CreateTween(); }

		public void CreateTween()
		{
			tween?.Kill();
			Graphic graphic = GetComponents<Graphic>().FirstOrDefault();
			CanvasGroup group = GetComponents<CanvasGroup>().FirstOrDefault();
			switch (animationType)
			{
				case DOTweenAnimationType.Move: tween = transform.DOMove(endValueV3, duration); break;
				case DOTweenAnimationType.LocalMove: tween = transform.DOLocalMove(endValueV3, duration); break;
				case DOTweenAnimationType.LocalRotate: tween = transform.DOLocalRotate(endValueV3, duration); break;
				case DOTweenAnimationType.Scale: tween = transform.DOScale(endValueFloat, duration); break;
				case DOTweenAnimationType.Color: tween = graphic?.DOColor(endValueColor, duration); break;
				case DOTweenAnimationType.Fade: tween = graphic != null ? graphic.DOFade(endValueFloat, duration) : group?.DOFade(endValueFloat, duration); break;
				default: tween = null; break;
			}
			tween?.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetRelative(isRelative).SetAutoKill(false);
			if (!autoPlay)
				tween?.Pause();
		}

		public void DOPlay() { tween?.Play(); }
		public void DOPause() { tween?.Pause(); }
		public void DOPlayForward() { tween?.PlayTowards(true); }
		public void DOPlayBackwards() { tween?.PlayTowards(false); }
		public void DORewind() { tween?.Rewind(); }
		public void DORestart(bool fromHere = false) { tween?.Restart(); }
	}
}
