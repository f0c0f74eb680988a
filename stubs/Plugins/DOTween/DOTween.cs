// Stand-in for DOTween's DOTween class: it makes the tweens and a hidden DontDestroyOnLoad object runs them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Make creates the hidden runner on first use and appends each tween to one shared list. The
	/// runner's Update advances the active tweens once per frame in creation order and drops
	/// inactive ones after the pass. Kill and Complete act on active tweens that match by identity,
	/// id or target. Destroying the runner clears the list.
	/// </summary>
	public static class DOTween
	{
		static readonly List<Tween> s_Tweens = new List<Tween>();
		static DOTweenComponent s_Runner;

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make<float, float, FloatOptions>(getter, setter, endValue, duration, v => v, Mathf.LerpUnclamped, (a, b) => a + b);
		}
		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, v => v, Vector2.LerpUnclamped, (a, b) => a + b);
		}
		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Make<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, v => v, Vector3.LerpUnclamped, (a, b) => a + b);
		}
		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Make<Color, Color, ColorOptions>(getter, setter, endValue, duration, v => v, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
		}
		public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return Make<Color, Color, ColorOptions>(getter, setter, new Color(0f, 0f, 0f, endValue), duration, v => v,
				(a, b, t) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * t), (a, b) => new Color(a.r, a.g, a.b, a.a + b.a));
		}

		/// <summary>Kills the tweens of that target or id (or that tween), completing them first if asked; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId, t => t.Kill(complete)); }
		public static int Complete(object targetOrId) { return Each(targetOrId, t => t.Complete()); }
		static int Each(object targetOrId, Action<Tween> action)
		{
			if (targetOrId == null)
				return 0;
			Tween[] found = s_Tweens.FindAll(t => t.active && (t == targetOrId || Equals(t.id, targetOrId) || t.target == targetOrId)).ToArray();
			Array.ForEach(found, action);
			return found.Length;
		}

		internal static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
			Func<T1, T2> capture, Func<T2, T2, float, T1> evaluate, Func<T2, T2, T2> add) where TO : struct
		{
			if (s_Runner == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Runner = go.AddComponent<DOTweenComponent>();
			}
			var tween = new TweenerCore<T1, T2, TO> { getter = getter, setter = setter, endValue = endValue, duration = duration, capture = capture, evaluate = evaluate, add = add };
			s_Tweens.Add(tween);
			return tween;
		}

		/// <summary>One frame of every tween, in the order they were made; a tween whose target object was destroyed is killed (safe mode).</summary>
		internal static void Update()
		{
			foreach (Tween t in s_Tweens.ToArray())
			{
				if (t.target is UnityEngine.Object o && o == null)
					t.active = false;
				if (!t.active)
					continue;
				try
				{
					t.Update(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.active = false;
				}
			}
			s_Tweens.RemoveAll(t => !t.active);
		}
		internal static void Clear() { s_Tweens.Clear(); }
	}

	sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Update(); }
		void OnDestroy() { DOTween.Clear(); }
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions { }
	public struct VectorOptions { }
	public struct ColorOptions { }
	public struct StringOptions { }
	public struct PathOptions { }
}
