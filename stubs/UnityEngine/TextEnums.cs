// Stand-in for Unity's text enums.
namespace UnityEngine
{
	public enum FontStyle { BoldAndItalic }
}
