// Stand-in for Dark Tonic's Master Audio: the game only names its namespace, so the namespace is all there is.
namespace DarkTonic.MasterAudio
{
	static class Namespace { }
}
