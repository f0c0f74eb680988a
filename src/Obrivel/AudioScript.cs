/*
 * Plays the AudioSource clip on its GameObject after an optional delay, then removes the object,
 * either returning it to ObjectPoolManager or destroying it. Awake caches the source and clip and
 * removes the object at once if either is missing. When a pooled object is re-enabled after its
 * first start, OnEnable replays it one frame later. The two smooth methods share the volume and
 * time fields and one fade coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Obrivel
{
	public class AudioScript : MonoBehaviour
	{
		private AudioSource mySource = null;
		private AudioClip myClip = null;

		private float myDelay = 0f;
		private bool IsAutoKill = true;
		private bool IsDestroyMe = false;
		private bool IsPoolObj = false;
		private bool IsStarted = false;

		private float StartVolume = 0f;
		private float TargetVolume = 0f;
		private float StartTime = 0f;
		private float TargetTime = 0f;

		private void OnDestroy()
		{
			this.mySource = null;
			this.myClip = null;
		}

		private void Awake()
		{
			this.mySource = GetComponent<AudioSource>();
			if (null == this.mySource)
			{
				DestroyMe();
				return;
			}

			this.myClip = this.mySource.clip;
			if (null == this.myClip)
			{
				Debug.LogWarning("Missing audio clip: " + this.gameObject.name);
				DestroyMe();
			}
		}

		private void OnEnable()
		{
			if (this.IsStarted)
			{
				StartCoroutine(RestartClip());
			}
		}

		private System.Collections.IEnumerator RestartClip()
		{
			yield return null;
			yield return StartCoroutine(Start());
		}

		private System.Collections.IEnumerator Start()
		{
			this.IsStarted = true;
			if (0f < myDelay)
			{
				yield return new UnityEngine.WaitForSeconds(myDelay);
			}

			// Settings from InitClip apply here because Start runs after the frame in which
			// InitClip is called.
			this.mySource.Play();

			if (!IsAutoKill)
				yield break;

			// Waits the clip length in scaled seconds before removal.
			yield return new UnityEngine.WaitForSeconds(this.myClip.length);
			DestroyMe();
		}

		public void InitClip(float inDelay, bool inAutoKill = true, bool inPoolObj = false, bool inMute = false, float inPitch = 1f)
		{
			this.myDelay = inDelay;
			this.IsAutoKill = inAutoKill;
			this.IsPoolObj = inPoolObj;
			this.mySource.mute = inMute;
			this.mySource.pitch = inPitch;
		}
		public void DestroyMe()
		{
			if (this.IsPoolObj)
			{
				ObjectPoolManager.DestroyPooled(this.gameObject);
			}
			else
			{
				Destroy(this.gameObject);
			}
		}
		public void DestroyMeSmoothly(float inDeadSec = 2f)
		{
			this.StartVolume = this.mySource.volume;
			this.TargetVolume = 0f;

			this.StartTime = 0f;
			this.TargetTime = inDeadSec;

			IsDestroyMe = true;

			StartCoroutine(ProcessUpdateVolume());
		}
		public void UpdateMeSmoothly(float inSec = 2f)
		{
			// Fades in from silence up to the source's current volume.
			this.StartVolume = 0f;

			this.TargetVolume = this.mySource.volume;

			this.StartTime = 0f;
			this.TargetTime = inSec;

			IsDestroyMe = false;

			StartCoroutine(ProcessUpdateVolume());
		}

		private System.Collections.IEnumerator ProcessUpdateVolume()
		{
			// Each step advances by deltaTime. With TargetTime 2 and 0.5 s elapsed, volume is a
			// quarter of the way to the target. A TargetTime of 0 skips the loop.
			while (StartTime < TargetTime)
			{
				StartTime += Time.deltaTime;
				// 볼륨 Lerp
				this.mySource.volume = Mathf.Lerp(this.StartVolume, this.TargetVolume, Mathf.InverseLerp(0f, this.TargetTime, this.StartTime));
				yield return new UnityEngine.WaitForFixedUpdate();
			}

			if (IsDestroyMe)
			{
				DestroyMe();
			}
		}
	}
}
