// Stand-in for ProCamera2D: the game only names its namespace, so the namespace is all there is.
namespace Com.LuisPedroFonseca.ProCamera2D
{
	static class Namespace { }
}
