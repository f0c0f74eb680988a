/*
 * UIButtonScale variant in which, after a click, the button stays at hover scale when the pointer
 * leaves, until selection changes. Drag-over and drag-out also drive the scale. Each handler first
 * calls Start if needed, so mScale holds the base scale before it is used.
 */
using UnityEngine;

/// <summary>
/// Simple example script of how a button can be scaled visibly when the mouse hovers over it or it gets pressed.
/// </summary>

public class SPItemBtnScale : UIButtonScale
{
	void OnDragOver( GameObject go )
	{
		if( enabled )
		{
			if( !mStarted ) Start();
			TweenScale.Begin( tweenTarget.gameObject, duration, (go != null) ? Vector3.Scale( mScale, hover ) : mScale ).method = UITweener.Method.EaseInOut;
		}
	}

	void OnDragOut( GameObject go )
	{
		if( enabled )
		{
			if( !mStarted ) Start();
			TweenScale.Begin( tweenTarget.gameObject, duration, mScale ).method = UITweener.Method.EaseInOut;
		}
	}

	void OnClick()
	{
		if( enabled )
		{
			if( !mStarted ) Start();
			TweenScale.Begin( tweenTarget.gameObject, duration, Vector3.Scale( mScale, pressed ) ).method = UITweener.Method.EaseInOut;
			_IsClick = true;
		}
	}

	void OnHover( bool isOver )
	{
		if( enabled )
		{
			if( !mStarted ) Start();
			// Leaving after a click keeps the hover scale because _IsClick is still set; only
			// OnSelect clears it.
			TweenScale.Begin( tweenTarget.gameObject, duration, isOver ? Vector3.Scale( mScale, hover ) : (_IsClick ? Vector3.Scale( mScale, hover ) : mScale) ).method = UITweener.Method.EaseInOut;
		}
	}

	void OnSelect( bool isSelected )
	{
		if( enabled )
		{
			// Runs on deselection, or on any selection change under the controller scheme. It
			// clears the click flag and scales to hover or to base.
			if( !isSelected || (UICamera.currentScheme == UICamera.ControlScheme.Controller) )
			{
				_IsClick = false;
				OnHover( isSelected );
			}
		}
	}
}
