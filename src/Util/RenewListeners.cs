/*
 * UI-side subscriber of the renew notification system. On Awake each RenewListener registers with
 * the RenewManager, which attaches it to the RenewRegistData matching its EventName or EventKind
 * and replays that entry's last data. Later SendRenewData calls reach it through OnEventNotified.
 * In BuiltIn mode the data drives a text, an on/off target and a counter; in Event mode an
 * inspector-wired UnityEvent is invoked instead. OnDestroy detaches the listener again.
 */
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Util
{
    /// <summary>
    /// 更新事件
    /// </summary>
    [Serializable]
    public class RenewEvent :UnityEvent
    {
    }

    /// <summary>
    /// 更新訊息
    /// </summary>
    public class RenewListener : MonoBehaviour
    {
        public enum ENotifyMode
        {
            BuiltIn,
            Event
        }

        /// <summary>
        /// 顯示文字目標
        /// </summary>
        public Text TextTarget;

        /// <summary>
        /// 數字顯示
        /// </summary>
        public CountNumberUI CountNumber;

        /// <summary>
        /// 開關目標
        /// </summary>
        public GameObject ActiveTarget;

        /// <summary>
        /// 顯示/點擊類型
        /// </summary>
        public E_OwnerKind EventKind;

        /// <summary>
        /// 客製化事件
        /// </summary>
        public bool CustomEvent = false;

        /// <summary>
        /// 客製化事事件名稱
        /// </summary>
        public string EventName;

        /// <summary>
        /// BuiltIn writes the RenewData into the assigned UI targets; Event only fires OnRenewEvent
        /// and ignores the payload.
        /// </summary>
        public ENotifyMode NotifyMode;

        [SerializeField]
        public RenewEvent OnRenewEvent;

        /// <summary>
        /// 儲存最後一次的數據
        /// </summary>
        public RenewData LastData
        {
            get;
            protected set;
        }

        /// <summary>
        /// False until the first notification has been fully handled. It decides between SetNumber
        /// and UpdateNumber on the counter.
        /// </summary>
        public bool Initialed
        {
            get;
            protected set;
        }

        /// <summary>
        /// 擁有者
        /// </summary>
        private RenewRegistData _owner;

        /// <summary>
        /// 擁有者
        /// </summary>
        public RenewRegistData Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // Reassigning the current owner does nothing, so the listener is not removed and
                // re-added.
                if (System.Object.Equals(_owner, value))
                {
                    return;
                }
                // 註銷
                if (_owner != null)
                {
                    _owner.Listeners.Remove(this);
                }

                // 註冊
                if (value != null && value.Listeners.Exists(x => x == this) == false)
                {
                    // The Exists check keeps a listener that is already in the list from being
                    // added twice.
                    value.Listeners.Add(this);
                }

                _owner = value;
            }
        }

        /// <summary>
        /// CustomEvent, EventName and EventKind are read only here, so changing them after Awake
        /// does not move the listener to another entry.
        /// </summary>
        private void Awake()
        {
            // 在RenewManager註冊
            FrameworkManager.GetFramework<RenewManager>().RegisterEvent(this);
        }

        private void OnDestroy()
        {
            FrameworkManager.GetFramework<RenewManager>().UnRegisterEvent(this);
        }

        /// <summary>
        /// 當任何事件發生時
        /// </summary>
        /// <param name="data"></param>
        public virtual void OnEventNotified(object data)
        {
            // 儲存
            LastData = data as RenewData;

            // Data that is not a RenewData becomes null here. BuiltIn then returns without setting
            // Initialed, while Event still fires.
            switch (NotifyMode)
            {
                case ENotifyMode.BuiltIn:
                    {
                        if (null == LastData)
                        {
                            return;
                        }
                        // 取得資料 ,顯示並更新
                        UIHelper.SetText(TextTarget, LastData.TextString);
                        UIHelper.SetActive(ActiveTarget, LastData.OnOff);

                        if (null != CountNumber)
                        {
                            // The first notification, and any notification while the counter is
                            // inactive in the hierarchy, goes through SetNumber. Only later ones
                            // on an active counter use UpdateNumber.
                            if (CountNumber.gameObject.activeInHierarchy && Initialed)
                            {
                                CountNumber.UpdateNumber(LastData.UpdateNumber);
                            }
                            else
                            {
                                CountNumber.SetNumber(LastData.UpdateNumber);
                            }
                        }
                    }
                    break;
                case ENotifyMode.Event:
                    {
                        // 引擎事件
                        if (null != OnRenewEvent)
                        {
                            OnRenewEvent.Invoke();
                        }
                    }
                    break;
            }

            Initialed = true;
        }

        public void OnButtonFuncClicked()
        {
	        UIAudioHelper.Play(eAudioType.Enter);
            // Only Coin and Crystal open a shop page, and Coin goes to the crystal package page.
            // Other kinds only play the click sound.
            switch (EventKind)
            {
                case E_OwnerKind.Coin:
                    SystemSwitchHelper.ShowShopPanel(UGui.ShopPanel.EShopPage.CrystalPackage);
                    break;
                case E_OwnerKind.Crystal:
                    SystemSwitchHelper.ShowShopPanel(UGui.ShopPanel.EShopPage.Crystal);
                    break;
            }
        }
    }
}
