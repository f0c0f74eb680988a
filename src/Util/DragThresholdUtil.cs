/*
 * Scales the EventSystem drag threshold by screen density once, at Start. The current pixel value
 * is multiplied by dpi over 160 and clamped to DefaultValue..MaxValue. For example, 10 pixels at
 * 480 dpi becomes 30, while an unknown dpi of 0 gives DefaultValue.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Util
{
    public class DragThresholdUtil : MonoBehaviour
    {
        public float MagicNumber = 160;
        public int DefaultValue = 5;
        public int MaxValue = 30;

        private void Start()
        {
            EventSystem eventSys = EventSystem.current;
            if (eventSys == null)
            {
                Debug.LogWarning("EventSystem not found: DragThresholdUtil failed.");
                return;
            }
            int pixel = eventSys.pixelDragThreshold;
            eventSys.pixelDragThreshold = Mathf.Clamp((int)(pixel * Screen.dpi / 160f), DefaultValue, MaxValue);
            Debug.Log(string.Format("EventSystem pixel drag threshold: {0}, dpi: {1}", eventSys.pixelDragThreshold, Screen.dpi));
        }
    }
}
