// Stand-in for Unity's UnityEngine.EventSystems: EventSystem, the event data, the handler interfaces and EventTrigger's entries.
// No pointer input arrives here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerExitHandler : IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { }
	public interface IPointerUpHandler : IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { }
	public interface IDragHandler : IEventSystemHandler { }
	public interface IEndDragHandler : IEventSystemHandler { }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }
		public int pixelDragThreshold { get; set; } = 10;
		void OnEnable() { s_Systems.Add(this); }
		void OnDisable() { s_Systems.Remove(this); }
	}

	/// <summary>
	/// Numbered 0 to 2 here; Unity numbers PointerUp, PointerClick and Drag 3, 4 and 5, so stored
	/// numbers differ.
	/// </summary>
	public enum EventTriggerType { PointerUp, PointerClick, Drag }

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();
	}
}
