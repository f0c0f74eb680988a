/*
 * Extension methods over Spine's SkeletonAnimation. Init and Clear swap the skeleton data and
 * rebuild it, PlayAnim drives track 0, and the queries read an animation's duration and its named
 * events from the skeleton data. SetAtkEvent and SetProjectileEvent add name-filtered handlers to
 * the state's Event stream; each call adds another handler, and none are removed here. Queries
 * return 0, empty or false when the skeleton or animation is missing.
 */
using System;
using System.Linq;
using Spine;
using UnityEngine;

/// <summary> 角色Spine動畫的共用操作：載入模組、播放動作、攻擊與投射事件 </summary>
public static class SkeletonAnimationExtensions
{
    public const string AtkEventName = "attack";
    public const string ProjectileEventName = "projectile";
    public const string HeadBoneName = "head";

    /// <summary> 載入模組與Skin，可指定一開始的動作 </summary>
    public static void Init(this SkeletonAnimation inAnim, SkeletonDataAsset inAsset, string inSkin, string inAnimName = null, bool bLoop = true)
    {
        inAnim.skeletonDataAsset = inAsset;
        inAnim.initialSkinName = inSkin;
        // Initialize(true) rebuilds the skeleton and state from the new asset; state is read only
        // after it, so the starting animation goes onto the fresh state.
        inAnim.Initialize(true);
        if (!string.IsNullOrEmpty(inAnimName))
            inAnim.state.SetAnimation(0, inAnimName, bLoop);
    }

    /// <summary> 清空模組，前一個角色的動作與事件不會留在沿用的物件上 </summary>
    public static void Clear(this SkeletonAnimation inAnim)
    {
        inAnim.skeletonDataAsset = null;
        inAnim.Initialize(true);
    }

    public static void ChangeSkin(this SkeletonAnimation inAnim, string inSkin)
    {
        inAnim.initialSkinName = inSkin;
        // initialSkinName is set too, so a later Initialize keeps the new skin.
        inAnim.skeleton.SetSkin(inSkin);
    }

    public static void PlayAnim(this SkeletonAnimation inAnim, string inAnimName, float inTimeScale = 1f, bool bLoop = true)
    {
        // timeScale applies to the whole component, so it also affects other tracks and persists
        // for later animations.
        inAnim.timeScale = inTimeScale;
        inAnim.state.SetAnimation(0, inAnimName, bLoop);
    }

    /// <summary> 播放動作，播完時呼叫inComplete </summary>
    public static void PlayAnim(this SkeletonAnimation inAnim, string inAnimName, float inTimeScale, Action inComplete, bool bLoop = false)
    {
        inAnim.timeScale = inTimeScale;
        // The default bLoop here is false; a looping entry would raise Complete at the end of each
        // loop.
        TrackEntry entry = inAnim.state.SetAnimation(0, inAnimName, bLoop);
        if (inComplete != null)
            entry.Complete += e => inComplete();
    }

    public static void SetTimeScale(this SkeletonAnimation inAnim, float inTimeScale)
    {
        inAnim.timeScale = inTimeScale;
    }

    public static bool IsAnimationExist(this SkeletonAnimation inAnim, string inAnimName)
    {
        return FindAnimation(inAnim, inAnimName) != null;
    }

    public static float GetAnimationDuration(this SkeletonAnimation inAnim, string inAnimName)
    {
        Spine.Animation anim = FindAnimation(inAnim, inAnimName);
        return anim != null ? anim.Duration : 0f;
    }

    /// <summary> 動作中的攻擊事件觸發時呼叫inAction </summary>
    public static void SetAtkEvent(this SkeletonAnimation inAnim, Action inAction)
    {
        inAnim.state.Event += (entry, e) =>
        {
            if (e.Data.Name == AtkEventName)
                inAction();
        };
    }

    /// <summary> 動作中的投射事件觸發時呼叫inAction(vfx字串, 位置, 方向, 存在時間) </summary>
    public static void SetProjectileEvent(this SkeletonAnimation inAnim, Action<string, Vector3, Vector3, float> inAction)
    {
        inAnim.state.Event += (entry, e) =>
        {
            if (e.Data.Name == ProjectileEventName)
                inAction(e.String, inAnim.transform.position, inAnim.transform.eulerAngles, e.Float);
        };
    }

    /// <summary> 動作中有幾次攻擊事件 </summary>
    public static int GetAttackEventCount(this SkeletonAnimation inAnim, string inAnimName)
    {
        return GetEvents(inAnim, inAnimName, AtkEventName).Count();
    }

    /// <summary> 第一次攻擊事件的時間，沒有攻擊事件時為整個動作的時間 </summary>
    public static float GetAttackEventTiming(this SkeletonAnimation inAnim, string inAnimName)
    {
        // For example, attack events listed at 0.4 and 0.8 give 0.4; with none, the result is the
        // duration, or 0 if the animation is missing.
        return GetEvents(inAnim, inAnimName, AtkEventName).Select(e => e.Time).DefaultIfEmpty(inAnim.GetAnimationDuration(inAnimName)).First();
    }

    /// <summary> 投射事件設定的存在時間 </summary>
    public static float GetProjectileLifetime(this SkeletonAnimation inAnim, string inAnimName)
    {
        // FirstOrDefault gives 0 when the animation has no projectile event.
        return GetEvents(inAnim, inAnimName, ProjectileEventName).Select(e => e.Float).FirstOrDefault();
    }

    /// <summary> 頭部骨頭在Skeleton中的位置 </summary>
    public static Vector3 GetHeadBonePosition(this SkeletonAnimation inAnim)
    {
        Bone head = inAnim.skeleton.FindBone(HeadBoneName);
        // A missing head bone gives Vector3.zero, which callers cannot tell apart from a bone at
        // the origin.
        return head != null ? new Vector3(head.WorldX, head.WorldY, 0f) : Vector3.zero;
    }

    extension(SkeletonAnimation inAnim)
    {
        /// <summary> 站在左邊(面向右)：Skeleton不翻轉 </summary>
        public bool IsLeftSide
        {
            get { return !inAnim.skeleton.FlipX; }
            set { inAnim.skeleton.FlipX = !value; }
        }
    }

    static Spine.Animation FindAnimation(SkeletonAnimation inAnim, string inAnimName)
    {
        return inAnim.skeleton != null ? inAnim.skeleton.Data.FindAnimation(inAnimName) : null;
    }

    static System.Collections.Generic.IEnumerable<Spine.Event> GetEvents(SkeletonAnimation inAnim, string inAnimName, string inEventName)
    {
        Spine.Animation anim = FindAnimation(inAnim, inAnimName);
        // Filters by event name only; the sequence is lazy, so each enumeration re-walks the event
        // list.
        return anim == null ? Enumerable.Empty<Spine.Event>() : anim.Events.Where(e => e.Data.Name == inEventName);
    }
}
