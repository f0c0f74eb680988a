/*
 * Plays the first ParticleSystem found on this object or its children as soon as the object
 * starts, waits for that system's duration (one second if none is found), then hands the object
 * back to ObjectPoolManager.DestroyPooled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Obrivel
{
    public class PlayVfxObject : MonoBehaviour
    {
        private ParticleSystem MyParticle;

        private float duration = 1f;

        private void Awake()
        {
            MyParticle = GetComponentInChildren<ParticleSystem>();
            if (MyParticle != null)
            {
                duration = MyParticle.duration;
            }
        }

        private IEnumerator Start()
        {
            if (MyParticle != null)
            {
                MyParticle.Play();
            }

            // WaitForSeconds reads duration once, when Start builds it.
            yield return new WaitForSeconds(duration);
            DestroyMe();
        }

        private void DestroyMe()
        {
            ObjectPoolManager.DestroyPooled(gameObject);
        }

        /// <summary>
        /// Takes effect only if called after Awake, which overwrites duration, and before Start
        /// reaches the wait above.
        /// </summary>
        public void SetLifeTime(float inTime)
        {
            duration = inTime;
        }
    }
}
