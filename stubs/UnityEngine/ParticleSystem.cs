// Stand-in for Unity's ParticleSystem (old API): it has no particles to show, so playing, stopping and simulating change nothing
// that the game reads; its duration is kept.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public void Play() { }
		public void Stop() { }
		public void Pause() { }
		public void Simulate(float t, bool withChildren, bool restart) { }
	}
}
