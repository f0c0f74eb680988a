// Stand-in for DOTween's shortcuts (DOMove, DOScale, DOFade, ...): tweens made on a component, which is their target.
using System;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored by every move in this stub, while DOTween rounds the tweened values
		/// to whole numbers when it is true.
		/// </summary>
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => t.position, v => t.position = v, endValue, duration).On(t);
		}
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => t.localPosition, v => t.localPosition = v, endValue, duration).On(t);
		}
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration);
		}
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration);
		}
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
		{
			return DOTween.To(() => t.localScale, v => t.localScale = v, endValue, duration).On(t);
		}
		public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }
		public static Tweener DOScaleX(this Transform t, float endValue, float duration)
		{
			return Axis(t, () => t.localScale, v => t.localScale = v, 0, endValue, duration);
		}
		public static Tweener DOScaleY(this Transform t, float endValue, float duration)
		{
			return Axis(t, () => t.localScale, v => t.localScale = v, 1, endValue, duration);
		}
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// Any mode but Fast tweens straight to endValue here, while DOTween's WorldAxisAdd and
			// LocalAxisAdd add endValue to the current rotation instead.
			return DOTween.Make<Vector3, Vector3, VectorOptions>(() => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, v => v,
				(a, b, k) => Vector3.LerpUnclamped(a, mode == RotateMode.Fast ? a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)) : b, k),
				(a, b) => a + b).On(t);
		}
		/// <summary>Turns by that much from wherever the other tweens have put the rotation, so that several can run at once.</summary>
		public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Vector3 done = Vector3.zero;
			return DOTween.To(() => done, v => { t.Rotate(v - done, Space.World); done = v; }, byValue, duration).On(t);
		}
		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
		{
			var waypoints = new Path(pathType, path);
			return DOTween.Make<Vector3, Path, PathOptions>(() => t.position, v => t.position = v, waypoints, duration, v => waypoints.From(v), (a, b, k) => a.Point(k), null).On(t);
		}
		public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			return t.DOShakePosition(duration, Vector3.one * strength, vibrato, randomness);
		}
		/// <summary>
		/// randomness is ignored by the shakes in this stub; DOTween uses it to vary the direction
		/// of each shake step.
		/// </summary>
		public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			return Vibrate(t, () => t.localPosition, v => t.localPosition = v, duration, Shake(strength, vibrato));
		}
		public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
		{
			return Vibrate(t, () => t.localScale, v => t.localScale = v, duration, Shake(strength, vibrato));
		}
		public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Vibrate(t, () => t.localPosition, v => t.localPosition = v, duration, Punch(punch, vibrato, elasticity));
		}
		public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Vibrate(t, () => t.localEulerAngles, v => t.localEulerAngles = v, duration, Punch(punch, vibrato, elasticity));
		}

		public static Tweener DOFade(this Graphic g, float endValue, float duration) { return DOTween.ToAlpha(() => g.color, c => g.color = c, endValue, duration).On(g); }
		public static Tweener DOColor(this Graphic g, Color endValue, float duration) { return DOTween.To(() => g.color, c => g.color = c, endValue, duration).On(g); }
		public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) { return DOTween.To(() => g.alpha, a => g.alpha = a, endValue, duration).On(g); }
		public static Tweener DOFade(this Outline o, float endValue, float duration) { return DOTween.ToAlpha(() => o.effectColor, c => o.effectColor = c, endValue, duration).On(o); }
		public static Tweener DOFillAmount(this Image image, float endValue, float duration)
		{
			return DOTween.To(() => image.fillAmount, f => image.fillAmount = f, Mathf.Clamp01(endValue), duration).On(image);
		}
		/// <summary>Types the new text in, letter by letter.</summary>
		public static Tweener DOText(this Text text, string endValue, float duration)
		{
			return DOTween.Make<string, string, StringOptions>(() => text.text, s => text.text = s, endValue, duration, v => v,
				(a, b, k) => b.Substring(0, Mathf.RoundToInt(b.Length * Mathf.Clamp01(k))), (a, b) => a + b).On(text);
		}

		internal static T On<T>(this T tween, object target) where T : Tween
		{
			tween.target = target;
			return tween;
		}
		/// <summary>A Vector3 tween held to one axis, as DOTween makes it: only that axis of a start value given moves.</summary>
		static Tweener Axis(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, int axis, float endValue, float duration)
		{
			Vector3 end = get();
			end[axis] = endValue;
			return DOTween.To(get, x => { Vector3 v = get(); v[axis] = x[axis]; set(v); }, end, duration).On(t);
		}
		static Tweener Vibrate(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration, Func<float, Vector3> offset)
		{
			return DOTween.Make<Vector3, Vector3, VectorOptions>(get, set, Vector3.zero, duration, v => v, (a, b, k) => a + offset(k), (a, b) => a).SetEase(Ease.Linear).On(t);
		}
		static Func<float, Vector3> Shake(Vector3 strength, int vibrato)
		{
			Vector3[] steps = Enumerable.Range(0, Math.Max(vibrato, 1)).Select(i => Vector3.Scale(UnityEngine.Random.insideUnitSphere, strength)).ToArray();
			return k => k >= 1f ? Vector3.zero : steps[Math.Min((int)(k * steps.Length), steps.Length - 1)] * (1f - k);
		}
		static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity)
		{
			return k =>
			{
				float w = Mathf.Sin(k * vibrato * Mathf.PI) * (1f - k);
				return punch * (w < 0f ? w * elasticity : w);
			};
		}
	}
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	/// <summary>The points a DOPath tween goes through, from where the object was when the tween started.</summary>
	public class Path
	{
		readonly PathType m_Type;
		readonly Vector3[] m_Points;

		internal Path(PathType type, Vector3[] points)
		{
			m_Type = type;
			m_Points = points;
		}
		internal Path From(Vector3 start) { return new Path(m_Type, new[] { start }.Concat(m_Points).ToArray()); }
		internal Vector3 Point(float t)
		{
			int n = m_Points.Length - 1;
			if (n < 1)
				return m_Points[0];
			// Time is split evenly among the segments here, so a long segment is crossed faster
			// than a short one, whereas DOTween moves along a path at a speed set by its measured
			// length.
			float f = Mathf.Clamp01(t) * n;
			int i = Math.Min((int)f, n - 1);
			float u = f - i;
			Vector3 p0 = m_Points[Math.Max(i - 1, 0)], p1 = m_Points[i], p2 = m_Points[i + 1], p3 = m_Points[Math.Min(i + 2, n)];
			if (m_Type == PathType.Linear)
				return Vector3.LerpUnclamped(p1, p2, u);
			return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
		}
	}
}
