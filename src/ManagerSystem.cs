/*
 * Keeps the first instance to wake as static manager, then at Start applies the frame-rate target
 * and keeps the screen awake.
 */
using UnityEngine;

public class ManagerSystem : MonoBehaviour {
	public int targetFrameRate = 60;
	public bool UseDebugGUIMenu = true;
	
	public static ManagerSystem manager = null;
	void Awake() {
		Init();
	}
	
	void Init() {
		if (manager != null)
			return;

		manager = this;
	}
	
	// Use this for initialization
	void Start () {
		Application.targetFrameRate = targetFrameRate;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
