// Stand-in for Unity UI Extensions' UI_ScrollRectOcclusion: nothing is drawn, so no item is ever out of sight and none is hidden or shown again.
namespace UnityEngine.UI.Extensions
{
	public class UI_ScrollRectOcclusion : MonoBehaviour
	{
		public void Init(bool resetPosition) { }
		public void EnableAllItems() { }
	}
}
