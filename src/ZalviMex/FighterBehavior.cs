/*
 * Moves and faces a fighter's visuals using DOTween and a child SkeletonAnimation. Running moves
 * the root transform, while Jump and MovingSkeleton move only the skeleton child. Facing is set by
 * turning 180 degrees on Y toward the target, and SetRightSkeletonData reverses that for art drawn
 * facing the other way. strFinalAnimation remembers the last animation name so that PlayAction can
 * skip replaying it.
 */
namespace ZalviMex{
	using UnityEngine;
	using DG.Tweening;

	public class FighterBehavior : MonoBehaviour
	{
		private Transform MyTransform;
		private Transform AnimationTran;
		private SkeletonAnimation MyAnimation;

		//正規化左右圖
		private bool bRightData = false;
		//移動動畫
		private string strFinalAnimation;
		
		private void OnDestroy()
		{
			MyTransform = null;
			AnimationTran = null;
			MyAnimation = null;
		}

		private void Awake()
		{
			MyTransform = transform;
			MyAnimation = transform.GetComponentInChildren<SkeletonAnimation>();
			AnimationTran = MyAnimation.transform;
			bRightData = false;
		}
		
		//設定資料左右正規化
		public void SetRightSkeletonData(bool bRight) { bRightData = bRight; }
		
		public void RotateDirection(Vector3 inDir)
		{
			// A target to the right turns the root 180 degrees on Y. Example: position x 2 and
			// target x 5 give a flip, while an equal x gives none.
			bool bRotate = (MyTransform.position.x < inDir.x);
			
			//左右圖修正
			if(bRightData) { bRotate = !bRotate; }
			
			//翻轉
			if(bRotate)
			{
				MyTransform.eulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				MyTransform.eulerAngles = Vector3.zero;
			}
		}
		
		public void RotateSkeletonDirection(Vector3 inDir)
		{
			// This uses <= while RotateDirection uses <, so with an equal x the skeleton is
			// flipped but the root is not.
			bool bRotate = (AnimationTran.position.x <= inDir.x);
			
			//左右圖修正
			if(bRightData) { bRotate = !bRotate; }
			
			//翻轉，不使用移動區域時處理。
			if(bRotate)
			{
				AnimationTran.eulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				AnimationTran.eulerAngles = Vector3.zero;
			}
		}
		
		public void Running(Vector3 inDir, float duration)
		{
			strFinalAnimation = ManagerInfo.Animation(E_Anim.Run);
			
			RotateDirection(inDir);
			
			MyAnimation.PlayAnim(strFinalAnimation, BattleHelper.GetNowSpeed, true);
			
			// The root is tweened here, so the skeleton moves along with it. The skeleton-only
			// methods tween AnimationTran instead.
			MyTransform.DOMove(inDir, duration).SetAutoKill(true).SetEase(Ease.InOutSine);
		}
		
		public void Jump(Vector3 inDir, float duration, TweenCallback inCallback = null)
		{
			strFinalAnimation = ManagerInfo.Animation(E_Anim.Jump);
			
			MyAnimation.PlayAnim(strFinalAnimation, BattleHelper.GetNowSpeed, true);

			DoMoveSkeletion(inDir, duration, inCallback);
		}
		
		public void MovingSkeleton(E_Anim anim, Vector3 inDir, float duration, bool bRotate = true)
		{
			strFinalAnimation = ManagerInfo.Animation(anim);
		
			MyAnimation.PlayAnim(strFinalAnimation, BattleHelper.GetNowSpeed, true);
		
			DoMoveSkeletion(inDir, duration, null, bRotate);
		}
		
		public void DoMoveSkeletion(Vector3 inDir, float duration, TweenCallback inCallback = null, bool bRotate = true)
		{
			if(bRotate) { RotateSkeletonDirection(inDir); }
			
			AnimationTran.DOMove(inDir, duration).SetAutoKill(true).SetEase(Ease.InOutSine).OnComplete(inCallback);
		}
		
		public void SetSkeletonPosition(Vector3 inPos)
		{
			AnimationTran.position = inPos;
		}

		public void PlayAction(E_Anim inAnim, bool inLoop = false)
		{
			PlayAction(ManagerInfo.Animation(inAnim), inLoop);
		}

		public void PlayAction(string inAnim, bool inLoop = false, bool bForce = false)
		{
			// A repeat of the last animation name is ignored unless bForce is true. Running, Jump
			// and MovingSkeleton update the cache without this check.
			if(strFinalAnimation == inAnim && !bForce) return;
			strFinalAnimation = inAnim;
			
			MyAnimation.PlayAnim(inAnim, BattleHelper.GetNowSpeed, inLoop);
		}

		public void PlayAction(E_Anim inAnim, System.Action inComplete, bool inLoop = false)
		{
			string inAnimName = ManagerInfo.Animation(inAnim);
			if(strFinalAnimation == inAnimName) return;
			strFinalAnimation = inAnimName;
			
			// This overload plays at a fixed speed of 1 rather than BattleHelper.GetNowSpeed, and
			// it passes the completion callback through.
			MyAnimation.PlayAnim(inAnimName, 1, inComplete, inLoop);
		}

		public void PlayAction(E_Anim inAnim, Vector3 inDir, bool inLoop = false)
		{
			// Rotation happens before the repeat check, so the fighter turns even when the
			// animation is already playing.
			RotateDirection(inDir);
			
			string inAnimName = ManagerInfo.Animation(inAnim);
			if(strFinalAnimation == inAnimName) return;
			strFinalAnimation = inAnimName;

			MyAnimation.PlayAnim(inAnimName, BattleHelper.GetNowSpeed, inLoop);
		}

		//---------------------
		public void StopAction()
		{
			// Clearing the cache means the next PlayAction call always replays its animation.
			// Setting the time scale to 0 freezes the current pose.
			strFinalAnimation = string.Empty;
			MyAnimation.SetTimeScale(0.0f);
		}
		
		public float GetAnimationDutaion(E_Anim inAnim)
		{
			float inTime = 0;
			// The name is resolved through ManagerInfo, so this measures the same clip that
			// PlayAction would play for the given E_Anim.
			inTime = MyAnimation.GetAnimationDuration(ManagerInfo.Animation(inAnim));
			return inTime;
		}
		
		public float GetAnimationDutaion(string inAnim)
		{
			float inTime = 0;
			inTime = MyAnimation.GetAnimationDuration(inAnim);
			return inTime;
		}
	}
}
