// Stand-in for NGUI's input side (UICamera, UIButton, UIButtonScale, UIEventTrigger, UIInput, UIGrid, UIPlayTween): state kept, messages answered.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Touch, Controller }
	/// <summary>The camera of the last touch: none, as no touch reaches NGUI here.</summary>
	public static Camera currentCamera;
	public static ControlScheme currentScheme = ControlScheme.Touch;
}

public class UIButton : MonoBehaviour
{
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
	protected Vector3 mScale;
	protected bool mStarted;
	protected bool _IsClick;

	protected void Start()
	{
		mStarted = true;
		if (tweenTarget == null)
			tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	void OnClick() { EventDelegate.Execute(onClick); }
}

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public List<Transform> GetChildList() { return transform.Cast<Transform>().ToList(); }
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(cellWidth * i, 0f, 0f);
	}
}

public class UIPlayTween : MonoBehaviour
{
	public bool resetOnPlay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	UITweener[] m_Playing;

	/// <summary>Plays the tweeners on this object and its children; onFinished follows once all have finished.</summary>
	public void Play(bool forward)
	{
		m_Playing = GetComponentsInChildren<UITweener>(true);
		foreach (UITweener t in m_Playing)
		{
			t.Play(forward);
			if (resetOnPlay)
				t.ResetToBeginning();
		}
	}
	void Update()
	{
		if (m_Playing == null || m_Playing.Any(t => t != null && t.enabled))
			return;
		m_Playing = null;
		EventDelegate.Execute(onFinished);
	}
}
