/*
 * Makes a Spine character follow a target along the x axis, using the main camera when no anchor
 * is set. Awake starts Init, which caches components and waits for the SourceLoader to be ready
 * before assigning SKAnim; FixedUpdate does nothing until then. Start may reload the loader with a
 * cosplay skin for the saved character whose id is in the source path. While far away the
 * character walks or runs toward the target and faces it. Once close it idles and, after a delay,
 * may show the event panel's finger slider, which is hidden again when it starts moving.
 */
using UnityEngine;
using System.Collections;
using UtilManager;
using UGui;
using System.Text.RegularExpressions;
using AdvancedInspector;
using ZalviMex;

public class EventCharacter : MonoBehaviour
{
    [ReadOnly]
    public Transform Trans;
    [ReadOnly]
    public SourceLoader SLoader;
    [ReadOnly]
    public SkeletonAnimation SKAnim;

    #region Properties
    public float Speed = 20.0f;
    public float MaxDistance = 4.5f;

    public Vector3 _tranScale = new Vector3(1.0f, 1.0f, 1.0f);

    [ReadOnly]
    public bool IsFast = false;

    public float WalkAnimTimeScale = 1.0f;

    /// <summary>
    /// The main camera's y must equal this exactly for the finger slider to be shown; any other
    /// height hides it.
    /// </summary>
    private float CameraYPos = 2.8f;
    /// <summary>
    /// Event id read lazily from the game parameters; zero means it has not been read yet.
    /// </summary>
    private int ShowFingerSliderEvent = 0;

    public float FollowOffsetX = 0.0f;
    /// <summary>
    /// Set when the delayed slider display is scheduled, so it is scheduled only once per stop;
    /// CloseFingerSlider clears it.
    /// </summary>
    private bool IsShowFingerSlider = false;
    private float ShowFingerSliderWaitTime = 5f;

    public Transform _Target;  //頭目人物身上的錨點

    public bool bStop = false;  //是否停止移動
    #endregion
    //------------------------------------------------------------------------------------------
    void Awake()
    {
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        Trans = transform;
        SLoader = GetComponent<SourceLoader>();

        if (_Target == null)
        {
            _Target = Camera.main.transform;
        }

        while ( !SLoader.IsReady )
        {
            yield return new WaitForEndOfFrame();
        }

        SKAnim = this.GetComponent<SkeletonAnimation>();
    }

    //------------------------------------------------------------------------------------------
    IEnumerator Start()
    {
        // Waits a frame so Init has a chance to assign SKAnim; if the loader is not ready by then,
        // the cosplay check is skipped.
        yield return new WaitForEndOfFrame();

        if (SKAnim == null
            || SLoader == null
            || SLoader.SourceType != SourceLoader.E_SourceType.SpineData)
        {
            yield break;
        }

        // Keeps only the digits of the path, so a path like "spine/hero_1023" yields 1023; digits
        // from separate parts are joined together.
        string strSourceId = Regex.Replace(SLoader.SourcePath, "[^0-9]", string.Empty);
        int outId;
        if (int.TryParse(strSourceId, out outId) == false)
        {
            yield break;
        }

        unitCharacter myChar = ManagerSave.Player.FindCharacter(outId);
        // A CosplayId of 0 means no costume, so the loader keeps its current source.
        if (myChar != null && myChar.CosplayId != 0)
        {
            ArtSources artSource = myChar.CosplayArtSource();
            SLoader.SetLoader(SourceLoader.E_SourceType.SpineData, artSource.Module.SpineName, artSource.Module.SkinName);
        }
    }

