// Stand-in for the Facebook SDK (Facebook.Unity): it initialises; a login logs in one local user, whose id it makes once and
// keeps in the file FacebookUser under Application.persistentDataPath, so every later login is the same user; a share is not made.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult { }

	public interface ILoginResult : IResult { }

	public interface IShareResult : IResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class FB
	{
		class Result : ILoginResult, IShareResult { }

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}
		public static void ActivateApp() { }
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string file = Path.Combine(Application.persistentDataPath, "FacebookUser");
			if (!File.Exists(file))
				File.WriteAllText(file, System.Random.Shared.NextInt64(100000000000000, 1000000000000000).ToString());
			AccessToken.CurrentAccessToken = new AccessToken { UserId = File.ReadAllText(file), Permissions = permissions ?? new List<string>() };
			callback?.Invoke(new Result());
		}
		public static void ShareLink(System.Uri contentURL = null, string contentTitle = "", string contentDescription = "", System.Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			callback?.Invoke(new Result());
		}
	}
}
