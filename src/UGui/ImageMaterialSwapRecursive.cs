/*
 * Setting Active swaps SwapMaterial onto a set of images or clears their material, applied on
 * every assignment even when the value does not change. With AutoIncludes, the set is every Image
 * on this object and below, inactive ones included, minus Excludes. Otherwise it is exactly
 * Includes, and Excludes is ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ImageMaterialSwapRecursive : MonoBehaviour
    {
        public Material SwapMaterial;

        public bool AutoIncludes;
        public List<Image> Includes;
        public List<Image> Excludes;

        private bool _active;


        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                if (_active)
                {
                    SwapOn();
                }
                else
                {
                    SwapOff();
                }
            }
        }

        private void SwapOn()
        {
            Image[] images;
            if (AutoIncludes)
            {
                images = gameObject.GetComponentsInChildren<Image>(true);
            }
            else
            {
                images = Includes.ToArray();
            }

            for (int i = 0; i < images.Length; i++)
            {
                Image image = images[i];

                if (AutoIncludes && Excludes.Count > 0 && Excludes.Contains(image))
                {
                    continue;
                }

                image.material = SwapMaterial;
            }
        }

        private void SwapOff()
        {
            // The set is gathered again at call time, so images added or removed since SwapOn are
            // treated by their current membership.
            Image[] images = AutoIncludes ? gameObject.GetComponentsInChildren<Image>(true) : Includes.ToArray();
            foreach (var image in images)
            {
                if (AutoIncludes && Excludes.Count > 0 && Excludes.Contains(image))
                {
                    continue;
                }

                image.material = null;
            }
        }
    }
}
