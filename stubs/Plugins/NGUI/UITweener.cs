// Stand-in for NGUI's tweeners (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha): each runs in its Update while enabled.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// This stub has no BounceIn or BounceOut, which NGUI's UITweener has.
	/// </summary>
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method;
	public Style style;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float m_Factor, m_Direction = 1f;

	public float tweenFactor { get { return m_Factor; } set { m_Factor = Mathf.Clamp01(value); } }

	/// <summary>Moves the factor on by one frame; a Once tween disables itself at its end and calls onFinished.</summary>
	void Update()
	{
		// This stub always uses unscaled time and has no delay or animation curve, unlike NGUI's
		// tweener, which has ignoreTimeScale, delay and animationCurve fields.
		float dt = Time.unscaledDeltaTime;
		m_Factor += (duration > 0f ? dt / duration : 1f) * m_Direction;
		if (style == Style.Loop && m_Factor > 1f)
			m_Factor -= Mathf.Floor(m_Factor);
		else if (style == Style.PingPong && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor = m_Factor > 1f ? 2f - m_Factor : -m_Factor;
			m_Direction = -m_Direction;
		}
		bool finished = style == Style.Once && (m_Factor >= 1f || m_Factor <= 0f);
		m_Factor = Mathf.Clamp01(m_Factor);
		Sample(m_Factor);
		if (finished)
		{
			enabled = false;
			foreach (EventDelegate d in onFinished.ToArray())
				d.Execute();
		}
	}
	void Sample(float factor)
	{
		switch (method)
		{
			case Method.EaseIn: factor = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - factor)); break;
			case Method.EaseOut: factor = Mathf.Sin(0.5f * Mathf.PI * factor); break;
			case Method.EaseInOut: factor -= Mathf.Sin(2f * Mathf.PI * factor) / (2f * Mathf.PI); break;
		}
		OnUpdate(factor);
	}
	protected abstract void OnUpdate(float factor);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void Play(bool forward)
	{
		m_Direction = forward ? 1f : -1f;
		enabled = true;
		Update();
	}
	public void ResetToBeginning()
	{
		m_Factor = m_Direction < 0f ? 1f : 0f;
		Sample(m_Factor);
	}
	public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }

	/// <summary>Starts a tween of type T on that object, from where it is now (the callers set the end).</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponents<T>().FirstOrDefault() ?? go.AddComponent<T>();
		comp.style = Style.Once;
		comp.duration = duration;
		comp.m_Factor = 0f;
		comp.m_Direction = 1f;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localPosition = Vector3.LerpUnclamped(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localEulerAngles = Vector3.LerpUnclamped(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f) { transform.localScale = Vector3.LerpUnclamped(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float f)
	{
		UIRect rect = GetComponents<UIRect>().FirstOrDefault();
		if (rect != null)
			rect.alpha = Mathf.LerpUnclamped(from, to, f);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		UIRect rect = go.GetComponents<UIRect>().FirstOrDefault();
		comp.from = rect != null ? rect.alpha : 1f;
		comp.to = alpha;
		return comp;
	}
}
