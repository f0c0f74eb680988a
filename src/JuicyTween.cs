/*
 * Pulses a transform's scale while enabled: after one second, and then every IntervalSec seconds,
 * it restarts a yoyo scale tween from unit scale toward Scale.
 */
using DG.Tweening;
using UnityEngine;

public class JuicyTween : MonoBehaviour
{
	public Transform Target;
	public Vector3 Scale;
	public Ease EaseMode;
	public float Duration;
	public float IntervalSec;
	public int Loop;

	private Tweener _tween;

	private void Awake()
	{
		if (Target == null)
			Target = gameObject.transform;
	}

	private void OnEnable()
	{
		InvokeRepeating("Play", 1f, IntervalSec);
	}

	private void OnDisable()
	{
		if (IsInvoking("Play"))
			CancelInvoke("Play");
	}

	void Play()
	{
		// Killing the previous tween and resetting to unit scale keeps repeats from stacking or
		// drifting.
		if(_tween != null)
			_tween.Kill(false);
		Target.localScale = new Vector3(1, 1, 1);
		_tween = Target.DOScale(Scale, Duration).SetEase(EaseMode).SetLoops(Loop, LoopType.Yoyo);
	}
}