    //------------------------------------------------------------------------------------------
    void FixedUpdate()
    {
        if (SKAnim == null)
        { return; }

        UpdateCharacter();
    }
    //------------------------------------------------------------------------------------------
    void UpdateCharacter()
    {
        float distance = CalDistance();
        // Running starts 2 units beyond MaxDistance: with the default 4.5, distances above 6.5 run
        // and distances between 4.5 and 6.5 walk.
        bool isTooFar = distance > MaxDistance + 2.0f;
        RunFast(isTooFar);

        //距离地图头目人物距离小于设定值后 不再移动 显示待机动画
        if ( distance <= MaxDistance )
        {
            string idleAnim = ManagerInfo.Animation(E_Anim.Idle);

            if ( !SKAnim.AnimationName.Equals( idleAnim ) )
            {
                SKAnim.PlayAnim( idleAnim, 1.0f, true);
            }

            if (!IsShowFingerSlider)
            {
                IsShowFingerSlider = true;
                // Invoke can only call a parameterless method, so after ShowFingerSliderWaitTime
                // seconds it reaches the overload without arguments.
                Invoke("ShowFingerSlider", ShowFingerSliderWaitTime);
            }
            return;
        }

        string runAnim = (IsFast) ? ManagerInfo.Animation(E_Anim.Run) : ManagerInfo.Animation(E_Anim.Walk);

        if ( !SKAnim.AnimationName.Equals( runAnim ) )
        {
            // Walking plays at 1.2 times WalkAnimTimeScale, while running uses it unchanged.
            SKAnim.PlayAnim( runAnim, (IsFast ? WalkAnimTimeScale : WalkAnimTimeScale * 1.2f), true);

            // The slider is closed only when the animation switches, which happens on the first
            // step after leaving idle.
            if (IsShowFingerSlider)
            {
                CloseFingerSlider();
            }
        }

        bool isAhead = Trans.position.x > _Target.position.x;

        float tmpScaleValue = Mathf.Abs(_tranScale.x);

        // The absolute x scale is applied to all three axes, and the sign of x flips so the sprite
        // faces the target; IsReverse swaps which side gets the negative sign.
        Trans.localScale = (isAhead) ? new Vector3((SLoader.IsReverse) ? -1 * tmpScaleValue : tmpScaleValue, tmpScaleValue, tmpScaleValue)
                                     : new Vector3((SLoader.IsReverse) ? tmpScaleValue : tmpScaleValue * -1, tmpScaleValue, tmpScaleValue);

        // Inside FixedUpdate, Time.deltaTime equals the fixed step, so with Speed 20 and a 0.02 s
        // step the character moves 0.4 units, or 0.8 when running.
        Vector3 offsetPos = new Vector3(Speed * Time.deltaTime, 0.0f, 0.0f);
        offsetPos = (isAhead) ? offsetPos * -1.0f : offsetPos;

        Trans.position += (IsFast) ? offsetPos * 2.0f : offsetPos;
    }

    float CalDistance()
    {
        // FollowOffsetX shifts the stopping point relative to the target; only x is compared, so
        // height and depth never affect the distance.
        return Mathf.Abs(Trans.position.x - (_Target.position.x + FollowOffsetX));
    }

    public void RunFast(bool _isFast)
    {
        IsFast = _isFast;
    }

    void CloseFingerSlider()
    {
        IsShowFingerSlider = false;
        if (IsInvoking("ShowFingerSlider"))
        {
            CancelInvoke("ShowFingerSlider");
        }
        ShowFingerSlider(false);
    }

    void ShowFingerSlider()
    {
        ShowFingerSlider(true);
    }

    void ShowFingerSlider(bool isShow)
    {
        EventPanel evPanel = CanvasControl.Instance.FindPanel<EventPanel>();
        if (evPanel == null)
        {
            return;
        }

        // A hide request or any camera height other than CameraYPos turns the slider off and skips
        // the event lookup.
        if (isShow == false || 
            Camera.main.transform.position.y != CameraYPos)
        { 
            UIHelper.SetActive(evPanel.FingerSlider, false);
            return; 
        }

        // The parameter is fetched only on the first display and is cached afterward.
        if (ShowFingerSliderEvent == 0)
        {
            ShowFingerSliderEvent = (int)ManagerData.GameData.Parameter["ShowFingerSliderEvent"];
        }

        baseEvent ev = ManagerData.GameData.GetEvent(ShowFingerSliderEvent);
        // Shows the slider only when the event exists and its battle has no Easy battle flag set.
        bool isShowByBattleFlag = (ev.ID != 0) && !ManagerSave.Flags.HasBattleFlag(ev.BattleID, eBattleDifficulty.Easy);

        UIHelper.SetActive(evPanel.FingerSlider, isShowByBattleFlag);
        // Cancels any pending delayed call so that a direct display is not repeated later by the
        // scheduled one.
        CancelInvoke("ShowFingerSlider");
    }

}
