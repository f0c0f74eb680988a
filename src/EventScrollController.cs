/*
 * Scrolls a camera along x in response to press and drag calls, keeps it within _camRange, lets it
 * coast after a fast release, eases it back near the edges and can glide it to a target x.
 * DoPress(true) cancels any coasting. DoDrag moves the camera through RollCam. DoPress(false)
 * starts the ProcessRelease coroutine, which decays _vel each frame and then clears the static
 * drag state. Each frame, Update either runs the edge easing or advances the glide that
 * RollToTarget started. The static Controller points to the most recently awakened instance and is
 * what TeleportSingleton drives.
 */
using AdvancedInspector;
using UnityEngine;
using System.Collections;
using UGui;

/// <summary> 事件場景鏡頭控制器 </summary>
public class EventScrollController : MonoBehaviour
{
    [SerializeField]
    private Transform _Cam;

    /// <summary>
    /// Last drag x delta; on release its magnitude decides whether the camera coasts.
    /// </summary>
    private float _deltaX;
    /// <summary>
    /// Coasting velocity. OnDrag copies the drag delta here, a press resets it to tabletimecount,
    /// and ProcessRelease clamps it to ±forceme and decays it by innertia per frame.
    /// </summary>
    private float _vel;
    private bool _rolling;

    [Inspect, RangeValue(-50f, 50f)]
    public RangeFloat _camRange = new RangeFloat(-31f, 31f);

    public bool CanDrag = true;
    [Range(0f, 2f)]
    public float Damp = 1f;
    /// <summary>
    /// Used both as the per-frame SmoothStep fraction for edge easing and as the rate of the glide;
    /// at 0.6 the glide finishes after about 1/0.6 ≈ 1.67 s.
    /// </summary>
    private float speed = 0.6f;
    public float ElasticOffset = 1f;

    /// <summary> const for lock </summary>
    private const float tabletimecount = 0.19f;
    /// <summary> const for lock </summary>
    private const float ratio = 0.032f;
    /// <summary> const for lock </summary>
    private const float trailratio = 0.8f;
    /// <summary> const for lock </summary>
    private const float innertia = 0.7f;
    /// <summary> const for lock </summary>
    private const float forceme = 20f;
    /// <summary> const for lock </summary>
    private const float stopdragme = -0.2f;
    /// <summary> const for lock </summary>
    private const float stoptagme = 0.2f;

    /// <summary> 拖曳座標 </summary>
    public static Vector3 DragDelta { get; private set; }

    /// <summary> 是否拖曳中 </summary>
    public static bool IsDrag { get; private set; }

    /// <summary> 鏡頭 </summary>
    public Transform CamTrans { get { return _Cam; } }

    /// <summary> 左終點 </summary>
    public float LeftLimit { get { return _camRange.min; } }

    /// <summary> 右終點 </summary>
    public float RightLimit { get { return _camRange.max; } }

    /// <summary> 首位鏡頭 </summary>
    public static EventScrollController Controller = null;

    /// <summary>
    /// Glide endpoints and start time, used only while IsClickMove is true.
    /// </summary>
    private Vector3 _targetPos;
    private Vector3 _originPos;
    private float starttime=0;

    public bool IsClickMove = false;
    private EventCharacter MainChar;
    /// <summary>
    /// Set only through DoPress; while it is true, drag movement is halved.
    /// </summary>
    private bool _isIF;

    private void Awake()
    {
        // Requires a scene object named "EventCharacter" carrying an EventCharacter component at
        // Awake.
        MainChar = GameObject.Find("EventCharacter").GetComponent<EventCharacter>();
        Controller = this;

        if (_Cam == null)
        {
            _Cam = Camera.main.transform;
        }
        
        // Origin and target start equal, so a glide before any RollToTarget call does not move the
        // camera.
        _targetPos = _originPos = _Cam.position;
        starttime = Time.time;
    }

    public void DoPress(bool _isDown)
    {
        _isIF = _isDown;
        OnPress(_isDown);
    }

    /// <summary>
    /// Starts true, so edge easing stays off until the first release or RollToTarget.
    /// </summary>
    private bool bPress = true;
    private void OnPress(bool _isDown)
    {
        // Recorded before the CanDrag check, so edge easing still follows the press state when
        // dragging is disabled.
        bPress = _isDown;
        if (!CanDrag) return;
        if (_isDown) 
        {
            // 開始
            OnTablePress();
        }
        else
        {
            // 停止
            _rolling = Mathf.Abs(_deltaX) > 15f ? true : false;
            // Started by name so that OnTablePress can stop it with
            // StopCoroutine("ProcessRelease").
            StartCoroutine("ProcessRelease");
        }
    }

    /// <summary> 放開滑鼠後的狀態處理 </summary>
    /// <returns>null</returns>
    private IEnumerator ProcessRelease()
    {
        if (_rolling)
        {
            // A velocity of exactly zero takes the default branch, whose loop exits at once.
            bool _isPositive = _vel > 0 ? true : false;

            if (_vel > forceme) _vel = forceme;
            if (_vel < -forceme) _vel = -forceme;

            switch (_isPositive)
            {
                case true:
                    #region _rolling is right
                    while (_vel > 0f)
                    {
                        // The velocity is decremented before it is applied, so a first value of 20
                        // moves by 19.3 × 0.8 = 15.44 units, which is 0.494 world units after
                        // ratio.
                        _vel -= innertia;
                        Vector3 _velocity = new Vector3(_vel * trailratio, 0f);
                        RollCam(_velocity);
                        yield return new WaitForEndOfFrame();
                        // Only _rolling is cleared here; the loop keeps running until _vel drops
                        // to zero or below.
                        if (_vel < stoptagme) _rolling = false;
                    }
                    #endregion
                    break;
                default:
                    #region _rolling is left
                    while (_vel < 0f)
                    {
                        _vel += innertia;
                        Vector3 _velocity = new Vector3(_vel * trailratio, 0f);
                        RollCam(_velocity);
                        yield return new WaitForEndOfFrame();
                        if (_vel > stopdragme) _rolling = false;
                    }
                    #endregion
                    break;
            }
        }
        // Runs only if the coroutine is not stopped, so a press during coasting leaves IsDrag as
        // it was.
        ResetStatus();
    }

