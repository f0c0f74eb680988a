// Stand-in for LitJson, which the game holds under two renamed namespaces: it only names them, so the namespaces are all there is.
namespace ObriVel.LitJson
{
	static class Namespace { }
}

namespace UGuiLitJson
{
	static class Namespace { }
}
