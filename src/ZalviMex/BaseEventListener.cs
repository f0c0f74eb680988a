using UnityEngine;
using Util;

namespace ZalviMex
{
    /// <summary>
    /// A part of the UI that stays locked until the event EventId is done; it hears when an event entry has finished.
    /// </summary>
    public class BaseEventListener : MonoBehaviour
    {
        public const string EventEntryFinished = "EventEntryFinished";

        public int EventId { get; set; }

        public bool Locked { get { return EventId > 0 && !EventHelper.CheckEventHasDone(EventId); } }

        public void DoRegist()
        {
            FrameworkManager.Instance.RegisterEvent(EventEntryFinished, this, (inEvent, inData) => OnEventRefreshed());
        }

        protected virtual void OnDestroy()
        {
            FrameworkManager.Instance.UnRegisterEvent(EventEntryFinished, this);
        }

        public virtual void OnEventRefreshed()
        {
        }

        public void ShowLockMessage()
        {
            SystemSwitchHelper.ShowLockMessage();
        }

        public void ShowLockHint()
        {
            ShowLockMessage();
        }
    }
}
