// Stand-in for Unity's UnityEngine.UI Slider and Scrollbar: they keep their value and raise onValueChanged as Unity does.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float m_Value;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		/// <summary>
		/// Unlike Unity, changing minValue or maxValue here does not re-clamp a value already set.
		/// </summary>
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == value)
					return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		float m_Value;
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp01(value);
				if (m_Value == value)
					return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
