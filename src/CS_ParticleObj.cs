/*
 * Pooled effect object that returns itself to ObjectPoolManager, either after a timed lifetime or
 * when a DOTween move to a target point completes. Start can pin the rotation to newRot and, with
 * PlayOnAwake, schedules the timed return; otherwise a caller chooses one of the two Play
 * overloads.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// パーティクルオブジェ
/// </summary>
public class CS_ParticleObj : MonoBehaviour
{
	[SerializeField] private bool PlayOnAwake;// ★生成と同時に開始するか

	[HideInInspector] private TweenPosition _localTween;
	[HideInInspector] private System.Action onFinishFunc;

	public float lifeTime = 1f;// ★寿命

	[SerializeField] private bool fixRot;
	[SerializeField] private Vector3 newRot = Vector3.zero;


	//=================================
	// ■ Unity標準関数
	//=================================
	/// <summary>
	/// [Unity標準] 最初に実行される（ゲーム中に１度だけ）
	/// </summary>
	void Awake()
	{
		// Cached once so each move-based Play can restart the child position tween; it is null
		// when no child has one, and Play checks for that.
		_localTween = GetComponentInChildren<TweenPosition>();
	}

	/// <summary>
	/// [Unity標準] 最初に実行される（ゲーム中に１度だけ）
	/// </summary>
	void Start()
	{
		if( fixRot )
			this.transform.eulerAngles = newRot;

		if( PlayOnAwake )//= 生成と同時にするか？
			Invoke( "Kill", lifeTime );
	}

	/// <summary>
	/// 生成パーティクルを消す
	/// </summary>
	void Kill()
	{
		// Kill is scheduled by its string name through Invoke, so renaming this method stops the
		// timed return without any compile error.
		ObjectPoolManager.DestroyPooled( this.gameObject );
	}

	//=================================
	// ■ Public Function
	//=================================
	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="_duration"></param>
	public void Play( float _duration = 0 )
	{
		// A zero or negative duration keeps the current lifeTime. A positive one is stored, so
		// Play(2.5) also makes later Play() calls wait 2.5 s instead of the default 1 s.
		if( 0f < _duration )
			lifeTime = _duration;

		Invoke( "Kill", lifeTime );
	}

	/// <summary>
	/// 移動→再生
	/// </summary>
	/// <param name="_duration"></param>
	public void Play( Vector3 _targetPos, Ease _easeType, float _duration, System.Action _onFinished = null )
	{
		// Kept in a field, so a second move-Play made before the first one finishes replaces the
		// callback that the first completion will run.
		onFinishFunc = _onFinished;

		// 移動アニメーション
		DOTween.To( () => transform.position, x => transform.position = x, _targetPos, _duration )
		.SetEase( _easeType )
		.OnComplete( () =>
				{
					OnFinished();
				} );

		if( _localTween )
		{
			_localTween.ResetToBeginning();
			_localTween.PlayForward();
		}
	}

	//=================================
	// ■ Private Function
	//=================================
	private void OnFinished()
	{
		if( onFinishFunc != null )
			onFinishFunc();

		Kill();
	}
}
