/*
 * Persistent main controller: the first instance registers itself as GameMain and survives scene
 * loads. It picks server addresses by the serialized server index, or uses the swap addresses once
 * IsUrlChanged is set. It stores login info in PlayerPrefs and refreshes server time, biscuits,
 * event lottery and notify counters from server calls. Scene changes run in two steps: ChangeScene
 * clears teleport, audio and panel state, then the LateChangeScene coroutine shows a loading
 * panel, swaps map bundles with a download progress bar, and loads the scene. Returning to sign-in
 * destroys this object and the asset bundle manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util;

public class ManagerMain : MonoBehaviour
{
	[SerializeField]
	private E_ServerIdx serverIndex;

	/// <summary>
	/// Indexed by ServerIndex, as are SocketServerIpList and SwapUrlEntryHttpPosition, so each
	/// needs an entry for every E_ServerIdx value in use.
	/// </summary>
	[SerializeField]
	public string[] ServerIpList;

	public string[] SocketServerIpList;

	public string[] SwapUrlEntryHttpPosition;

	public string SwapUrlServerIp;

	public string SwapUrlSocketIp;

	/// <summary>
	/// When true, GetServerIP and GetSocketServerIP return the swap addresses instead of the
	/// indexed lists.
	/// </summary>
	public bool IsUrlChanged;

	public string SwapUrlFileName = "Version.txt";

	public string OtherFolderName = "Other";

	public string PlayerID = string.Empty;

	public string Token = string.Empty;

	public bool GameStart;

	public static ManagerMain GameMain;

	public static bool IsReady;

	public static int ServerStatus;

	public static string ServerMessage = string.Empty;

	public string GameVersion;

	public static Text textGameVersion;

	public string AccountID = string.Empty;

	/// <summary>
	/// Indexed by E_Scene's numeric value, with index 0 empty, so this order must follow the enum.
	/// </summary>
	private string[] sceneName = new string[6] { string.Empty, "tsSignIn", "tsMainGame", "tsMainEvent", "tsMainBattle", "EmptyScene" };

	private unitTips _defaultTips;

	public Sprite TipIconImage;

	public Sprite TipBg;

	public string DefaultIcon = "C11001";

	private int mTipIdx;

	private int mTipCount = 3;

	private Sprite mSprite;

	private Texture mTexture;

	public int ServerIndex => (int)serverIndex;

	/// <summary>
	/// The option index is cast straight to E_ServerIdx, so the dropdown order must match the enum.
	/// </summary>
	public void SetServerIndex(Dropdown _drop)
	{
		serverIndex = (E_ServerIdx)_drop.value;
	}

	public string SwapUrlEntryIp => SwapUrlEntryHttpPosition[ServerIndex];

	public string GetServerIP
	{
		get
		{
			if (IsUrlChanged)
			{
				return SwapUrlServerIp;
			}
			return ServerIpList[ServerIndex];
		}
	}

	public string GetSocketServerIP
	{
		get
		{
			if (IsUrlChanged)
			{
				return SwapUrlSocketIp;
			}
			return SocketServerIpList[ServerIndex];
		}
	}

	public DateTime ServerTime { get; set; }

	public DateTime BiscuitTime
	{
		get
		{
			return ManagerSave.Player.PlayerBiscuitTime;
		}
		set
		{
			ManagerSave.Player.PlayerBiscuitTime = value;
		}
	}

	public string[] SceneName => sceneName;

	public string GetSceneName(E_Scene _scene)
	{
		return sceneName[(int)_scene];
	}

	/// <summary>
	/// Created on first read, which also sets mTexture from TipBg, so TipBack stays null until this
	/// has been read once. Every read advances the index: with mTipCount 3, the first read gives
	/// key System_DefaultLoadingTip_1, then _2, then _0. The same instance is returned each time.
	/// </summary>
	public unitTips DefaultTips
	{
		get
		{
			if (_defaultTips == null)
			{
				_defaultTips = new unitTips();
				_defaultTips.Info.TipIcon = DefaultIcon;
				_defaultTips.IconSprite = TipIconImage;
				mTexture = TipBg.texture;
			}
			mTipIdx = (mTipIdx + 1) % mTipCount;
			_defaultTips.Info.DefaultKey = "System_DefaultLoadingTip_" + mTipIdx;
			_defaultTips.Info.UseDefaultKey = true;
			return _defaultTips;
		}
	}

	private void Awake()
	{
		// Only the first instance registers and persists; a later instance leaves GameMain
		// unchanged. Resetting BiscuitTime writes the default value into ManagerSave.Player.
		if (!(GameMain != null))
		{
			GameMain = this;
			ServerTime = default(DateTime);
			BiscuitTime = default(DateTime);
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
	}

	private void Start()
	{
		AccountID = PlayerPrefs.GetString("accountName", string.Empty);
	}

	/// <summary>
	/// Packs PlayerID, Token and TeamIndex into JSON, converts it with
	/// valvatecCryptography.ObjectToBinary, and stores it under LInfo; LoadLInfo reverses these
	/// steps.
	/// </summary>
	public void SaveLInfo()
	{
		ManagerSave.GameSave.PlayerJosn = new JSONObject();
		ManagerSave.GameSave.PlayerJosn.AddField("PlayerID", GameMain.PlayerID);
		ManagerSave.GameSave.PlayerJosn.AddField("Token", GameMain.Token);
		ManagerSave.GameSave.PlayerJosn.AddField("TeamIndex", ManagerSave.Player.TeamIndex);
		string value = valvatecCryptography.ObjectToBinary(ManagerSave.GameSave.PlayerJosn.ToString());
		PlayerPrefs.SetString("LInfo", value);
	}

	public void LoadLInfo()
	{
		string @string = PlayerPrefs.GetString("LInfo", string.Empty);
		if (!string.IsNullOrEmpty(@string))
		{
			try
			{
				string s = valvatecCryptography.BinaryToObject(@string).ToString();
				ManagerSave.GameSave.PlayerJosn = new JSONObject(s);
				// PlayerID and Token are taken from storage only when still empty, so values set
				// before loading are kept; TeamIndex is always overwritten.
				if (string.IsNullOrEmpty(PlayerID))
				{
					PlayerID = ((!ManagerSave.GameSave.PlayerJosn.HasField("PlayerID")) ? string.Empty : ManagerSave.GameSave.PlayerJosn["PlayerID"].str);
				}
				if (string.IsNullOrEmpty(Token))
				{
					Token = ((!ManagerSave.GameSave.PlayerJosn.HasField("Token")) ? string.Empty : ManagerSave.GameSave.PlayerJosn["Token"].str);
				}
				ManagerSave.Player.TeamIndex = ManagerSave.GameSave.PlayerJosn["TeamIndex"].IntNum;
			}
			catch (Exception)
			{
				// Any failure to convert or parse returns here, which also skips the version label
				// update below.
				return;
			}
		}
		// Runs even when nothing was stored, appending the current ID to the static version label.
		if (textGameVersion != null)
		{
			textGameVersion.text = textGameVersion.text + "  ID: " + PlayerID;
		}
	}

	public DayOfWeek ServerDay => DateTimeHelper.DateTimeNow.DayOfWeek;

	/// <summary>
	/// A non-null reply updates server time both here and in DateTimeHelper, along with biscuit
	/// time and count. _function runs whether or not a reply arrived.
	/// </summary>
	public void CheckBicket(Action _function = null)
	{
		JSONObject jSONObject = new JSONObject();
		ManagerConnect.Info.DoCheckBiscuit(jSONObject, delegate(JSONObject _callback)
		{
			if (_callback != null)
			{
				DateTime dateTime = DateTimeHelper.GetDateTime(_callback.GetStrValue("server_time"));
				ServerTime = dateTime;
				DateTimeHelper.ServerTime = dateTime;
				BiscuitTime = DateTimeHelper.GetDateTime(_callback.GetStrValue("biscuit_time"));
				ManagerSave.Player.PlayerBiscuit = _callback.GetIntValue("biscuit");
			}
			if (_function != null)
			{
				_function();
			}
		});
	}

	public void ChangeEventScene(string inMap, Action<bool> inCallback = null)
	{
		// An empty map name reports failure at once without a server call.
		if (string.IsNullOrEmpty(inMap))
		{
			if (inCallback != null)
			{
				inCallback(obj: false);
			}
			return;
		}
		Debug.Log("ChangeEventScene Start SyncMapInfo inMap:" + inMap);
		ManagerConnect.SyncEnterMap.SyncMapInfo(inMap, delegate(bool inResult)
		{
			// Only a successful sync caches the map and starts the MainEvent scene change.
			// inCallback gets the result either way, and it runs while ChangeScene's coroutine has
			// only just started.
			if (inResult)
			{
				ManagerTempInfo.Temp.EventCache.Set(inMap);
				ManagerTempInfo.Temp.EventCache.FlagGot = true;
				ChangeScene(E_Scene.MainEvent);
			}
			if (inCallback != null)
			{
				inCallback(inResult);
			}
		});
	}

	public void ChangeScene(E_Scene _scene, string inMapName = "")
	{
		// These clean-up steps run in the calling frame, before the coroutine starts.
		Singleton<TeleportSingleton>.Instance.ClearTeleport();
		UIAudioHelper.Play(eAudioType.ChangeScene, 0f, 1f);
		Singleton<Obrivel.AudioSingleton>.Instance.BGMKill(2f);
		Singleton<Obrivel.AudioSingleton>.Instance.ClearAudioMap();
		CanvasControl.Instance.DoPanelCache();
		StartCoroutine(LateChangeScene(_scene, inMapName));
	}

	private IEnumerator LateChangeScene(E_Scene _scene, string inMapName = "")
	{
		Debug.Log("LateChanageScene:" + _scene);
		Debug.Log("LoadingPanel LeaveSceneParam");
		LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
		panel.Refresh(LoadingParam.LeaveSceneParam);
		yield return new WaitForEndOfFrame();
		// Waits for the loading panel's animation before unloading, so the old scene is covered
		// while its assets go away.
		yield return StartCoroutine(panel.ProcessWaitAnimatorFinished());
		Debug.Log("Loading Transition done");
		ManagerBundle.GameBundle.UnLoadMap(string.Empty);
		Resources.UnloadUnusedAssets();
		yield return new WaitForEndOfFrame();
		// An empty inMapName falls back to the cached event scenery name; if both are empty, no
		// map bundle is loaded.
		string loadMapName = (string.IsNullOrEmpty(inMapName) ? ManagerTempInfo.Temp.EventCache.SceneryName : inMapName);
		if (!string.IsNullOrEmpty(loadMapName))
		{
			panel.SetDescription(LocalizeManager.Instance.GetMessage("Loading_UnloadAsset"));
			panel.HideBar();
			yield return new WaitForEndOfFrame();
			ManagerBundle.GameBundle.LoadMap(loadMapName);
			yield return new WaitForEndOfFrame();
			List<string> mapList = AssetBundleManager.GetAllDownloadMap();
			// The progress bar appears only when LoadMap queued downloads. Its range is the number
			// of maps, so UpdateBar(mapList.Count) after the loop fills it.
			if (mapList.Count > 0)
			{
				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogTiming("Download", 30L, "Map", loadMapName);
				float startTime = Time.realtimeSinceStartup;
				panel.SetDescription(LocalizeManager.Instance.GetMessage("Loading_DownloadMap"));
				panel.ShowBar();
				panel.ReSetBar(mapList.Count, eLoadingPercent.Percent);
				yield return new WaitForEndOfFrame();
				do
				{
					panel.UpdateBar(AssetBundleManager.GetDownloadProgress(mapList));
					yield return new WaitForEndOfFrame();
				}
				while (!AssetBundleManager.IsAllDownloadDone());
				panel.UpdateBar(mapList.Count);
				float downloadTime = Time.realtimeSinceStartup - startTime;
				// Seconds are rounded up before integer division: 119.2 s gives 120 and then 2
				// minutes, while 30 s gives 0.
				int mins = Mathf.CeilToInt(downloadTime) / 60;
				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent("Download", "Map" + loadMapName, mins.ToString(), 0L);
			}
			panel.SetDescription(LocalizeManager.Instance.GetMessage("Loading_LoadScene"));
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("Loading Scene Aysnc to MapName: " + loadMapName);
		// Going back to sign-in destroys this persistent object and the asset bundle manager and
		// clears both ready flags, so the sign-in scene starts without them.
		if (_scene == E_Scene.SignIn && GameMain != null)
		{
			IsReady = false;
			UnityEngine.Object.Destroy(GameMain.gameObject);
			GameMain = null;
			AssetBundleManager assetBundleManager = AssetBundleManager.Instance;
			if (assetBundleManager != null)
			{
				UnityEngine.Object.Destroy(assetBundleManager.gameObject);
				AssetBundleManager.Instance = null;
			}
			ManagerData.IsReady = false;
		}
		// Loads the scene named by the E_Scene index; the coroutine ends without waiting for the
		// load.
		SceneManager.LoadSceneAsync(sceneName[(int)_scene]);
	}

	public unitTips GetRandomTip()
	{
		// Uses the cycling default tip when game data has no tips.
		if (ManagerData.GameData.GetTipCount <= 0)
		{
			return DefaultTips;
		}
		return ManagerData.GameData.GetLoadingTips;
	}

	public Sprite TipSprite
	{
		get
		{
			return mSprite;
		}
		set
		{
			mSprite = value;
		}
	}

	public Texture TipBack => mTexture;

	public void CheckMapEventLottery(Action _function = null)
	{
		// Reads the reply directly, updates server time, clears EventLotteryForceUpdate, sets the
		// next lottery time from re_time, and applies map_info when present.
		ManagerConnect.Info.GetEventLotteryAmount(delegate(JSONObject _callback)
		{
			DateTime dateTime = DateTimeHelper.GetDateTime(_callback.GetStrValue("server_time"));
			ServerTime = dateTime;
			DateTimeHelper.ServerTime = dateTime;
			ManagerSave.Player.EventLotteryForceUpdate = false;
			ManagerSave.Player.EventLotteryTime = DateTimeHelper.GetDateTime(_callback.GetStrValue("re_time"));
			if (_callback.HasField("map_info"))
			{
				ManagerSave.Player.UpdateMapInfo(_callback["map_info"]);
			}
			if (_function != null)
			{
				_function();
			}
		});
	}

	public void CheckNotifyTips(Action _function = null)
	{
		ManagerConnect.Info.DoCheckNotifyTips(delegate(JSONObject _callback)
		{
			// Copies each key and count pair in the reply's counter object into the player's
			// notify tip info.
			if (_callback.HasField("counter"))
			{
				for (int i = 0; i < _callback["counter"].Count; i++)
				{
					string text = _callback["counter"].keys[i];
					ManagerSave.Player.SetNotifyTipInfo(text, _callback["counter"][text].IntNum);
				}
			}
			if (_function != null)
			{
				_function();
			}
		});
	}

	public string GetCheckNewServerHttp
	{
		get
		{
			// Joins the entry URL for the current server index, the platform name, an underscore
			// and SwapUrlFileName; for example, entry E and platform P give E + P +
			// "_Version.txt".
			string text = SwapUrlEntryIp + Utility.GetPlatformName() + "_" + SwapUrlFileName;
			return text;
		}
	}
}
