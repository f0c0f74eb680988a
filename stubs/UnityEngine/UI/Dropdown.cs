// Stand-in for Unity's UnityEngine.UI Dropdown: it keeps its options and value, shows the chosen option's text and raises
// onValueChanged as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
		}
		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		int m_Value;
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public Text captionText { get; set; }
		public int value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
				if (m_Value == value)
					return;
				m_Value = value;
				RefreshShownValue();
				onValueChanged.Invoke(value);
			}
		}
		public void RefreshShownValue()
		{
			if (captionText != null)
				captionText.text = m_Value < options.Count ? options[m_Value].text : string.Empty;
		}
	}
}
