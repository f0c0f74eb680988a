/*
 * Lets a caller attach an action to a clickable panel: Show stores the action and an auto-close
 * flag, and each OnClicked runs the action, then, when auto-close is on, drops it and closes the
 * panel. OnDestroy drops the action so a destroyed panel keeps no reference to the caller.
 */
using UnityEngine;

namespace UGui
{
    using System;

    /// <summary>
    /// Panel that notifies a callback when clicked.
    /// </summary>         
    public class ClickAndNotifyPanel : BaseUiPanel
    {
        #region MemberVariables

        /// <summary>
        /// name.
        /// </summary>
        public const string Name = "UGuiPrefabs/ClickAndNotifyPanel";
        
        /// <summary>
        /// 自动关闭
        /// </summary>        
        private bool IsAutoClose;
        
        /// <summary>
        /// 回调
        /// </summary>          
        private Action Callback;
        #endregion
                
        #region FrameWork
        
        /// <summary>
        /// ondestroy
        /// </summary>
        private void OnDestroy()
        {
            Callback = null;
        }
        
        #endregion
        /// <summary>
        /// Must come before OnClicked; until then a click runs nothing and, as the flag defaults to
        /// false, the panel stays open.
        /// </summary>
        public void Show(Action inCallback, bool bAutoClose=true)
        {
            Callback = inCallback;
            IsAutoClose = bAutoClose;
        }
        

        public void OnClicked()
        {
            if (null != Callback)
            {
                Callback();
            }
            
            if (IsAutoClose)
            {
                Callback = null;
                this.ClosePanel(null);
            }
            
        }

        public override void OnBackButtonClicked()
        {
            
        }
    }
}
