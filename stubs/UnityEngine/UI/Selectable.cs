// Stand-in for Unity's UnityEngine.UI controls: Selectable (ColorBlock, SpriteState), Button, Toggle, ToggleGroup, InputField.
// They keep their state and raise their events as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color disabledColor { get; set; }
		public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; } }
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public SpriteState spriteState { get; set; }
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		/// <summary>
		/// Unity's IsInteractable checks only interactable and any CanvasGroup, while this stub
		/// also requires isActiveAndEnabled and has no CanvasGroup check.
		/// </summary>
		public virtual bool IsInteractable() { return interactable && isActiveAndEnabled; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>What a tap does: onClick, when the button can be pressed.</summary>
		public void Press()
		{
			if (IsInteractable())
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group?.m_Toggles.Remove(this);
				m_Group = value;
				m_Group?.m_Toggles.Add(this);
				if (m_Group != null && m_IsOn)
					m_Group.NotifyToggleOn(this);
			}
		}
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.m_Switching)
					return;
				m_IsOn = value;
				if (value)
					m_Group?.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> m_Toggles = new List<Toggle>();
		internal bool m_Switching;
		public bool allowSwitchOff { get; set; }
		internal void NotifyToggleOn(Toggle toggle)
		{
			m_Switching = true;
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != toggle)
					t.isOn = false;
			m_Switching = false;
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = string.Empty;
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public Graphic placeholder { get; set; }
		public string text
		{
			get { return m_Text; }
			set
			{
				// Unity's setter also drops characters that fail validation or go past
				// characterLimit, while here the value is kept whole and null becomes empty.
				value = value ?? string.Empty;
				if (m_Text == value)
					return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
		/// <summary>What typing and leaving the field does: the text is set, then onEndEdit.</summary>
		public void EndEdit(string value)
		{
			text = value;
			onEndEdit.Invoke(m_Text);
		}
	}
}
