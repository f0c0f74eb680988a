/*
 * Loads audio prefabs from Resources under AudioPrefab/ and music prefabs under MusicPrefab/,
 * spawns them, and attaches an AudioScript that plays and later removes them. Mute flags are
 * persisted in PlayerPrefs, copied into fields in Awake, and kept in step by SetAudioMuted and
 * SetBgmMuted. A single BGM object is tracked in MyBGM, and starting a new one fades out the
 * previous one. PlayPool rate-limits each prefab name through AudioCreateMap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obrivel
{
	public class AudioSingleton : Singleton<AudioSingleton>
	{
		public static readonly string AudioAssetPath = "AudioPrefab/";
		public static readonly string MusicAssetPath = "MusicPrefab/";

		public static readonly string DefaultSymbol = "DefaultMusic";

		public const string	KeyBgmMuted = "BgmMuted";
		public const string KeyAudioMuted = "AudioMuted";

		public AudioScript MyBGM = null;

		public string DefaultBGM = null;

		/// <summary>
		/// Maps a prefab name to the realtimeSinceStartup of its last accepted pooled spawn.
		/// </summary>
		protected Dictionary<string, float> AudioCreateMap = new Dictionary<string, float>();

		private bool bAudioMuted = false;
		private bool bBgmMuted = false;
		private bool bInitState = false;
		public static float CreateLimitTime = 0.1f;

		protected AudioSingleton()
		{
		}

		private void Awake()
		{
			bBgmMuted = IsBgmMuted;
			bAudioMuted = IsAudioMuted;
		}

		#region Persistent Property
		public bool IsAudioMuted
		{
			get
			{
				// Stored as 1 or 0. Any positive value counts as muted, and a missing key means
				// unmuted.
				return PlayerPrefs.GetInt(KeyAudioMuted, 0) > 0;
			}
			set
			{
				PlayerPrefs.SetInt(KeyAudioMuted, value ? 1 : 0);
			}
		}

		public bool IsBgmMuted
		{
			get
			{
				return PlayerPrefs.GetInt(KeyBgmMuted, 0) > 0;
			}
			set
			{
				PlayerPrefs.SetInt(KeyBgmMuted, value ? 1 : 0);
			}
		}
		#endregion

		/// <param name="inPath"> Audio Asset Path</param>
		/// <param name="inDelay"> Spawn 후 재생 지연 시간</param>
		public void Play(string inPath, float inDelay = 0f, float inPitch = 1f)
		{
			if (this.bAudioMuted)
				return;

			GameObject plainObj = Resources.Load<GameObject>(AudioAssetPath + inPath);

			if (null == plainObj)
			{
				UnityEngine.Debug.LogWarning("AudioSingleton Play() path not found:\n" + inPath);
				return;
			}
			Play(plainObj, inDelay, inPitch);
		}

		/// <summary>
		/// Does not check mute itself. It passes bAudioMuted as the mute flag and uses auto-kill
		/// without pooling.
		/// </summary>
		public void Play(GameObject inObj, float inDelay = 0f, float inPitch = 1f)
		{
			GameObject myNewObj = Instantiate(inObj) as GameObject;
			if (myNewObj == null)
			{
				return;
			}

			AudioScript myScript = myNewObj.AddComponent<AudioScript>();
			if (myScript == null)
			{
				return;
			}
			myScript.InitClip(inDelay, true, false, bAudioMuted, inPitch);
		}

		/// <summary>
		/// 풀링 시스템 적용된 버전
		/// </summary>
		public void PlayPool(string inPath, float inDelay = 0f, float inPitch = 1f)
		{
			if (this.bAudioMuted)
				return;

			GameObject plainObj = Resources.Load<GameObject>(AudioAssetPath + inPath);

			if (null == plainObj)
			{
				UnityEngine.Debug.LogWarning("AudioSingleton PlayPool() path not found:\n" + inPath);
				return;
			}
			PlayPool(plainObj, inDelay, inPitch);
		}

		public void PlayPool(GameObject inObj, float inDelay = 0f, float inPitch = 1f)
		{
			if (this.bAudioMuted)
				return;

			// A null prefab or a repeat within CreateLimitTime seconds spawns nothing.
			if (inObj == null || !CheckCreateTime(inObj.name))
				return;

			GameObject myNewObj = ObjectPoolManager.CreatePooled(inObj, Vector3.zero, Quaternion.identity);
			if (myNewObj == null)
			{
				return;
			}

			// Pooled objects keep their AudioScript, so it is reused when present.
			AudioScript myScript = myNewObj.GetComponent<AudioScript>();
			if (myScript == null)
			{
				myScript = myNewObj.AddComponent<AudioScript>();
			}
			// The mute argument here is bInitState, set through SetInitState, not bAudioMuted.
			myScript.InitClip(inDelay, true, true, bInitState, inPitch);
		}

		/// <summary>
		/// BGM 재생
		/// </summary>
		/// <param name="bDefault">true 일 경우 default bgm 으로 지정된다. Lobby 에서 전투 씬 나갈 경우 default bgm 재생</param>
		public void PlayBGM(string inPath, bool bDefault = false, bool bLoop = true, float inTime = 2f)
		{
			// DefaultSymbol redirects to the stored DefaultBGM. The requested loop and fade time
			// are not forwarded, so defaults apply.
			if (AudioSingleton.DefaultSymbol == inPath)
			{
				PlayBGM(this.DefaultBGM);
				return;
			}
			var audio = Resources.Load<GameObject>(AudioSingleton.MusicAssetPath + inPath);
			if (null == audio)
			{
				UnityEngine.Debug.LogWarning("AudioSingleton PlayBGM() path not found:\n" + inPath);
				return;
			}
			if (bDefault)
			{
				// This compares the current clip's name with inPath. On a match the default BGM
				// keeps playing; otherwise inPath becomes the new default.
				if (null != MyBGM && MyBGM.GetComponent<AudioSource>().clip.name == inPath)
				{
					return;
				}
				else
				{
					this.DefaultBGM = inPath;
				}
			}
			PlayBGM(audio, bDefault, bLoop, inTime);
		}
		public void PlayBGM(GameObject inObj, bool bDefault = false, bool bLoop = true, float inTime = 2f)
		{
			if (inObj == null)
			{
				return;
			}

			// The old BGM fades out over the same time the new one fades in.
			BGMKill(inTime);

			GameObject myNewBGM = Instantiate(inObj, Vector3.zero, Quaternion.identity) as GameObject;
			if (null == myNewBGM)
			{
				Debug.LogWarning("AudioSingleton PlayBGM spawn failed by given obj: ", inObj);
				return;
			}

			var audioSource = myNewBGM.GetComponent<AudioSource>();
			if (audioSource != null)
			{
				audioSource.mute = bBgmMuted;
				audioSource.loop = bLoop;
			}
			else
			{
				// A prefab without an AudioSource is discarded, leaving MyBGM null after BGMKill.
				Destroy(myNewBGM);
				return;
			}

			MyBGM = myNewBGM.AddComponent<AudioScript>();
			// Auto-kill is off, so the BGM keeps playing until BGMKill. UpdateMeSmoothly then
			// fades it in to the prefab's volume.
			MyBGM.InitClip(0, false, false, bBgmMuted);
			MyBGM.UpdateMeSmoothly(inTime);

		}

		public bool IsSameBgm(string inBgm)
		{
			// Matches on the instance name, which Instantiate suffixes with "(Clone)". For
			// example, "Lobby" matches "Lobby(Clone)".
			if (null != MyBGM && MyBGM.name == inBgm + "(Clone)") return true;

			return false;
		}

		public void SetAudioMuted(bool inMuted)
		{
			bAudioMuted = inMuted;
			IsAudioMuted = inMuted;
		}

		public void SetBgmMuted(bool inMuted)
		{
			bBgmMuted = inMuted;
			IsBgmMuted = inMuted;
			if (inMuted) BGMPause();
			else BGMPlay();
		}

		public void BGMPause()
		{
			if (null == this.MyBGM)
				return;

			AudioSource source = this.MyBGM.GetComponent<AudioSource>();
			if (source != null)
				source.Pause();
		}

		public void BGMPlay()
		{
			if (null == this.MyBGM)
				return;

			AudioSource source = this.MyBGM.GetComponent<AudioSource>();
			if (source != null)
			{
				source.Play();
				source.mute = bBgmMuted;
			}
		}

		/// <summary>
		/// 어떤 BGM을 나가면 KillBGM이 알아서 부른다.
		/// </summary>
		public void BGMKill(float inTime = 2f)
		{
			if (null != MyBGM)
				MyBGM.DestroyMeSmoothly(inTime);

			// MyBGM is cleared at once while the old object finishes fading and removes itself.
			MyBGM = null;
		}

		public void SetInitState(bool bInit)
		{
			bInitState = bInit;
		}

		bool CheckCreateTime(string inName)
		{
			if (!AudioCreateMap.ContainsKey(inName))
			{
				AudioCreateMap.Add(inName, Time.realtimeSinceStartup);
				return true;
			}

			// If the last spawn was at 10.00 with a limit of 0.1, only calls after 10.1 pass.
			// Rejected calls leave the stored time unchanged.
			if (AudioCreateMap[inName] + CreateLimitTime < Time.realtimeSinceStartup)
			{
				AudioCreateMap[inName] = Time.realtimeSinceStartup;
				return true;
			}

			return false;
		}

		public void ClearAudioMap()
		{
			if (AudioCreateMap != null)
				AudioCreateMap.Clear();
		}
	}
}
