// Stand-in for JsonFx: the game only names its namespace, so the namespace is all there is.
namespace JsonFx
{
	static class Namespace { }
}
