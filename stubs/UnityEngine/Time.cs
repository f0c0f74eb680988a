// Stand-in for Unity's Time: fixed 1/60 s frames, so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// This follows the frame count only, unlike Unity's, which reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
			unscaledTime += Engine.FrameTime;
		}
		internal static void Reset()
		{
			time = unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
