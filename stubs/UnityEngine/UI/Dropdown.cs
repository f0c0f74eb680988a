// Stand-in for Unity's UnityEngine.UI Dropdown: the chosen option. Its options are the editor's and none is set here, so the
// chosen one is the first, as Unity keeps it.
namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public int value { get { return 0; } }
	}
}
