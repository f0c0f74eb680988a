/*
 * Plays lists of NGUI tweens group by group from a coroutine, either in order or reversed. Each
 * group waits LatePlaySelf, starts all its members at once, then waits LatePlayNext before the
 * next group. An optional EventDelegate is attached to one chosen member, so it fires when that
 * tween finishes. Each call starts its own coroutine, so overlapping calls run side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// TweenPlayer ManagementData
/// </summary>
[AddComponentMenu( "buho/CS_TweenPlayer" )]
public class CS_TweenPlayer : MonoBehaviour
{
	//==================================
	// ■ Serialized Data
	//==================================
	[SerializeField] private bool PlayOnAwake;
	/// <summary>
	/// When true, delays use Sys_TimeUtility.WaitForRealSeconds instead of the scaled-time
	/// WaitForSeconds.
	/// </summary>
	[SerializeField] private bool WaitForRealTime;
	[SerializeField] public List<PlayGroup> Groups = new List<PlayGroup>();

	//==================================
	// ■ Default Member Data
	//==================================
	[SerializeField] bool IgnoreTimeScale = true;

	//==================================
	// ■ Unity Default Function
	//==================================
	void Start()
	{
		if( PlayOnAwake )
			PlayForward();
	}

	//==================================
	// ■ Public Function
	//==================================
	/// <summary>
	/// Tweener or PlayTween を指定順に制御
	/// </summary>
	public void PlayForward( EventDelegate _onfinish = null, int _lastIndex = 1 )
	{
		// With no groups, no coroutine starts and _onfinish is never called.
		if( Groups.Count <= 0 ) return;// 再生するグループがある場合は実行

		StartCoroutine( LatePlayForward( _onfinish, _lastIndex ) );
	}

	IEnumerator LatePlayForward( EventDelegate _onfinish, int _lastIndex )
	{
		for( int i = 0; i < Groups.Count; i++ )
		{
			PlayGroup _group = Groups[i];

			// 自身のタイム待ち（実行前）
			if( 0 < _group.LatePlaySelf )
			{
				if( !WaitForRealTime ) yield return new WaitForSeconds( _group.LatePlaySelf );
				else yield return StartCoroutine( Sys_TimeUtility.WaitForRealSeconds( _group.LatePlaySelf ) );
			}

			for( int j = 0; j < _group.Members.Count; j++ )
			{
				switch( _group.Members[j].Type )
				{
					case PlayGroup.MemberType.Tweener:
						UITweener _tweener = _group.Members[j].TTween;
						// Rewound to zero so a replay begins from the start rather than from where
						// the tween last stopped.
						_tweener.tweenFactor = 0;

						// Add OnFinish
						if( 0 < _tweener.onFinished.Count )
							_tweener.onFinished.Clear();

						// Existing handlers were cleared above, so only _onfinish can be attached.
						// It goes to the last member of group Groups.Count - _lastIndex. With
						// three groups, _lastIndex 1 picks group 2 and 2 picks group 1. A value of
						// 0, or one above the group count, matches no group, so the callback is
						// never attached.
						if( i == Groups.Count - _lastIndex && j == _group.Members.Count - 1 )
							if( _onfinish != null ) _tweener.AddOnFinished( _onfinish );

						// Play
						_tweener.PlayForward();
						break;
					case PlayGroup.MemberType.PlayTween:
						UIPlayTween _pTween = _group.Members[j].PTween;
						// resetOnPlay makes the play tween reset its targets to their starting
						// values before playing forward.
						_pTween.resetOnPlay = true;

						// Add OnFinish
						if( 0 < _pTween.onFinished.Count )
							_pTween.onFinished.Clear();

						if( i == Groups.Count - _lastIndex && j == _group.Members.Count - 1 )
							if( _onfinish != null ) _pTween.onFinished.Add( _onfinish );

						// Play
						_pTween.Play( true );
						break;
				}
			}

			// 次のグループを制御するまでの待ち時間
			if( 0 < _group.LatePlayNext )
			{
				if( !WaitForRealTime ) yield return new WaitForSeconds( _group.LatePlayNext );
				else yield return StartCoroutine( Sys_TimeUtility.WaitForRealSeconds( _group.LatePlayNext ) );
			}
		}
	}


	/// <summary>
	/// Tweener or PlayTween を指定逆順で制御
	/// </summary>
	public void PlayReverse( EventDelegate _onfinish = null, int _lastIndex = 1 )
	{
		if( Groups.Count <= 0 ) return;// 再生するグループがある場合は実行

		StartCoroutine( LatePlayReverse( _onfinish, _lastIndex ) );
	}

	IEnumerator LatePlayReverse( EventDelegate _onfinish, int _lastIndex )
	{
		// Groups run last to first, and members within each group also run last to first.
		for( int i = Groups.Count - 1; 0 <= i; i-- )
		{
			PlayGroup _group = Groups[i];

			// 自身のタイム待ち（実行前）
			if( 0 < _group.LatePlaySelf )
			{
				if( !WaitForRealTime ) yield return new WaitForSeconds( _group.LatePlaySelf );
				else yield return StartCoroutine( Sys_TimeUtility.WaitForRealSeconds( _group.LatePlaySelf ) );
			}

			for( int j = _group.Members.Count - 1; 0 <= j; j-- )
			{
				switch( _group.Members[j].Type )
				{
					case PlayGroup.MemberType.Tweener:
						// Unlike the forward pass, tweenFactor is not reset here, so each tween
						// reverses from its current position.
						UITweener _tweener = _group.Members[j].TTween;

						// Add OnFinish
						if( 0 < _tweener.onFinished.Count )
							_tweener.onFinished.Clear();

						// The reverse pass ends on group 0, member 0, so the callback goes there;
						// _lastIndex is not used in this direction.
						if( i == 0 && j == 0 )
							if( _onfinish != null ) _tweener.AddOnFinished( _onfinish );

						// Play
						_tweener.PlayReverse();
						break;
					case PlayGroup.MemberType.PlayTween:
						UIPlayTween _pTween = _group.Members[j].PTween;

						// Add OnFinish
						if( 0 < _pTween.onFinished.Count )
							_pTween.onFinished.Clear();

						if( i == 0 && j == 0 )
							if( _onfinish != null ) _pTween.onFinished.Add( _onfinish );

						// Play
						_pTween.Play( false );
						break;
				}
			}

			// 次のグループを制御するまでの待ち時間
			if( 0 < _group.LatePlayNext )
			{
				if( !WaitForRealTime ) yield return new WaitForSeconds( _group.LatePlayNext );
				else yield return StartCoroutine( Sys_TimeUtility.WaitForRealSeconds( _group.LatePlayNext ) );
			}
		}
	}

	//==================================
	// ■ 拡張 Public Function
	//==================================
	public void ResetAll( bool _setFactor = false, string _exception = "" )
	{
		for( int i = 0; i < Groups.Count; i++ )
		{
			PlayGroup _group = Groups[i];
			for( int j = 0; j < _group.Members.Count; j++ )
			{
				switch( _group.Members[j].Type )
				{
					case PlayGroup.MemberType.Tweener:
						UITweener _tweener = _group.Members[j].TTween;
						// Without _setFactor, every Tweener except one named _exception is reset
						// to its beginning. With _setFactor, only tweenFactor is zeroed and
						// _exception is ignored. PlayTween members are left unchanged in both
						// cases.
						if( !_setFactor )
						{
							if( _tweener.name.Equals( _exception ) ) break;
							_tweener.ResetToBeginning();
						}
						else _tweener.tweenFactor = 0;
						break;
					case PlayGroup.MemberType.PlayTween:
						break;
				}
			}
		}
	}

	//==================================
	// ■ Data Class
	//==================================
	[System.Serializable]
	public class PlayGroup
	{
		//==================================
		// ■ Serialized Data
		//==================================
		public List<Member> Members;
		public float LatePlaySelf;
		public float LatePlayNext;


		//==================================
		// ■ Hide Data
		//==================================
		[HideInInspector] public string CustomGN;
		[HideInInspector] public bool CustomLPN;


		//==================================
		// ■ Public Function
		//==================================
		public void Init()
		{
			// Gives the group a fresh empty member list and zero delays; CustomGN keeps its
			// previous value.
			this.Members = new List<Member>();
			this.LatePlaySelf = 0;
			this.LatePlayNext = 0;
			this.CustomLPN = false;
		}

		public void SetGN( string _name )
		{
			this.CustomGN = _name;
		}

		//==================================
		// ■ Inner Data Class
		//==================================
		[System.Serializable]
		public class Member
		{
			/// <summary>
			/// Selects which of TTween or PTween gets played; the other field is not read by the
			/// player.
			/// </summary>
			public MemberType Type;
			public UITweener TTween;
			public UIPlayTween PTween;
			[HideInInspector] public int TweenIndex;
		}

		//==================================
		// ■ Enum
		//==================================
		public enum MemberType
		{
			Tweener,
			PlayTween,
		}
	}
}
