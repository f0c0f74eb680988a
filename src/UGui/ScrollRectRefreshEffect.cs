using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Brings a refreshed list back to its start.
    /// </summary>
    public class ScrollRectRefreshEffect : MonoBehaviour
    {
        public void Refresh()
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            // Horizontal 0 is the left edge and vertical 1 is the top.
            scroll.horizontalNormalizedPosition = 0f;
            scroll.verticalNormalizedPosition = 1f;
        }
    }
}
