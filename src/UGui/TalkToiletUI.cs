/*
 * Plays a one-shot effect in which a set of avatar images fades in, then each one travels along a
 * curved path, shrinking and spinning, with random staggered starts. Awake caches the path points
 * from ToiletPath's children and the images under ToiletAvatar. Start hides and resets them. Play
 * resets the effect, starts loading the avatar sprites, shows the object, starts the coroutine and
 * returns an estimate of the effect's length in seconds.
 */
using UnityEngine;
using DG.Tweening;
using Util;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using System;

namespace UGui
{
	public class TalkToiletUI : MonoBehaviour 
	{
		/// <summary>
		/// SetupAvatarAsset reads this by image position, so it needs at least as many entries as
		/// there are Images under ToiletAvatar.
		/// </summary>
		public int[] MyAvatarID = new int[]{12012,13001,11001,14010 ,13004,12001,10001};

		public GameObject MyAvatarObj;
		public RectTransform ToiletPath;
        public Transform ToiletAvatar;
        public Vector3[] MyToiletPath;
		public Transform[] MyToiletAvatar;
        public float duration = 3f;
        public float alphaTime = 0.5f;
		float totalDuration;
        Image[] MyAvatarSprite;

		void OnDestroy()
		{
            MyAvatarObj = null;
        }

        void Awake()
        {
            // GetComponentsInChildren includes ToiletPath's own transform, so the first path point
            // is ToiletPath's own position. All points are world positions.
            Transform[] paths = ToiletPath.GetComponentsInChildren<Transform>();
            int len = paths.Length;
            MyToiletPath = new Vector3[len];
            for (int i = 0; i < len; i++)
            {
                Vector3 pos = paths[i].position;
                MyToiletPath[i] = pos;
            }

            MyAvatarObj = ToiletAvatar.gameObject;

            MyAvatarSprite = ToiletAvatar.GetComponentsInChildren<Image>();

            int avatarNum = MyAvatarSprite.Length;
            MyToiletAvatar = new Transform[avatarNum];
            for (int i = 0; i < avatarNum; i++)
            {
                // Each transform's entry matches its image's index in MyAvatarSprite.
                MyToiletAvatar[i] = MyAvatarSprite[i].transform;
            }
        }

		void Start () 
		{
            ShowAvatarObject(false);
            Reset();
        }

        private void Reset()
        {
            foreach (Transform t in MyToiletAvatar)
            {
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
            }

            // A zero-duration fade makes every avatar invisible at once.
            SetAvatarAlpha(0,0);

            // With the default duration of 3 this gives 3 + 1 + 1 = 5 seconds. That covers the
            // scale tween, which starts a third of duration late and then runs for duration, plus
            // one extra second.
            totalDuration = duration + duration / 3 + 1;

        }

        public float Play()
		{
            Reset();
            SetupAvatarAsset();
            ShowAvatarObject(true);
            StartCoroutine (ExecuteToiletEffect ());
            return totalDuration;
		}

        public void ShowAvatarObject(bool bShow)
        {
            UIHelper.SetActive(MyAvatarObj,bShow);
        }

        void SetAvatarAlpha(float alpha, float duration)
        {
            foreach (Image m in MyAvatarSprite)
            {
                m.DOFade(alpha, duration).SetAutoKill(true).SetEase(Ease.OutSine);
            }
        }

        IEnumerator ExecuteToiletEffect()
        {

            // The movement waits until the fade-in has had alphaTime to finish.
            SetAvatarAlpha(1,alphaTime);

            yield return new WaitForSeconds(alphaTime);

            float delay = 0;
            foreach (Transform t in MyToiletAvatar)
            {
                // Catmull-Rom curve through the cached points, with 2D side-scroller orientation
                // and 10 samples per segment.
                t.DOPath(MyToiletPath, duration, PathType.CatmullRom, PathMode.Sidescroller2D,10).SetDelay(delay).SetAutoKill(true).SetEase(Ease.InQuad);
                // Shrinking starts a third of duration after the move, so with duration 3 it ends
                // one second after the path does.
                t.DOScale(0, duration).SetDelay(delay + duration / 3).SetAutoKill(true).SetEase(Ease.InQuad);
                // Rotates by 1800 degrees, which is five full turns, over the whole totalDuration.
                t.DOBlendableRotateBy(new Vector3(0, 0, 10 * 180), totalDuration, RotateMode.FastBeyond360).SetDelay(delay).SetAutoKill(true).SetEase(Ease.InQuad);
                // Each next avatar starts 0.05 to 0.2 seconds after the previous one.
                delay += UnityEngine.Random.Range(0.05f, 0.2f);
            }
            // Waits only for the accumulated start delay; the tweens keep running after the
            // coroutine ends.
            yield return new WaitForSeconds(delay);
        }

        void SetupAvatarAsset()
        {
            for (int i = 0; i < MyToiletAvatar.Length ; i++)
            {
                UIHelper.SetEnable(MyAvatarSprite[i],true);
                // Each image's sprite is requested by its ID string from the character bundle and
                // is filled in asynchronously.
                ManagerBundle.GameBundle.GetSpriteAsync(MyAvatarID[i].ToString(), E_BundleKind.Characters, MyAvatarSprite[i],true);
            }
        }
    }
}
