/*
 * Moves a pet around its canvas area. Update alternates between two phases. In the first, the pet
 * eases toward a random target. In the second, an idle countdown ends by picking a random action:
 * walk, charge, daze or sit. The chosen action is reported to CarefreeEvent subscribers. Dragging
 * through the EventSystem handlers pauses wandering with SetStopWander, which also raises
 * InterruptEvent. PlaySpecifyAnimation pauses wandering the same way for a one-shot clip and
 * resumes when the clip completes. All clips go through PlayAnimation, which does not restart the
 * clip already playing. StopDrag turns off every drag handler.
 */
using Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UGui;
using ZalviMex;

[UnityEngine.AddComponentMenu("obrivel/WanderScript")]
public class PetWanderScript : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public enum eWanderCarefree
    {
        KeepIdle,
        ToWalking,
        Charging,
        Dazing,
        Sitting,
        Max
    }

    public enum eWanderBehavior
    {
        None,
        Moving,
        Carefree,
        Dragging,
        Sitting,
    }

    /// <summary>
    /// Callback type for CarefreeEvent. It receives the action chosen when an idle countdown runs
    /// out.
    /// </summary>
    public delegate void DeleWanderCarefree(eWanderCarefree inType);
   
    public bool Draging { get; protected set; }
    /// <summary>
    /// Applied to SpineTran when the target's x is at or right of the current x. Vector3.zero is
    /// used otherwise.
    /// </summary>
    public static Vector3 InverseRot = new Vector3(0, 180, 0);
    public Vector3 Scale = Vector3.one;
    public bool IsNeedRandomY;
    public float idletimeMax = 5f;
    public float idletimeMin = 2f;
    /// <summary>
    /// Seconds left in the idle phase. Awake and each expiry redraw it from the range idletimeMin
    /// to idletimeMax.
    /// </summary>
    private float idleTimeStamp = 0.1f;
    public bool IsNeedRandomX = true;
    public float WanderRangeX_Max = 4.5f;
    public float WanderRangeX_Min = -3f;
    public float WanderRangeY_Max = -1.5f;
    public float WanderRangeY_Min = -3f;
    public bool InverstRot = true;
    [Header("Moving anim parameter")]
    public float RunningSpeed = 3;
    public float WalkingSpeed = 2.5f;
    public float RunningAnimThreshold = 100;
    public float StopGap = 10;
    public float ReadyToSlowDist = 20;
    public float ToSlowDownDist = 15;
    public float ReadySlowTimeScale = 0.75f;
    public float SlowDownTimeScale = 0.5f;

    /// <summary>
    /// Passed to BattleHelper.RandomRange100 to decide whether the idle phase ends with a walk or
    /// with another action.
    /// </summary>
    public int TakeWalkPossible = 50;
    private SkeletonAnimation _skAnim;
    public RectTransform SpineTran;
    private Vector3 newPosition;
    public bool isMoving;
    private bool IsSitting;
    /// <summary>
    /// StopWander freezes Update entirely. StopDrag makes the three drag handlers return at once.
    /// </summary>
    private bool StopWander, StopDrag;
    private Transform MyTransform;

    private SkeletonAnimation SKAnim
    {
        get { return _skAnim ?? (_skAnim = GetComponentInChildren<SkeletonAnimation>()); }
    }

    private DeleWanderCarefree CarefreeEvent;

    private System.Action InterruptEvent;

    /// <summary>
    /// Max serves as a "nothing chosen yet" marker until the first idle expiry.
    /// </summary>
    private eWanderCarefree NowCarefree = eWanderCarefree.Max;

    // Use this for initialization
    void Awake()
    {
        idleTimeStamp = Random.Range(idletimeMin, idletimeMax);
        MyTransform = transform;
        NowCarefree = eWanderCarefree.Max;
        if (SpineTran != null)
        {
            SpineTran.localScale = Scale;
        }
    }

    void Start()
    {
        Draging = false;
        TakeAWalk();
    }

    public void RegisterCarefreeEvent(DeleWanderCarefree inEvent)
    {
        CarefreeEvent += inEvent;
    }

    public void UnRegisterCarefreeEvent(DeleWanderCarefree inEvent)
    {
        CarefreeEvent -= inEvent;
    }

    public void RegisterInterruptEvent(System.Action inEvent)
    {
        InterruptEvent += inEvent;
    }

    public void UnRegisterInterruptEvent(System.Action inEvent)
    {
        InterruptEvent -= inEvent;
    }

    /// <summary>
    /// An axis whose random flag is off gets 0, not the current coordinate. Assigning a Vector2
    /// also sets the target's z to 0.
    /// </summary>
    void RandomNewPosition()
    {
        float newX = 0;

        if (IsNeedRandomX)
        {
            newX = Random.Range(WanderRangeX_Min, WanderRangeX_Max);
        }

        float newY = 0;
        if (IsNeedRandomY)
        {
            newY = Random.Range(WanderRangeY_Min, WanderRangeY_Max);
        }

        newPosition = new Vector2(newX, newY);
    }

    /// <summary>
    /// Returns true when this pet has stopped within 3 × StopGap of another member who is not
    /// moving. The check is skipped (returns false) while the interactive panel is open, while the
    /// room is switching, or in the Left room.
    /// </summary>
    private bool ProcessHitOtherMember()
    {
        if (CanvasControl.Instance.IsPanelShow<PetInteractivePanel>())
        {
            return false;
        }

        if (MainGameBasePanel.Instance.RoomSwitching || MainGameBasePanel.Instance.Room == MainGameBasePanel.EBaseRoom.Left)
        {
            return false;
        }

        foreach (var _each in MainGameBasePanel.Instance.TeamMembers.TotalMembers)
        {
            if (_each.Wander != this)
            {
                if (!_each.Wander.isMoving)
                {
                    var _targetPos = _each.Wander.transform.localPosition;

                    float _dist = Vector3.Distance(MyTransform.localPosition, _targetPos);

                    if (_dist < StopGap * 3)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (StopWander)
        {
            return;
        }

        if (isMoving)
        {
            float IsItDone = Vector2.Distance(MyTransform.localPosition, newPosition);
            //converts V3 into v2
            if (IsItDone < StopGap)
            {
                // Landing too close to a standing member picks a fresh target instead of stopping,
                // so pets do not pile up.
                if (ProcessHitOtherMember())
                {
                    RandomNewPosition();
                    return;
                }

                isMoving = false;

                PlayAnimation(E_Anim.Idle);
            }
            else
            {
                var rotation = newPosition.x < MyTransform.localPosition.x ? Vector3.zero : InverseRot;
                if (SpineTran != null)
                {
                    SpineTran.localEulerAngles = rotation;
                }


                // Time.deltaTime × speed is used as SmoothStep's t. At 60 fps with speed 2.5, t ≈
                // 0.042, and t²(3−2t) ≈ 0.005. The pet covers about 0.5% of the remaining gap each
                // frame, slowing as it closes in.
                float multiplier = Time.deltaTime * (IsItDone >= RunningAnimThreshold ? RunningSpeed : WalkingSpeed);

                var newV = new Vector3(Mathf.SmoothStep(MyTransform.localPosition.x, newPosition.x, multiplier), Mathf.SmoothStep(MyTransform.localPosition.y, newPosition.y, multiplier), MyTransform.localPosition.z);
                MyTransform.localPosition = newV;
                // Distance is measured again after the step, so the clip choice and slow-down
                // reflect the new position.
                IsItDone = Vector2.Distance(MyTransform.localPosition, newPosition);
                if (IsItDone >= RunningAnimThreshold)
                {
                    PlayAnimation(E_Anim.Run);
                }
                else
                {
                    PlayAnimation(E_Anim.Walk);
                }

                if (IsItDone < ToSlowDownDist)
                {
                    SetAnimTimeScale(SlowDownTimeScale);
                }
                else if (IsItDone < ReadyToSlowDist)
                {
                    SetAnimTimeScale(ReadySlowTimeScale);
                }
            }
        }
        else
        {
            idleTimeStamp -= Time.deltaTime;
            if (idleTimeStamp > 0)
            {
                return;
            }

            // While sitting, the expired countdown only triggers the stand-up. Calling this every
            // frame does nothing extra, because PlayAnimation ignores a clip that is already
            // playing.
            if (IsSitting)
            {
                PlaySitup();
                return;
            }

            idleTimeStamp = Random.Range(idletimeMin, idletimeMax);

            if (BattleHelper.RandomRange100(TakeWalkPossible))
            {
                NowCarefree = eWanderCarefree.ToWalking;
            }
            else
            {
                // Random.Range with ints excludes its maximum, so this picks Charging, Dazing or
                // Sitting, never KeepIdle or Max.
                NowCarefree = (eWanderCarefree)Random.Range((int)eWanderCarefree.ToWalking + 1, (int)eWanderCarefree.Max);
            }

            switch (NowCarefree)
            {
                case eWanderCarefree.ToWalking:
                    TakeAWalk();
                    break;

                case eWanderCarefree.Charging:
                    PlayAnimation(E_Anim.Charge);
                    break;

                case eWanderCarefree.Dazing:
                    //必须调用人身上的特殊接口!
                    var _dazeAnimation = unitCharacterHelper.GetDazeAnimation(SKAnim);
                    // The daze clip returns to idle through BackToIdle when it completes.
                    PlayAnimation(_dazeAnimation, 1f, BackToIdle);
                    break;

                case eWanderCarefree.Sitting:
                    PlaySitDown();
                    break;

                case eWanderCarefree.KeepIdle:
                default:
                    PlayAnimation(E_Anim.Idle);
                    break;
            }

            // Subscribers hear about every choice, walking included, after the matching animation
            // has started.
            if (CarefreeEvent != null)
            {
                CarefreeEvent(NowCarefree);
            }
        }
    }

    /// <summary>
    /// Movement is stopped and idle is played only when the value changes to true. IsSitting is
    /// cleared on every call. InterruptEvent fires on every call with true, repeated ones included.
    /// </summary>
    public void SetStopWander(bool _stopwander)
    {
        if (StopWander != _stopwander)
        {
            if (_stopwander)
            {
                isMoving = false;
                PlayAnimation(E_Anim.Idle);
            }
            StopWander = _stopwander;
        }

        IsSitting = false;

        if (_stopwander && InterruptEvent != null) InterruptEvent();
    }

    public void TakeAWalk()
    {
        if (StopWander)
        {
            return;
        }

        isMoving = true;
        IsSitting = false;
        RandomNewPosition();
        PlayAnimation(E_Anim.Walk);
    }

    /// <summary>
    /// Plays the catch voice if this object has a PetInBase with a character, then freezes
    /// wandering for the drag.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (StopDrag) return;
        var _pet = GetComponent<PetInBase>();
        if (_pet != null && _pet.Character != null)
        {
            unitCharacterHelper.PlayCatchVoice(_pet.Character);
        }
        Draging = true;
        SetStopWander(true);

        PlayAnimation(E_Anim.Catch);
    }

    /// <summary>
    /// Wandering resumes with whatever idle countdown was left, because SetStopWander does not
    /// reset idleTimeStamp.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (StopDrag) return;
        Draging = false;
        SetStopWander(false);
        PlayAnimation(E_Anim.Idle);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (StopDrag) return;
        // Converts the pointer from screen space to world space, then into canvas space, and
        // clamps it to the wander rectangle.
        var touchPos = CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(eventData.position);

        var localPosInCanvas = CanvasControl.Instance.WorldToCanvasPoint(CanvasControl.Instance.Canvas.worldCamera, touchPos);

        localPosInCanvas.x = Mathf.Clamp(localPosInCanvas.x, WanderRangeX_Min, WanderRangeX_Max);
        localPosInCanvas.y = Mathf.Clamp(localPosInCanvas.y, WanderRangeY_Min, WanderRangeY_Max);

        // The jitter is added after clamping, so y can end up as much as 1 outside the Y range.
        localPosInCanvas.y += Random.Range(-1f, 1f); //add random to avoid overlying each other

        MyTransform.localPosition = localPosInCanvas;
    }

    /// <summary>
    /// Nothing plays when the requested clip is already playing or when the skeleton has no current
    /// clip name. An unknown clip falls back to idle.
    /// </summary>
    private void PlayAnimation(E_Anim inAnim, float inTimeScale = 1f, System.Action inComplete = null, bool bLoop = true)
    {
        if (SKAnim == null)
        {
            return;
        }

        var _animName = ManagerInfo.Animation(inAnim);

        if (SKAnim.AnimationName == _animName || string.IsNullOrEmpty(SKAnim.AnimationName))
        {
            return;
        }

        if (SKAnim.IsAnimationExist(_animName))
        {
            SKAnim.PlayAnim(_animName, inTimeScale, inComplete, bLoop);
        }
        else
        {
            SKAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 1f, false);
        }
    }

    private void SetAnimTimeScale(float inValue)
    {
        if (SKAnim == null)
        {
            return;
        }

        SKAnim.timeScale = inValue;
    }

    /// <summary>
    /// The sit sequence runs Sit, then the looping Sitting clip, which sets IsSitting. The next
    /// idle expiry then plays Situp, and CompleteSitup clears IsSitting and returns to idle.
    /// </summary>
    private void PlaySitDown()
    {
        PlayAnimation(E_Anim.Sit, 1f, PlaySitting);
    }

    private void PlaySitting()
    {
        PlayAnimation(E_Anim.Sitting);
        IsSitting = true;
    }

    private void PlaySitup()
    {
        PlayAnimation(E_Anim.Situp, 1f, CompleteSitup, false);
    }

    private void CompleteSitup()
    {
        IsSitting = false;
        PlayAnimation(E_Anim.Idle);
    }

    private void BackToIdle()
    {
        PlayAnimation(E_Anim.Idle);
    }

    /// <summary>
    /// Ignored during a drag. The clip plays once, and OnSpecifyAnimationComplete resumes
    /// wandering.
    /// </summary>
    public void PlaySpecifyAnimation(E_Anim inAnim, float inTimeScale = 1f)
    {
        if (Draging)
        {
            return;
        }

        SetStopWander(true);
        PlayAnimation(inAnim, inTimeScale, OnSpecifyAnimationComplete, false);
    }

    public void OnSpecifyAnimationComplete()
    {
        SetStopWander(false);
        BackToIdle();
    }

    public void SetStopDrag(bool bStop)
    {
        StopDrag = bStop;
    }
}
