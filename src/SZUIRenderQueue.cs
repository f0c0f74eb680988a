using UnityEngine;

/// <summary>
/// The queue is also set in the editor, every frame.
/// </summary>
[ExecuteInEditMode]
public class SZUIRenderQueue : MonoBehaviour {

	public bool runOnlyOnce;
	public int renderQueue = 3000;
	
	// Use this for initialization
	void Start () {
		Update();
	}
	
	// Update is called once per frame
	void Update () {
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().sharedMaterial != null) {
			// This changes the shared material, so every renderer using it is affected.
			GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueue;
		}
		
		// In the editor, runOnlyOnce is ignored.
		if (runOnlyOnce && Application.isPlaying) {
			enabled = false;
		}
	}
}
