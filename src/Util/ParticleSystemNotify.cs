/*
 * Plays the attached particle system and passes its duration and OnFinished to the TimerManager's
 * StartTimer. OnFinished applies the chosen end action, then calls the caller's callback once.
 */
using System;
using UnityEngine;

namespace Util
{
    public class ParticleSystemNotify : MonoBehaviour
    {
        public enum EParticleFinshedAction
        {
            None,
            Deactive,
            Destroy,
        }
        public EParticleFinshedAction FinshedAction;
        private Action<ParticleSystemNotify> _finished;
        private ParticleSystem _particleSystem;
        public ParticleSystem Target
        {
            // Looks up the ParticleSystem on this GameObject on first use and caches it.
            get { return _particleSystem ?? (_particleSystem = gameObject.GetComponent<ParticleSystem>()); }
        }

        public void Play(Action<ParticleSystemNotify> inFinished = null)
        {
            // Replaces any callback from an earlier Play, even with null.
            _finished = inFinished;

            Target.Play();
            FrameworkManager.GetFramework<TimerManager>().StartTimer(Target.duration, OnFinished);
        }

        protected void OnFinished()
        {
            switch (FinshedAction)
            {
                case EParticleFinshedAction.Deactive:
                    gameObject.SetActive(false);
                    break;
                case EParticleFinshedAction.Destroy:
                    Destroy(gameObject);
                    break;
                default:
                    break;
            }
            if (_finished != null)
            {
                _finished.Invoke(this);
                // Cleared after the call so a later OnFinished does not repeat it.
                _finished = null;
            }
        }
    }
}
