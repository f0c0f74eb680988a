// Stand-in for Full Inspector: the game only names its namespace, so the namespace is all there is.
namespace FullInspector
{
	static class Namespace { }
}
