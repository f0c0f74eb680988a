// Stand-in for Unity's Application, Screen, SystemInfo and Caching; the start sets persistentDataPath.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		static string s_PersistentDataPath;

		/// <summary>
		/// Always reports LinuxPlayer, whatever the host is, while Unity reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }
		/// <summary>Where PlayerPrefs and saves go; the start sets it from --data.</summary>
		public static string persistentDataPath
		{
			get { return s_PersistentDataPath ?? (s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-data")); }
			// Unity offers this path read-only. This setter creates the folder and reloads
			// PlayerPrefs so that they follow the new path.
			set
			{
				s_PersistentDataPath = value;
				Directory.CreateDirectory(value);
				PlayerPrefs.Reload();
			}
		}
		public static event Action<string, string, LogType> logMessageReceived;
		internal static void RaiseLog(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }

		/// <summary>
		/// Only writes to the log, while Unity opens the URL.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		/// <summary>
		/// Only writes to the log, while Unity saves a screenshot file.
		/// </summary>
		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1334;
		public static int height { get; set; } = 750;
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	/// <summary>The asset bundle cache: a folder under the cache path.</summary>
	public static class Caching
	{
		static string Folder { get { return Path.Combine(Application.temporaryCachePath, "Bundles"); } }
		public static long spaceOccupied
		{
			get { return Directory.Exists(Folder) ? new DirectoryInfo(Folder).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0L; }
		}
		public static bool CleanCache()
		{
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			return true;
		}
	}
}
