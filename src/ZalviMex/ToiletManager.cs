/*
 * Plays a UI effect in which a set of character avatars fade in, then follow a curved path while
 * shrinking and spinning. Awake gathers the path points and avatar sprites from the ToiletPath and
 * ToiletAvatar children, and Start hides and resets them. Play resets them again, loads each
 * avatar's sprite, shows the avatars, starts the tweens and returns the total effect length.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

namespace ZalviMex
{
    public class ToiletManager : MonoBehaviour
    {
        /// <summary>
        /// Character ids assigned to avatar slots by index. SetupAvatarAsset reads one id per
        /// avatar sprite, so there must be at least as many ids as sprites.
        /// </summary>
        public int[] MyAvatarID = { 10008, 10015, 13001, 12001, 13004, 14010, 12012 };
        // Parent of "ToiletAvatar" & "ToiletPathAvatar"
        public UIWidget MyWidget;
        // Object of "ToiletAvatar"
        public GameObject MyAvatarObj;
        // Child : all of "ToiletPathAvatar" Objects
        public Vector3[] MyToiletPath;
        // Child : all of "ToiletAvatar" Objects
        public Transform[] MyToiletAvatar;
        // Items' Component : UI2DSprite
        private UI2DSprite[] MyAvatarSprite;
        /// <summary>
        /// Length of each avatar's path tween; the scale tween uses the same length after a delay
        /// of one third of it.
        /// </summary>
        public float duration = 3f;
        /// <summary>
        /// Time the whole widget takes to fade in before any avatar moves.
        /// </summary>
        public float alphaTime = 0.2f;
        private float totalDuration;

        void OnDestroy()
        {
            MyWidget = null;
            MyAvatarObj = null;
        }

        void Awake()
        {
            MyWidget = GetComponent<UIWidget>();
            if (MyWidget == null)
            {
                Debug.LogError("ToiletManager initialize failed, could not find UIWidget.");
            }

            // ToiletPath Position
            Transform pathParent = transform.FindChild("ToiletPath");
            // Path points are world positions read once here, in child order, so moving the
            // children later does not change the path.
            int pathTotal = pathParent.childCount;
            MyToiletPath = new Vector3[pathTotal];
            for (int i = 0; i < pathTotal; i++)
            {
                MyToiletPath[i] = pathParent.GetChild(i).transform.position;
            }

            // ToiletAvatar(Icon) Position
            Transform avatarParent = transform.FindChild("ToiletAvatar");
            MyAvatarObj = avatarParent.gameObject;
            // The order of the sprites here decides which id each slot gets in SetupAvatarAsset.
            MyAvatarSprite = avatarParent.GetComponentsInChildren<UI2DSprite>();
            int avatarTotal = MyAvatarSprite.Length;
            MyToiletAvatar = new Transform[avatarTotal];
            for (int i = 0; i < avatarTotal; i++)
            {
                MyToiletAvatar[i] = MyAvatarSprite[i].transform;
            }
        }

        void Start()
        {
            ShowAvatarObject(false);

            Reset();
        }

        /// <summary>
        /// Reset position, rotation, scale.
        /// </summary>
        private void Reset()
        {
            // cacheAvatarList : set position zero,  rotation zero, size one
            foreach (Transform tran in MyToiletAvatar)
            {
                tran.localPosition = Vector3.zero;
                tran.localRotation = Quaternion.identity;
                tran.localScale = Vector3.one;
            }
            // An alpha of zero hides everything until ExecuteToiletEffect fades the widget in.
            MyWidget.alpha = 0f;

            // total number of seconds = (tween to small) + (tween position)
            totalDuration = duration + duration / 3f;
        }

        /// <summary>
        /// Play toilet effect.
        /// </summary>
        /// <returns>Total duration</returns>
        public float Play()
        {
            Reset();

            SetupAvatarAsset();
            ShowAvatarObject(true);

            StartCoroutine(ExecuteToiletEffect());

            // The returned length does not include alphaTime or the staggered path delays.
            return totalDuration;
        }

        /// <summary>
        /// Show or hide avatars.
        /// </summary>
        public void ShowAvatarObject(bool bShow)
        {
            if (MyAvatarObj == null)
            {
                return;
            }

            MyAvatarObj.SetActive(bShow);
        }

        /// <summary>
        /// Execute effects, show and tween path.
        /// </summary>
        private IEnumerator ExecuteToiletEffect()
        {
            TweenAlpha.Begin(this.gameObject, alphaTime, 1f);
            yield return new WaitForSeconds(alphaTime);

            float delay = 0f;
            foreach (Transform tran in MyToiletAvatar)
            {
                // Each avatar's path starts a random 0.05 to 0.2 seconds later than the one before
                // it, while its scale and rotation tweens start without that delay.
                tran.DOPath(MyToiletPath, duration, PathType.CatmullRom, PathMode.Sidescroller2D).SetEase(Ease.InQuad).SetDelay(delay).SetAutoKill();
                tran.DOScale(0f, duration).SetEase(Ease.InQuad).SetDelay(duration / 3f).SetAutoKill();
                // 1800 degrees is five full turns; FastBeyond360 keeps every turn instead of
                // taking the shortest rotation.
                tran.DOBlendableRotateBy(new Vector3(0f, 0f, 1800f), totalDuration, RotateMode.FastBeyond360).SetEase(Ease.InQuad).SetAutoKill();

                delay += UnityEngine.Random.Range(0.05f, 0.2f);
            }

            yield return null;
        }

        /// <summary>
        /// Load the avatar sprites into the avatar slots.
        /// </summary>
        private void SetupAvatarAsset()
        {
            for (int i = 0; i < MyToiletAvatar.Length; i++)
            {
                // Slot i gets the character id at index i, passed as text.
                ManagerBundle.GameBundle.GetSpriteAsync(MyAvatarID[i].ToString(), E_BundleKind.Characters, MyAvatarSprite[i], true);
            }
        }

    }
}