    private void Update()
    {
        if (IsClickMove == false)
        {
            MovementElasticity();
            return;
        }

        //相機自動移動
        float duration = (Time.time - starttime) * speed;
        _Cam.position = new Vector3(Mathf.SmoothStep(_originPos.x, _targetPos.x, duration), _Cam.position.y, _Cam.position.z);
        float distance = Mathf.Abs(_Cam.position.x - _targetPos.x);
        // The glide ends within 0.2 units of the target, and the NavigationPanel is hidden at that
        // point.
        if (distance < 0.2f)
        {
            IsClickMove = false;
            CanvasControl.Instance.HidePanel<NavigationPanel>(null);
        } 
    }

    /// <summary> 鏡頭的橡皮筋效果，增加拖曳感 </summary>
    private void MovementElasticity()
    {
        if (bPress) return;
        
        //碰到右邊緣慢慢彈回
        float maxX = _camRange.max - ElasticOffset;
        float minX = _camRange.min + ElasticOffset;
        Vector3 pos = _Cam.position;
        // A limit of exactly zero disables easing on that side.
        if (pos.x > maxX && _camRange.max != 0)
        {
            // SmoothStep at t = 0.6 covers 64.8% of the remaining gap each frame, so the camera
            // approaches maxX without overshooting.
            float x =  Mathf.SmoothStep(pos.x, maxX, speed);
            _Cam.position = new Vector3(x, pos.y, pos.z);
        }
        //碰到左邊緣慢慢彈回
        else if (pos.x < minX && _camRange.min != 0)
        {
            float x = Mathf.SmoothStep(pos.x, minX, speed);
            _Cam.position = new Vector3(x, pos.y, pos.z);
        }
        
    }

    public void DoDrag(Vector2  _delta)
    {
        OnDrag (_delta);
    }

    /// <summary> 滑鼠拖曳後的數值處理 </summary>
    /// <param name="_delta">拖曳對映座標</param>
    private void OnDrag(Vector2 _delta)
    {
        if (!CanDrag) return;

        Vector2 _useDelta = _delta;
        if (_delta != Vector2.zero) 
        {
            if (IsDrag == false) 
            {
                // The first non-zero delta of a drag is replaced by ±0.001, keeping its direction
                // but nearly cancelling the first step. IsDrag stays true until ResetStatus.
                _useDelta = _delta.x > 0 ? Vector2.one * 0.001f : Vector2.one * -0.001f; 
            }
            IsDrag = true;
        }

        _deltaX = _useDelta.x;

        _vel = _deltaX;

        Vector3 _velocity = new Vector3(_useDelta.x, 0f, 0f);
       
        if (_isIF) _velocity *= 0.5f;

        RollCam(_velocity);

        // Dragging cancels the character's follow offset.
        if(MainChar)
        MainChar.FollowOffsetX = 0;
    }

    /// <summary> 鏡頭拖曳中 </summary>
    private void RollCam(Vector3 _velocity)
    {
        // Stored statically so other code can read the latest camera step.
        DragDelta = (_velocity * Damp) * ratio;

        // These names are swapped: leftLimit holds the range maximum and rightLimit the minimum.
        float leftLimit = _camRange.max;
        float rightLimit = _camRange.min;

        // The step is applied only while the camera is inside the range; afterwards it is snapped
        // to the nearer bound. A camera placed outside the range is therefore only clamped, not
        // moved.
        if (_Cam.position.x <= leftLimit && _Cam.position.x >= rightLimit)
        {
            _Cam.position -= DragDelta;
        }

        Vector3 _tmp = _Cam.position;

        if (_tmp.x > leftLimit)
        {
            _Cam.position = new Vector3(leftLimit, _tmp.y, _tmp.z);
        }

        if (_tmp.x < rightLimit)
        {
            _Cam.position = new Vector3(rightLimit, _tmp.y, _tmp.z);
        }
    }

    /// <summary> 數值初始化 </summary>
    private void ResetStatus()
    {
        IsDrag = false;
        DragDelta = Vector3.zero;
    }

    /// <summary> 控制停止後的時間 </summary>
    private void OnTablePress()
    {
        // A press cancels coasting and leaves a tiny residual velocity.
        _vel = tabletimecount;
        StopCoroutine("ProcessRelease");
    }

    /// <summary>
    /// 讓相機移動到指定座標
    /// </summary>
    /// <param name="tagerpos"></param>
    public void RollToTarget(Vector3 tagerpos)
    {
        // Only x is targeted, and y and z keep their current values. Clearing bPress lets edge
        // easing run after the glide ends.
        _targetPos = new Vector3(tagerpos.x,_Cam.position.y,_Cam.position.z);
        _originPos = new Vector3(_Cam.position.x, _Cam.position.y, _Cam.position.z);
        starttime = Time.time;
        IsClickMove = true;
        bPress = false;

    }
}
