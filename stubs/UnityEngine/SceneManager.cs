// Stand-in for Unity's SceneManager: the build list, LoadScene and LoadSceneAsync (done at the frame's end), sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		public string name { get { return SceneManager.NameOf(m_Handle); } }
		public int buildIndex { get { return SceneManager.IndexOf(m_Handle); } }
	}

	public static class SceneManager
	{
		/// <summary>The build list, in the order that ManagerMain and NewBattleCache rely on.</summary>
		public static readonly string[] BuildList = { "tsSignIn", "tsMainGame", "tsMainEvent", "tsMainBattle", "EmptyScene" };

		static readonly Dictionary<int, int> s_Loaded = new Dictionary<int, int> { { 1, -1 } };
		static int s_NextHandle = 2;
		static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> s_Requests = new List<(int, LoadSceneMode, AsyncOperation)>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static string NameOf(int handle) { return handle == Engine.DontDestroyScene ? "DontDestroyOnLoad" : s_Loaded.TryGetValue(handle, out int i) && i >= 0 ? BuildList[i] : string.Empty; }
		internal static int IndexOf(int handle) { return s_Loaded.TryGetValue(handle, out int i) ? i : -1; }

		public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneHandle); }

		static int BuildIndex(string sceneName)
		{
			int index = Array.IndexOf(BuildList, sceneName);
			// An unknown name throws here, while Unity logs this error and loads nothing.
			if (index < 0)
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			return index;
		}
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(BuildIndex(sceneName), mode); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { s_Requests.Add((sceneBuildIndex, mode, null)); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(BuildIndex(sceneName), mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			s_Requests.Add((sceneBuildIndex, mode, op));
			return op;
		}

		internal static void LoadPending()
		{
			foreach (var request in s_Requests.ToArray())
			{
				s_Requests.Remove(request);
				Load(request.index, request.mode);
				request.op?.Complete();
			}
		}

		static void Load(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in Engine.AllRoots())
					if (root.m_DontDestroy && root.m_Scene != Engine.DontDestroyScene)
						root.SetScene(Engine.DontDestroyScene);
				foreach (int handle in s_Loaded.Keys.ToArray())
				{
					foreach (GameObject root in Engine.Roots(handle))
						Engine.DestroyNow(root);
					s_Loaded.Remove(handle);
				}
			}
			int newHandle = s_NextHandle++;
			s_Loaded[newHandle] = index;
			Engine.ActiveSceneHandle = newHandle;
			sceneLoaded?.Invoke(new Scene(newHandle), mode);
		}

		internal static void Reset()
		{
			s_Loaded.Clear();
			s_Loaded[1] = -1;
			s_NextHandle = 2;
			s_Requests.Clear();
			Engine.ActiveSceneHandle = 1;
		}
	}
}
