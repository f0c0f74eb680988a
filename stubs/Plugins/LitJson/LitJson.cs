// Stand-in for LitJson, whose namespace the game names, in some files as ObriVel.LitJson: it only names them, so the namespaces are all there is.
namespace ObriVel.LitJson
{
	static class Namespace { }
}

namespace LitJson
{
	static class Namespace { }
}
