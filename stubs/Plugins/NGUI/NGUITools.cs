// Stand-in for NGUI's NGUITools and EventDelegate: adding and destroying children, and callbacks set on components.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AddChild parents the new object, resets its local transform and copies the parent's layer;
/// EventDelegate binds a named method once.
/// </summary>
public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		Attach(parent, go);
		return go;
	}
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}
	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null)
			return;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
	}
	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj is GameObject go)
			go.transform.SetParent(null);
		UnityEngine.Object.Destroy(obj);
	}
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback m_Callback;
	public EventDelegate(MonoBehaviour target, string methodName) { m_Callback = (Callback)Delegate.CreateDelegate(typeof(Callback), target, methodName); }

	public void Execute() { m_Callback?.Invoke(); }
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
			d.Execute();
	}
}
