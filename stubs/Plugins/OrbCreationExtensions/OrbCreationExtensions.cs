// Stand-in for Orb Creation's extensions: the game only names their namespace, so the namespace is all there is.
namespace OrbCreationExtensions
{
	static class Namespace { }
}
