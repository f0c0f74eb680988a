/*
 * Flashes an image by driving a material's _FlashAmount from an animation curve over Duration
 * seconds, then restoring the starting value. Start gives the image its own copy of
 * ImageMaterialPrefab and records that value. Run sets the flash colour and restarts the
 * ProcessFlash coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    [ExecuteInEditMode]
    public class ImageFlash : MonoBehaviour
    {
        public Image ImageTarget;

        public AnimationCurve Curve;

        public Color FlashColor;

        public float Duration;

        protected Coroutine FlashCoroutine;

        public Material ImageMaterialPrefab;

        protected float DefaultValue;

        public Material ImageMaterial { get; protected set; }

        private void Start()
        {
            if (ImageMaterialPrefab != null)
            {
                // A separate Material instance keeps flashes from changing the prefab asset or
                // other images that share it.
                ImageMaterial = new Material(ImageMaterialPrefab);
            }
            if (ImageTarget != null)
            {
                ImageTarget.material = ImageMaterial;
            }
            if (ImageMaterial != null)
            {
                DefaultValue = ImageMaterial.GetFloat("_FlashAmount");
            }
        }

        public void Run()
        {
            if (FlashCoroutine != null)
            {
                StopCoroutine(FlashCoroutine);
            }

            if (ImageTarget == null || ImageMaterial == null)
            {
                return;
            }

            ImageMaterial.SetColor("_FlashColor", FlashColor);
            FlashCoroutine = StartCoroutine(ProcessFlash());
        }

        private IEnumerator ProcessFlash()
        {
            float startTime = Time.time;
            float elapsedSec = Time.time - startTime;
            while (elapsedSec < Duration)
            {
                // Normalised time runs from 0 to just under 1; with Duration 0.5 and 0.25 seconds
                // elapsed, the curve is read at 0.5. If Duration is zero or less, the loop is
                // skipped and only the default is restored.
                float timeSacle = elapsedSec / Duration;
                float value = Mathf.Clamp(Curve.Evaluate(timeSacle), 0, 1);
                ImageMaterial.SetFloat("_FlashAmount", value);

                yield return new WaitForEndOfFrame();

                elapsedSec = Time.time - startTime;
            }
            ImageMaterial.SetFloat("_FlashAmount", DefaultValue);
        }
    }
}
