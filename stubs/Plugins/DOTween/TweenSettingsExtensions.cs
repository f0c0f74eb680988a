// Stand-in for DOTween's chained settings (SetEase, SetLoops, SetDelay, OnComplete, ...) and Pause/Play: each returns the same tween.
namespace DG.Tweening
{
	/// <summary>
	/// Settings write straight into the tween's fields; loops and delay are ignored once it has
	/// started, and zero loops become one.
	/// </summary>
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (!t.started)
				t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (!t.started)
				t.delay = delay;
			return t;
		}
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
		public static T Play<T>(this T t) where T : Tween
		{
			t.playing = t.active && !t.completed;
			return t;
		}
	}
}
