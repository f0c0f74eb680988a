// Stand-in for LeanTween: LeanTween.value runs on the DOTween stand-in's frames, linearly, and calls onComplete at its end.
using System;
using DG.Tweening;
using UnityEngine;

public class LTDescr
{
	public Action onComplete;
}

public static class LeanTween
{
	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		var descr = new LTDescr();
		float value = from;
		DOTween.To(() => value, v => callOnUpdate(value = v), to, time).SetEase(Ease.Linear).OnComplete(() => descr.onComplete?.Invoke()).On(gameObject);
		return descr;
	}
}
