// Stand-in for Unity's UnityEngine.UI ScrollRect: setting its normalized position moves the content over the viewport and raises
// onValueChanged, as Unity does; there is no dragging.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		Vector2 m_Normalized = new Vector2(0f, 1f);
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public RectTransform content { get; set; }

		public Vector2 normalizedPosition
		{
			// Gives back the stored value; Unity's ScrollRect works it out from where the content
			// now sits.
			get { return m_Normalized; }
			set
			{
				if (m_Normalized == value)
					return;
				m_Normalized = value;
				RectTransform view = transform as RectTransform;
				if (content != null && view != null)
				{
					// 0 shows the content's left or bottom edge, 1 its right or top edge.
					Vector2 range = Vector2.Max(Vector2.zero, content.rect.size - view.rect.size);
					content.anchoredPosition = new Vector2(-range.x * value.x, range.y * (1f - value.y));
				}
				onValueChanged.Invoke(value);
			}
		}
		public float horizontalNormalizedPosition { get { return m_Normalized.x; } set { normalizedPosition = new Vector2(value, m_Normalized.y); } }
		public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
	}
}
