// Stand-in for SimpleJSON (JSONNode, not the SimpleJson plug-in): the game only names its namespace, so the namespace is all there is.
namespace SimpleJSON
{
	static class Namespace { }
}
