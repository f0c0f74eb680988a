/*
 * Plays a skill transition. Refresh shows the skill name, loads the fighter's profile sprite
 * asynchronously, and once the sprite arrives, restarts every child DOTween animation. A coroutine
 * waits as long as the longest animation and then passes the fighter to the stored callback.
 * OnSkipClick can invoke that callback early.
 */
using System;
using System.Collections;
using DG.Tweening;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ActiveSkillPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SkillTransition";

        public Image CharacterFront;
        public Image CharacterBack;
        public Text TextSkillName;

        private Action<FighterCommander> mCallback;
        private FighterCommander mTempFighter;

        private void OnDestroy()
        {
            mCallback = null;     
            mTempFighter = null;
            tempCoroutine = null;
        }

        public void Refresh(FighterCommander inFighter, Action<FighterCommander> inCallback)
        {
            UIHelper.SetText(TextSkillName, inFighter.NowSkill.Name);
            mCallback = inCallback;
            mTempFighter = inFighter;

            ManagerBundle.GameBundle.GetSpriteAsync(inFighter.Sources.ProfilePic, E_BundleKind.Characters, (outSprite) => {
                if (outSprite != null) {
                    CharacterFront.sprite = outSprite;
                    CharacterBack.sprite = outSprite;
                }
                // Play runs even when no sprite was loaded, so the callback still fires and the
                // images keep their previous sprites.
                Play();
            });
        }

        private void Play()
        {
            float waitTime = 0f;
            DOTweenAnimation[] components = gameObject.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < components.Length; i++) {
                components[i].DORestart(false);
                // waitTime becomes the largest delay plus duration; animations of 0.2+0.5 and
                // 0+0.6 give 0.7 s.
                float duration = components[i].delay + components[i].duration;
                if (waitTime < duration) {
                    waitTime = duration;
                }
            }
            tempCoroutine = StartCoroutine(ProcessPlay(waitTime));
        }

        Coroutine tempCoroutine;

        private IEnumerator ProcessPlay(float waitTime)
        {
            // Uses real time, so Time.timeScale does not affect the wait.
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < (startTime + waitTime)) {
                yield return new WaitForEndOfFrame();
            }
            NotifyCallback();
        }

        private void NotifyCallback()
        {
            if (mCallback != null) {
                mCallback(mTempFighter);
                // Clearing the callback after the call makes it fire at most once, even if both
                // the skip and the timer reach this point.
                mCallback = null;
                mTempFighter = null;
            }
        }

        public void OnSkipClick()
        {
            if (tempCoroutine != null) {
                StopCoroutine(tempCoroutine);
            }
            NotifyCallback();
        }
    }
}
