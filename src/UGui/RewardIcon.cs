/*
 * Shows one reward item with an optional particle effect. Refresh hides both parts and loads the
 * item data. Play either reveals the icon at once (skip) or plays the particles and starts two
 * timers: one reveals the icon after ShowItemDelay and the other hides the particles after the
 * effect's duration. MaxWaitTime tells callers how long that unskipped sequence lasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class RewardIcon : MonoBehaviour
    {
        public GeneralIcon Icon;
        public ParticleSystem ParticleShow;
        public float ShowItemDelay;

        /// <summary>
        /// The longer of the two timers. With ShowItemDelay 0.5 and a 1.2 second effect this is
        /// 1.2.
        /// </summary>
        public float MaxWaitTime
        {
            get { return Mathf.Max(ShowItemDelay, ParticleShow.duration); }
        }

        public void Reset()
        {
            UIHelper.SetActive(Icon, false);
            UIHelper.SetActive(ParticleShow, false);
        }

        public void Refresh(OwnerKindData inData, Canvas inPanelCanvas)
        {
            UIHelper.SetActive(Icon, false);
            UIHelper.SetActive(ParticleShow.gameObject, false);

            CanvasControl.ParticleRendererResort(ParticleShow.gameObject, inPanelCanvas, 1);

            Icon.Refresh(inData);
        }

        public void Play(bool inSkip = false)
        {
            UIAudioHelper.Play(eAudioType.Reward);

            if (inSkip == true)
            {
                UIHelper.SetActive(Icon, true);
                UIHelper.SetActive(ParticleShow, false);
            }
            else
            {
                UIHelper.SetActive(ParticleShow, true);
                ParticleShow.Play();

                Util.FrameworkManager.GetFramework<Util.TimerManager>().StartTimer(ShowItemDelay, () =>
                {
                    UIHelper.SetActive(Icon, true);
                });

                Util.FrameworkManager.GetFramework<Util.TimerManager>().StartTimer(ParticleShow.duration, () =>
                {
                    UIHelper.SetActive(ParticleShow, false);
                });
            }
        }
    }
}
