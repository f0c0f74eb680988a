// Stand-in for DOTween's tweens (Tween, Tweener, TweenerCore): each runs on the frames from its start value to its end value.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Update spends the delay, calls Startup once, then adds time. Goto turns that time into a
	/// loop index and a fraction, reversed on odd Yoyo loops and eased by EaseCurve, and reaching
	/// duration times loops calls Finish. Negative loops never finish. TweenerCore captures its
	/// start value at Startup unless ChangeStartValue set one, and adds the end value for relative
	/// tweens.
	/// </summary>
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutQuart, InOutQuart, OutCirc, InBack, OutBack, OutElastic }
	public enum LoopType { Restart, Yoyo }
	public enum PathType { Linear, CatmullRom }
	public enum PathMode { Full3D, Sidescroller2D }
	public enum RotateMode { Fast, FastBeyond360 }
	public delegate void TweenCallback();

	public abstract class Tween
	{
		public object id;
		internal object target;
		internal float duration, delay, elapsed, waited;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease;
		internal bool active = true, playing = true, started, completed, autoKill = true, relative, unscaled;
		internal TweenCallback onComplete;

		float FullDuration { get { return duration * Math.Max(loops, 1); } }

		internal abstract void Startup();
		internal abstract void Apply(float t);

		/// <summary>Moves the tween on by dt seconds: its delay first, then its loops; at the end it completes.</summary>
		internal void Update(float dt)
		{
			if (!playing)
				return;
			if (waited < delay)
			{
				waited += dt;
				if (waited < delay)
					return;
				dt = waited - delay;
			}
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed += dt;
			bool done = loops >= 0 && elapsed >= FullDuration;
			if (done)
				elapsed = FullDuration;
			Goto(elapsed);
			if (done)
				Finish();
		}
		void Goto(float position)
		{
			int loop = duration <= 0f ? 0 : (int)(position / duration);
			if (loops >= 0)
				loop = Math.Min(loop, Math.Max(loops, 1) - 1);
			float t = duration <= 0f ? 1f : Mathf.Clamp01((position - loop * duration) / duration);
			Apply(EaseCurve.Evaluate(ease, loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t));
		}
		void Finish()
		{
			playing = false;
			completed = true;
			onComplete?.Invoke();
			if (autoKill)
				active = false;
		}

		public void Kill(bool complete = false)
		{
			if (complete)
				Complete();
			active = false;
		}
		public void Complete()
		{
			if (!active || completed || loops < 0)
				return;
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed = FullDuration;
			Goto(elapsed);
			Finish();
		}
		public bool IsPlaying() { return active && playing; }
	}

	public abstract class Tweener : Tween
	{
		public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
	}

	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T2 startValue, endValue;
		internal DOGetter<T1> getter;
		internal DOSetter<T1> setter;
		internal Func<T1, T2> capture;
		internal Func<T2, T2, float, T1> evaluate;
		internal Func<T2, T2, T2> add;
		bool m_HasStart;

		internal override void Startup()
		{
			if (!m_HasStart)
				startValue = capture(getter());
			if (relative)
				endValue = add(startValue, endValue);
		}
		internal override void Apply(float t) { setter(evaluate(startValue, endValue, t)); }

		public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
		{
			startValue = (T2)newStartValue;
			m_HasStart = true;
			if (newDuration > 0f)
				duration = newDuration;
			elapsed = 0f;
			completed = false;
			return this;
		}
	}

	/// <summary>The easing equations: t in 0..1 to the eased fraction.</summary>
	static class EaseCurve
	{
		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
				case Ease.InOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
				case Ease.InQuad: return In(t, 2);
				case Ease.InOutQuad: return InOut(t, 2);
				case Ease.InCubic: return In(t, 3);
				case Ease.OutCubic: return 1f - In(1f - t, 3);
				case Ease.InOutCubic: return InOut(t, 3);
				case Ease.OutQuart: return 1f - In(1f - t, 4);
				case Ease.InOutQuart: return InOut(t, 4);
				case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.InBack: return Back(t);
				case Ease.OutBack: return 1f - Back(1f - t);
				case Ease.OutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * 2f * Mathf.PI / 3f) + 1f;
				default: return 1f - In(1f - t, 2);
			}
		}
		static float In(float t, int power) { return Mathf.Pow(t, power); }
		static float InOut(float t, int power) { return t < 0.5f ? In(2f * t, power) / 2f : 1f - In(2f - 2f * t, power) / 2f; }
		static float Back(float t) { return t * t * (2.70158f * t - 1.70158f); }
	}
}
