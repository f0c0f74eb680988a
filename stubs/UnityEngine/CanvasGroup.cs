// Stand-in for Unity's CanvasGroup: keeps its alpha.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
