/*
 * Plays a sequence of NGUI tween groups. Each group waits LatePlaySelf seconds, starts all its
 * tweens in the same frame, then waits LatePlayNext seconds before the next group. PlayForward and
 * PlayReverse run the sequence in a coroutine in opposite orders and can attach one finish
 * callback to a single tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("valvatec/CS_HUDPlayer")]
public class CS_HUDPlayer : MonoBehaviour
{
    [System.Serializable]
    public struct PlayGroup
    {
        public List<UITweener> Members;
        public float LatePlaySelf;
        public float LatePlayNext;
        /// <summary>
        /// Gives a group an empty member list, no start delay and a half-second gap before the next
        /// group. Without Init or serialization, Members stays null.
        /// </summary>
        public void Init()
        {
            Members = new List<UITweener>();
            LatePlaySelf = 0.0f;
            LatePlayNext = 0.5f;
        }
    }

    [SerializeField]
    bool PlayOnAwake = false;

    //整支動畫播放的流程
    public List<PlayGroup> HUDs = new List<PlayGroup>();

    void Start()
    {
        if (PlayOnAwake)
            PlayForward();
    }

    /// <summary>
    /// 正向播放特效
    /// </summary>
    /// <param name="_onfinish">事件</param>
    /// <param name="_lastIndex">特效群組陣列的第幾個</param>
	public void PlayForward(EventDelegate _onfinish = null, int _lastIndex = 1)
	{
        if (HUDs.Count <= 0) return;

		StartCoroutine(LatePlayForward(_onfinish, _lastIndex));
	}

	IEnumerator LatePlayForward(EventDelegate _onfinish, int _lastIndex)
    {
        for (int i = 0; i < HUDs.Count; i++)
        {
            PlayGroup _hud = HUDs[i];

            if (_hud.LatePlaySelf > 0.0f)
            {
                yield return new WaitForSeconds(_hud.LatePlaySelf);
            }

			for (int j = 0; j < _hud.Members.Count; j++)
            {
				UITweener _tween = _hud.Members[j];
				// Rewinds each tween so a repeated forward play starts from the beginning.
				_tween.tweenFactor = 0.0f;

                if (_tween.onFinished.Count > 0)
                {
                    // Clearing drops callbacks from earlier plays, along with any other listeners
                    // on the tween.
                    _tween.onFinished.Clear();
                }

                // The callback goes on the last member of group HUDs.Count - _lastIndex. With 4
                // groups, _lastIndex 1 picks group 3 and 2 picks group 2. It fires when that tween
                // ends, not when later groups finish, and a _lastIndex outside 1..Count matches no
                // group.
                if (i == HUDs.Count - _lastIndex && j == _hud.Members.Count - 1 && _onfinish != null)
                {
                    _tween.AddOnFinished(_onfinish);
                }

				_tween.PlayForward();
            }

            if (_hud.LatePlayNext > 0.0f)
            {
                yield return new WaitForSeconds(_hud.LatePlayNext);
            }
        }//for (int i =0;
	}//IEnumerator LatePlayForward(EventDelegate _onfinish)


	/// <summary>
	/// 反向播放特效
	/// </summary>
	/// <param name="_onfinish">事件</param>
	/// <param name="_lastIndex">特效群組陣列的第幾個</param>
	public void PlayReverse(EventDelegate _onfinish = null, int _lastIndex = 1)
	{
		if (HUDs.Count <= 0) return;

        StartCoroutine(LatePlayReverse(_onfinish, _lastIndex));
	}

	IEnumerator LatePlayReverse(EventDelegate _onfinish, int _lastIndex)
	{
        for (int i = HUDs.Count - 1; i >= 0; i--)
		{
			PlayGroup _hud = HUDs[i];

			if (_hud.LatePlaySelf > 0.0f)
			{
				yield return new WaitForSeconds(_hud.LatePlaySelf);
			}

            // Groups and members run last to first, and tweenFactor is not reset, so each tween
            // reverses from its current position. The callback goes on the first member of the
            // first group, the last tween started.
            for (int j = _hud.Members.Count - 1; j >= 0; j-- )
            {
				UITweener _tween = _hud.Members[j];

				if (_tween.onFinished.Count > 0)
				{
					_tween.onFinished.Clear();
				}

                if (i == 0 && j == 0 && _onfinish != null)
                {
                    _tween.AddOnFinished(_onfinish);
                }

				_tween.PlayReverse();
            }

			if (_hud.LatePlayNext > 0.0f)
			{
                yield return new WaitForSeconds(_hud.LatePlayNext);
			}
		}//for (int i =0;
	}//IEnumerator LatePlayReverse(EventDelegate _onfinish)

    /// <summary>
    /// 全部rest
    /// </summary>
    /// <param name="_setFactor">true, tweenFactor设为0, false 执行ResetToBeginning()</param>
    /// <param name="_exception">除外对象</param>
	public void ResetAll(bool _setFactor = false, string _exception = "")
	{
		for (int i = 0; i < HUDs.Count; i++)
		{
            PlayGroup _hud = HUDs[i];

            for (int j = 0; j < _hud.Members.Count; j++)
            {
				UITweener _tween = _hud.Members[j];

				// With _setFactor false, every tween is rewound except those whose object name
				// equals _exception. With true, every tween only has its factor zeroed and
				// _exception is ignored.
				if (!_setFactor)
				{
                    if (_tween.name.Equals(_exception)) continue;
					_tween.ResetToBeginning();
				}
				else
				{
					_tween.tweenFactor = 0.0f;
				}
            }
		}
	}
}//public class CS_HUDPlayer : MonoBehaviour
