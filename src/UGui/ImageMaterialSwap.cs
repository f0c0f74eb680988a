/*
 * Puts SwapMaterial on every image in TargetImages while this component is enabled and clears
 * their material on disable; because of ExecuteInEditMode, this also happens in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    [ExecuteInEditMode]
    public class ImageMaterialSwap : MonoBehaviour
    {
        public Material SwapMaterial;

        public List<Image> TargetImages;


        private void OnEnable()
        {
            foreach (var image in TargetImages)
            {
                image.material = SwapMaterial;
            }
        }

        private void OnDisable()
        {
            foreach (var image in TargetImages)
            {
                image.material = null;
            }
        }
    }
}
