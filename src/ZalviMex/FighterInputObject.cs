/*
 * Keeps a screen-space click collider over a fighter by projecting the fighter's world position
 * through the main camera into NGUI camera space on each physics tick. For enemies, the collider
 * is clickable only while Mp is at least 100. A single selection is shared by all instances
 * through two static fields. PickSignTarget sets or toggles that selection, and the Clear methods
 * hide its marker and reset it. UpdateColliderSize must be called to size the collider and set the
 * vertical offset; until then the collider tracks the fighter's base position.
 */
using UnityEngine;

namespace ZalviMex
{
    [RequireComponent(typeof(BoxCollider))]
    public class FighterInputObject : MonoBehaviour
    {
        // 对应的角色
        public FighterCommander MyFighter;

        // 点击碰撞器
        private BoxCollider MyCollider;
        private Transform MyTransform;

        // 角色位置
        private Transform FighterTrans;

        // NGUI摄像机
        private Camera NGUICam;

        // 点击碰撞器，底部偏移值（仅修改了Y轴）
        private float extentOffset = 0f;

        // 选中角色
        public static FighterCommander SelectFighter;

        // 选中的点击碰撞器
        public static FighterInputObject SignInput;
        // 选中标志
        public GameObject SignObject;
        public TweenScale SignScaleTween;   // 大小变化
        public TweenAlpha SignAlphaTween;   // 淡入淡出
        // 选中高亮显示
        public GameObject HighlightObject;
        public TweenScale HighlightTween;   // 大小变化与淡入淡出

        private void OnDestroy()
        {
            MyFighter = null;
            MyCollider = null;
            MyTransform = null;
            FighterTrans = null;
        }

        void Awake()
        {
            // 获取碰撞器、自身Transform
            MyCollider = GetComponent<BoxCollider>();
            MyTransform = transform;

			// 寻找角色Transform
            if (MyFighter != null)
            {
                // FighterTrans is captured only here, so a MyFighter assigned after Awake never
                // gets its position tracked.
                FighterTrans = MyFighter.transform;
            }
        }

        void Start()
        {
            // 获取NGUI摄像机
            UICamera uiCam = GameObject.FindObjectOfType<UICamera>();
            if (uiCam != null)
            {
                NGUICam = uiCam.GetComponent<Camera>();
            }
        }

		/// <summary>
		/// 更新位置
		/// </summary>
		void FixedUpdate()
        {
            // 角色不存在
            if (MyFighter == null || MyFighter.IsDead)
            {
                // Returning early also skips the position update, so the collider stays where the
                // fighter was last seen.
                return;
            }

            // 敌方角色，根据怒气允许/禁止点击
            if (MyFighter.MySide == E_Side.Enemy)
            {
                // 已允许
                if (MyCollider.enabled)
                {
                    // 怒气不满
                    if (MyFighter.Mp < 100)
                    {
                        // 禁止点击
                        MyCollider.enabled = false;
                    }
                }
                // 已禁止
                else
                {
                    // 怒气已满
                    if (MyFighter.Mp >= 100)
                    {
                        // 允许点击
                        MyCollider.enabled = true;
                    }
                }
            }

            // 更新位置
            UpdateInputPosition();
        }

        /// <summary>
        /// 更新点击碰撞器位置
        /// </summary>
        private void UpdateInputPosition()
        {
            if(FighterTrans == null)
            {
                return;
            }

            // 更新角色位置
            Vector3 posWorld = FighterTrans.position;
            // extentOffset is zero until UpdateColliderSize runs, which lifts the anchor to half
            // the fighter's height.
            posWorld.y += extentOffset;

            // 转换为屏幕坐标
            Vector3 posScreen = Camera.main.WorldToScreenPoint(posWorld);
            // 转换为NGUI世界坐标
            Vector3 posNgui = NGUICam.ScreenToWorldPoint(posScreen);
            posNgui.z = 1f; // NGUI默认z坐标为1
            // 更新碰撞器(UI)位置
            MyTransform.position = posNgui;
        }

		/// <summary>
		/// 根据角色大小设置点击碰撞器大小
		/// </summary>
		public void UpdateColliderSize()
        {
            // 垂直高度取一半
            Vector2 extent = new Vector2(MyFighter.BoundSizeX, MyFighter.BoundSizeY * 0.5f);

            // The offset equals the half height. For example, BoundSizeY 2 gives an extent and
            // offset of 1, and with BoundSizeX 1 the size becomes (100,100,0) × 1.1 = (110,110,0).
            extentOffset = extent.y;

            // 转换为碰撞器大小 注意换算
            Vector3 size = new Vector3(extent.x, extent.y, 0) * 100;
            size *= 1.1f; // 放大一点
            MyCollider.size = size;

            // 更新位置
            UpdateInputPosition();

            // 更新选择标识位置
            UpdateSignSize();
        }

