/*
 * Drives the battle camera through two transforms. This object is tweened by horizontal moves,
 * shakes and punches. The main camera is tweened by preset movements and glided each frame in
 * follow mode. PlayMovement either picks a preset from CameraMovementTranArray by enum value or,
 * for the follow types, computes an offset from the fighters' bounds, which Update then tracks as
 * the target moves. Grayscale and a white flash work through the main camera's colour correction
 * and a sprite.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

namespace ZalviMex
{
    public class BattleCamera : MonoBehaviour {
        public float TweenDuration = 0.2f;
        public Ease EaseType = Ease.InOutQuad;
        /// <summary>
        /// Seconds over which the follow interpolation factor in MainCamFollowObject rises from 0
        /// to 1.
        /// </summary>
        public float t = 0.5f;

        public Transform DefaultFollowTrans;
        private Transform MyTransform;
        private Transform MainCamTrans;
        private Transform FollowTarget;             //水平位置要跟到的物件
        private ColorCorrectionCurves ColorCorrectionImageEffect;

        public Transform[] CameraMovementTranArray;
        private Tweener RootTweener;
        private Tweener tempTweener;

        public Vector3 FocusBase;
        public Vector3 FocusDelta;
        public Vector2 BoundMin;
        public Vector2 BoundMax;

        public Ease ShakeEaseType;
        public Ease PunchEaseType;
        private Tween shakeTween;

        private eCameraMovementType LastType;
        private Transform mTempTargetTran;
        /// <summary>
        /// Follow state set by DoCameraMovementTarget. A non-null mTempTargetTran turns following
        /// on, and mTargetOffset keeps the camera's goal fixed relative to the target.
        /// </summary>
        private Vector3 mTargetPosition;
        private Vector3 mTargetOffset;
        private float startTime;
        private Vector3 tempPos;

        public GameObject VfxWhiteObject;
        public SpriteRenderer WhiteSprite;
        public Color DefaultWhite;
        private Tweener whiteTweener;

        void OnDestroy()
        {
            MyTransform = null;
            MainCamTrans = null;
            FollowTarget = null;
            mTempTargetTran = null;
            whiteTweener = null;
        }

        void Awake()
        {
            MyTransform = transform;
            // Camera.main must exist when Awake runs, because both Awake and Start read from it.
            MainCamTrans = Camera.main.transform;

            LastType = eCameraMovementType.None;
            ResetDefaultFollowObject();
        }

        void Start()
        {
            ColorCorrectionImageEffect = Camera.main.GetComponent<ColorCorrectionCurves>();
        }

        void Update()
        {
            MainCamFollowObject();
        }

        /// <summary>
        /// 顯示水平位移
        /// </summary>
        public void PlayHorizontalMove(float duration)
        {
            // Only x follows FollowTarget; y and z stay where they are. A move that is still
            // playing is killed first.
            if (FollowTarget == null) return;
            if(RootTweener != null && RootTweener.IsPlaying())
                DOTween.Kill(RootTweener);
            Vector3 GotoVector3 = new Vector3(FollowTarget.position.x, MyTransform.position.y, MyTransform.position.z);
            RootTweener = MyTransform
                .DOMove(GotoVector3, duration)
                .SetEase(EaseType)
                .SetAutoKill();
        }

        public void PlayMovement(eCameraMovementType inType, Transform inTarget = null)
        {
            if (inType == eCameraMovementType.None) return;

            // The enum's integer value is also the index into CameraMovementTranArray.
            int value = (int)inType;
            if (value > CameraMovementTranArray.Length) {
                Debug.LogWarning("PlayCameraMovement failed: could not find movement setting from given type " + inType);
                return;
            }

            switch (inType) {
            case eCameraMovementType.Stop:
                DoStopCameraMovement();
                break;
            case eCameraMovementType.FollowCharacter:
            case eCameraMovementType.FollowCharacterFar:
                DoCameraMovementTarget(inType, inTarget);
                break;
            default:
                DoStopCameraMovement();
                // Preset moves scale with battle speed: the default 0.2 s at speed 2 becomes 0.1
                // s.
                DoCameraMovementSetting(CameraMovementTranArray[value], TweenDuration / BattleHelper.GetNowSpeed);
                break;
            }
            // LastType is recorded even when the follow setup returns early.
            LastType = inType;
        }

        private void DoCameraMovementSetting(Transform inTarget, float duration)
        {
            if (MainCamTrans == null ||
                inTarget == null) return;

            KillTempTweener();

            tempTweener = MainCamTrans
                .DOLocalMove(inTarget.localPosition, duration)
                .SetAutoKill(true)
                .SetEase(EaseType);

            tempTweener = MainCamTrans
                .DOLocalRotate(inTarget.rotation.eulerAngles, duration)
                .SetAutoKill(true)
                .SetEase(EaseType);
        }

        private void DoStopCameraMovement()
        {
            KillTempTweener();

            mTempTargetTran = null;
        }

        private void KillTempTweener()
        {
            if (tempTweener != null) {
                DOTween.Kill(tempTweener);
            }
        }

        private void DoCameraMovementTarget(eCameraMovementType inType, Transform inTarget)
        {
            if (inTarget == null ||
                MainCamTrans == null) return;

            // Switching from one follow to another clears the old target before the new one is
            // set.
            if (LastType == eCameraMovementType.FollowCharacter ||
                LastType == eCameraMovementType.FollowCharacterFar) {
                DoStopCameraMovement();
            }

            FighterCommander fighter = inTarget.GetComponentInParent<FighterCommander>();
            if (fighter == null) return;

            mTempTargetTran = inTarget;

            bool PlayerSide = fighter.IsPlayer;
            Vector3 offset = Vector3.zero;

            // Bounds start as this fighter's own. For FollowCharacterFar with a current target,
            // the width becomes the sum and the height the larger of the two, so 2x3 and 1.5x4
            // give 3.5x4.
            Vector2 boundsize = Vector2.zero;
            boundsize.x += fighter.BoundSizeX;
            boundsize.y += fighter.BoundSizeY;

            // locl, combine both my and opponent bounds size
            if (inType == eCameraMovementType.FollowCharacterFar && fighter.CurrentTarget != null) {
                // only care about the bigger one
                if (boundsize.y < fighter.CurrentTarget.BoundSizeY) {
                    boundsize.y = fighter.CurrentTarget.BoundSizeY;
                }
                // always care about the sum of width
                boundsize.x += fighter.CurrentTarget.BoundSizeX;
            }
            offset = BattleHelper.CalculateCameraOffset(boundsize, BoundMin, BoundMax, FocusBase, FocusDelta); 

            // The x offset is negated for the non-player side.
            Vector3 targetPosition = new Vector3(
                                         inTarget.position.x + (offset.x * (PlayerSide ? 1f : -1f)),
                                         inTarget.position.y + offset.y,
                                         inTarget.position.z + offset.z);

            mTargetPosition = targetPosition;
            // Storing the goal relative to the target lets MainCamFollowObject keep tracking it as
            // it moves, and startTime restarts the easing.
            mTargetOffset = mTargetPosition - mTempTargetTran.position;

            startTime = Time.realtimeSinceStartup;
        }

        private void MainCamFollowObject()
        {
            if (mTempTargetTran == null) return;

            // f grows with time since the follow began, and SmoothStep clamps it to 1; with t at
            // 0.5, f is 0.5 after 0.25 s. Each frame starts from the current position, so the
            // camera closes in quickly and then sits on the moving target once f reaches 1.
            float f = (Time.realtimeSinceStartup - startTime) / t;
            mTargetPosition = mTempTargetTran.position + mTargetOffset;

            tempPos.x = Mathf.SmoothStep(MainCamTrans.position.x, mTargetPosition.x, f);
            tempPos.y = Mathf.SmoothStep(MainCamTrans.position.y, mTargetPosition.y, f);
            tempPos.z = Mathf.SmoothStep(MainCamTrans.position.z, mTargetPosition.z, f);

            MainCamTrans.position = tempPos;
        }

        /// <summary>
        /// Resets the default follow object.
        /// </summary>
        public void ResetDefaultFollowObject()
        {
            FollowTarget = DefaultFollowTrans;
        }

        /// <summary>
        /// Sets the movement target.
        /// </summary>
        public void SetHorizontalFollowObject(Transform inTarget)
        {
            FollowTarget = inTarget;
        }

        public void GrayScale(bool bActive)
        {
            if (ColorCorrectionImageEffect == null) {
                return;
            }
            // Saturation resets to full on every call, so enabling the effect always fades down
            // from full colour.
            ColorCorrectionImageEffect.saturation = 1f;
            ColorCorrectionImageEffect.enabled = bActive; 

            if (bActive) {
                StartCoroutine(ProcessGrayScale());
            }
        }

        System.Collections.IEnumerator ProcessGrayScale()
        {
            // Lowers saturation by 0.05 per frame, reaching zero after about 20 frames.
            while (ColorCorrectionImageEffect.saturation > 0) {
                ColorCorrectionImageEffect.saturation -= 0.05f;
                yield return new WaitForEndOfFrame();
            }
        }

        public void ShakeCamera(Vector2 inDir, float inDuration, int inVibrato = 10)
        {
            // A playing shake or punch is completed before being killed, so it ends at its final
            // values rather than mid-offset. Shake and punch share shakeTween, so each interrupts
            // the other.
            if (shakeTween != null && shakeTween.IsPlaying()) {
                shakeTween.Complete();
                DOTween.Kill(shakeTween);
            }
            inDuration /= BattleHelper.GetNowSpeed;
            shakeTween = MyTransform.DOShakePosition(inDuration, inDir, inVibrato, 90f)
                .SetEase(ShakeEaseType)
                .SetAutoKill();
        }

        public void PunchCamera(Vector2 inDir, float inDuration, int inVibrato = 10, float inElasticity = 1f)
        {
            if (shakeTween != null && shakeTween.IsPlaying()) {
                shakeTween.Complete();
                DOTween.Kill(shakeTween);
            }
            inDuration /= BattleHelper.GetNowSpeed;
            shakeTween = MyTransform.DOPunchPosition(inDir, inDuration, inVibrato, inElasticity)
                .SetEase(PunchEaseType)
                .SetAutoKill();
        }

        public void PlayFlashWhite(float duration)
        {
            if (WhiteSprite == null) return;   

            UGui.UIHelper.SetActive(VfxWhiteObject, true);

            DOTween.Complete(whiteTweener);
            // ChangeStartValue makes each flash start at DefaultWhite and fade alpha to 0 over
            // duration. LateFlashWhite then hides the object when the fade completes.
            whiteTweener = DOTween.ToAlpha(()=> WhiteSprite.color, x => WhiteSprite.color = x, 0f, duration)
                .OnComplete(LateFlashWhite)
                .SetEase(Ease.InQuad)
                .ChangeStartValue(DefaultWhite);
        }

        void LateFlashWhite()
        {
            UGui.UIHelper.SetActive(VfxWhiteObject, false);
        }
    }
}
