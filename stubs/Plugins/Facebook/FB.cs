// Stand-in for the Facebook SDK (Facebook.Unity): it initialises, and every login is cancelled, so no one is logged in; a share is cancelled too.
using System.Collections.Generic;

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
		public static AccessToken CurrentAccessToken { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		class CancelledResult : ILoginResult, IShareResult { }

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
			callback?.Invoke(new CancelledResult());
		}
		public static void ShareLink(System.Uri contentURL = null, string contentTitle = "", string contentDescription = "", System.Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			callback?.Invoke(new CancelledResult());
		}
	}
}
