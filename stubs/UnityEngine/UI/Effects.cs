// Stand-in for Unity's UnityEngine.UI Outline, RectMask2D, CanvasScaler and GraphicRaycaster: they keep their settings and draw
// nothing; no pointer reaches a raycaster here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Outline : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class RectMask2D : UIBehaviour { }

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	public class GraphicRaycaster : UIBehaviour { }
}
