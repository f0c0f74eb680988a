// Stand-in for Unity's AudioClip and AudioSource: nothing sounds; a source keeps its clip and settings.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public void Play() { }
		public void Pause() { }
	}
}
