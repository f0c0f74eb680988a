// Stand-in for BestHTTP: its callbacks run on Unity's main thread. Work done on background tasks posts them here, and an
// object kept across scenes runs them in its Update, inside the frames.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
	class MainThread : MonoBehaviour
	{
		static readonly ConcurrentQueue<Action> s_Queue = new ConcurrentQueue<Action>();
		static MainThread s_Instance;

		/// <summary>Called on the main thread before any work starts, so that a pump exists.</summary>
		public static void Ensure()
		{
			if (s_Instance != null)
				return;
			var go = new GameObject("BestHTTP");
			s_Instance = go.AddComponent<MainThread>();
			DontDestroyOnLoad(go);
		}

		public static void Post(Action action) { s_Queue.Enqueue(action); }

		void Update()
		{
			while (s_Queue.TryDequeue(out Action action))
			{
				try { action(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