        /// <summary>
        /// 激活点击碰撞器
        /// </summary>
        /// <param name="bActive"></param>
        public void ActiveCollider(bool bActive)
        {
            // Turning off the whole GameObject also stops FixedUpdate, so position tracking and
            // enemy Mp gating pause until it is reactivated.
            gameObject.SetActive(bActive);
        }

        /// <summary>
        /// 获取选中角色
        /// </summary>
        /// <returns></returns>
        public static FighterCommander GetSelectFighter()
        {
            return SelectFighter;
        }

        /// <summary>
        /// 显示选中标志
        /// </summary>
        public static void ShowSignSymbol(bool bShow)
        {
            // 激活或取消选择
            if (SignInput != null)
            {
                // Only the selected instance's marker and highlight change; the selection fields
                // keep their values.
                SignInput.ActiveSignObject(bShow);
                SignInput.ActiveHighlight(bShow);
            }
        }

        /// <summary>
        /// 取消选中目标点击
        /// </summary>
        public static void ClearSignTarget()
        {
            // 隐藏选择标识
            ShowSignSymbol(false);
            // 清除选择
            SelectFighter = null;
            // Both static fields are reset together so SelectFighter and SignInput always describe
            // the same selection.
            SignInput = null;
        }

        /// <summary>
        /// 清除指定目标选择状态
        /// </summary>
        public static void ClearSignTarget(FighterCommander inFighter)
        {
            // Only clears when the given fighter is the current selection, so removing some other
            // fighter leaves the selection intact.
            if (SelectFighter == inFighter)
            {
                ClearSignTarget();
            }
        }

        /// <summary>
        /// 选中目标点击
        /// </summary>
        public void PickSignTarget()
        {
            // 角色不存在
            if (MyFighter == null)
            {
                return;
            }

            // 选择已存在
            if (MyFighter == SelectFighter)
            {
                // 取消选择
                ClearSignTarget();
                // This toggle check runs before the death and invisibility checks, so a selected
                // fighter can always be deselected.
                return;
            }

            // 角色已经死亡
            if (MyFighter.IsDead)
            {
                return;
            }

            // 处于潜行状态则，不允许选中
            if(MyFighter.IsBuffExist(E_SkillKind_Target.Invisible))
            {
                // An invisible fighter gets a forbid effect instead, and any existing selection
                // stays unchanged.
                BattleHelper.PlayEffectOnFighter(MyFighter, "VFX_Forbid", eEffectSpawnPos.Body, true, true);
                return;
            }

            // 清空之前的选择标识
            ClearSignTarget();

            // 选中指定角色
            SelectFighter = MyFighter;
			// The earlier ClearSignTarget call must come before these assignments, because it
			// nulls both fields and hides the previous marker; calling it later would erase the
			// new selection.
			SignInput = this;
            // 激活高亮
            ActiveHighlight(true);
            // 激活选中标识
            ActiveSignObject(true);
            // 淡入
            PlaySignFade();
        }

        /// <summary>
        /// 选中点击标识淡入 暂无渐入时间等参数
        /// </summary>
        public void PlaySignFade()
        {
            // 点击标识淡入
            if (SignAlphaTween != null)
            {
                // Resetting first makes the fade replay from its start even if it has already
                // finished.
                SignAlphaTween.ResetToBeginning();
                SignAlphaTween.PlayForward();
            }
        }

        /// <summary>
        /// 激活选中标识
        /// </summary>
        public void ActiveSignObject(bool bActive)
        {
            if (SignObject != null)
            {
                SignObject.SetActive(bActive);
            }
        }

        /// <summary>
        /// 激活高亮显示
        /// </summary>
        public void ActiveHighlight(bool bActive)
        {
            if (HighlightObject != null)
            {
                HighlightObject.SetActive(bActive);
            }
        }

        /// <summary>
        /// 根据选中对象大小更新选中标识大小
        /// </summary>
        public void UpdateSignSize()
        {
            if(MyFighter == null)
            {
                return;
            }
            
            if (SignScaleTween != null)
            {
                // The sign pulses from the computed uniform scale up to 10 percent larger.
                float bound = BattleHelper.CalculateVfxScale(MyFighter.BoundSizeY).x;
                SignScaleTween.from = Vector3.one * bound;
                SignScaleTween.to = SignScaleTween.from * 1.1f;
            }

            if(HighlightTween != null)
            {
                // Width uses four times BoundX and height twice BoundX, each clamped. For example,
                // BoundX 0.5 gives scaleX 2 and scaleY 1, which is raised to 1.5.
                float scaleX = Mathf.Clamp(MyFighter.BoundX * 2f * 2f, 0.5f, 4f);
                float scaleY = Mathf.Clamp(MyFighter.BoundX * 2f, 1.5f, 2f);
                HighlightTween.from = new Vector3(scaleX, scaleY, 1f);
                // Multiplying the whole vector also scales z, so the tween's target z is 1.1.
                HighlightTween.to = HighlightTween.from * 1.1f;
            }
        }
    }
}
