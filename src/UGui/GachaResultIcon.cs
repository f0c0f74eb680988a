/*
 * Controls one reward slot on the gacha result screen. Refresh loads the data and hides the icon
 * together with all three effects. Play then runs a coroutine that shows the spawn effect for
 * SpawnSec, reveals the icon and starts either the rare or the normal glow. Only one coroutine
 * runs at a time, because Refresh and Play both stop the previous one first.
 */
using System.Collections;
using UnityEngine;

namespace UGui
{
    public class GachaResultIcon : MonoBehaviour
    {
        //Ref & Prefab
        public GeneralIcon Icon;
        public ParticleSystem VfxNormalGlow;
        public ParticleSystem VfxRareGlow;
        public ParticleSystem VfxSpawn;

        //Inspector Set
        public float SpawnSec;
        /// <summary>
        /// Minimum star count at which the rare glow is used.
        /// </summary>
        public int RareStar;

        //Field
        private Coroutine _coroutine;

        //Public
        public void Refresh(OwnerKindData inData)
        {
            // Stops a pending play so it cannot reveal the icon after the new data is loaded.
            StopPlay();

            // Character fragments use the Gacha use case; every other kind uses Normal.
            Icon.UseCase = inData.Kind == E_OwnerKind.CharacterFragment ? GeneralIcon.EUseCase.Gacha : GeneralIcon.EUseCase.Normal;
            Icon.Refresh(inData);

            UIHelper.SetActive(Icon, false);
            UIHelper.SetActive(VfxNormalGlow, false);
            UIHelper.SetActive(VfxRareGlow, false);
            UIHelper.SetActive(VfxSpawn, false);
        }

        /// <summary>
        /// Sorts the particle effects against the parent canvas so they draw at the given order.
        /// </summary>
        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            UIHelper.SetSort(VfxNormalGlow, inParentCanvas, inSortOrder);
            UIHelper.SetSort(VfxRareGlow, inParentCanvas, inSortOrder);
            UIHelper.SetSort(VfxSpawn, inParentCanvas, inSortOrder);
        }

        public void Play()
        {
            StopPlay();
            _coroutine = StartCoroutine(ProcessPlay());
        }

        //Protected & Private

        protected void StopPlay()
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;
        }

        protected IEnumerator ProcessPlay()
        {
            UIAudioHelper.Play(eAudioType.Reward);

            UIHelper.SetActive(VfxSpawn, true);
            if (VfxSpawn != null)
                VfxSpawn.Play();

            yield return new WaitForSeconds(SpawnSec);

            // The spawn effect is paused and then hidden rather than left running.
            if (VfxSpawn != null)
                VfxSpawn.Pause();
            UIHelper.SetActive(VfxSpawn, false);

            UIHelper.SetActive(Icon, true);

            // For example, with RareStar 5 a 5-star icon is rare, and so is a 3-star icon whose
            // join type is Gold.
            var isRare = Icon.Star >= RareStar || Icon.JoinType == eJoinType.Gold;

            UIHelper.SetActive(VfxNormalGlow, !isRare);
            UIHelper.SetActive(VfxRareGlow, isRare);

            if (isRare)
            {
                if (VfxRareGlow != null)
                    VfxRareGlow.Play();
            }
            else
            {
                if (VfxNormalGlow != null)
                    VfxNormalGlow.Play();
            }
        }
    }
}
