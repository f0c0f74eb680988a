/*
 * One notification channel: a key (a custom name or an E_OwnerKind), the last data sent, and the
 * listeners to notify.
 */
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// 更新訂閱資料
    /// </summary>
    public  class RenewRegistData
    {
        public E_OwnerKind EventKind;
        public bool CustomEvent;
        /// <summary>
        /// 暫存最後資料
        /// </summary>
        public RenewData LastData;

        // 可以靠更新名稱來連結
        public string EventName = string.Empty;

        // 可以靠更新及基類來連結
        public List<RenewListener> Listeners = new List<RenewListener>();

        public void SendData(RenewData inData)
        {
            // Stored before notifying, so listeners that register later get this data replayed;
            // current listeners are called in registration order.
            LastData = inData;
            // 通知更新
            for (int i = 0; i < Listeners.Count; i++)
            {
                Listeners[i].OnEventNotified(inData);
            }
        }
    }
}
