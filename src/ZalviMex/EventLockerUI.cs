using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
    /// <summary>
    /// A button's lock (LockerId in the EventLockerTableData): locked, it shows LockObject and a click shows the lock
    /// message; open, a click presses TargetButton.
    /// </summary>
    public class EventLockerUI : BaseEventListener
    {
        public string LockerId;
        public Button TargetButton;
        public GameObject LockObject;

        private void Start()
        {
            EventId = string.IsNullOrEmpty(LockerId) ? 0 : EventLockerTableData.GetEventId(LockerId);
            DoRegist();
            OnEventRefreshed();
        }

        public override void OnEventRefreshed()
        {
            UIHelper.SetActive(LockObject, Locked);
        }

        public void OnClicked()
        {
            if (Locked)
                ShowLockMessage();
            else
                TargetButton.onClick.Invoke();
        }
    }
}
