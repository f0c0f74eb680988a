/*
 * Loads per-event group data once and keeps it in a static dictionary keyed by event id. GetData
 * answers from the cache, and otherwise calls LoadFromPrefab, which instantiates the Resources
 * prefab "event/Event_" + id, copies each EventObj found under it into an EventGroupData, and
 * destroys the instance.
 */
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;

public class EventGroupCache
{
	public static Dictionary<string, List<EventGroupData>> CacheDatas = new Dictionary<string, List<EventGroupData>>();
	public static List<EventGroupData> GetData(string inEventId)
	{
		List<EventGroupData> list;
		if (EventGroupCache.CacheDatas.TryGetValue(inEventId, out list))
		{
			return list;
		}
		// A missing prefab yields an empty list, and that empty list is cached too, so later calls
		// for the same id do not try to load it again.
		list = EventGroupCache.LoadFromPrefab(inEventId);
		EventGroupCache.CacheDatas.Add(inEventId, list);
		return list;
	}
	public static List<EventGroupData> LoadFromPrefab(string inEventId)
	{
		List<EventGroupData> list = new List<EventGroupData>();
		GameObject prefab = Resources.Load<GameObject>("event/Event_" + inEventId);
		GameObject gameObject = (prefab == null) ? null : (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		if (gameObject == null)
		{
			return list;
		}
		EventObj[] componentsInChildren = gameObject.GetComponentsInChildren<EventObj>();
		EventObj[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			EventObj eventObj = array[i];
			EventGroupData item = new EventGroupData
			{
				Name = eventObj.name,
				EventIDs = eventObj.EventIDs,
				CurEventIndex = eventObj.CurEventIndex
			};
			list.Add(item);
		}
		// The instance is only needed to read component values, so it is destroyed once they are
		// copied.
		UnityEngine.Object.Destroy(gameObject);
		return list;
	}
}
