/*
 * Advances the particle system by unscaled time each frame, so the effect keeps playing even when
 * timeScale is paused.
 */
using UnityEngine;

namespace ZalviMex {
	[RequireComponent (typeof(ParticleSystem))]
	public class ParticleAutoSimulate : MonoBehaviour
	{
		private ParticleSystem MyVfx;
		
		void OnDestroy(){
			MyVfx = null;
		}
		
		void Awake ()
		{
			MyVfx = GetComponent<ParticleSystem>();
		}
		
		void Update ()
		{
			MyVfx.Simulate(Time.unscaledDeltaTime,true,false);
		}
	} // ParticleAutoSimulate
} // ZalviMex
