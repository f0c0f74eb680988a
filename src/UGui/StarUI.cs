/*
 * Shows a star rating by turning on the first inStar images in ImageStars and hiding the rest.
 */
#region Namespaces

using DG.Tweening;
using OrbCreationExtensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UGui
{
    public class StarUI : MonoBehaviour
    {
        #region Public Fields

        public List<Image> ImageStars;

        #endregion Public Fields

        #region Public Methods

        public void SetStar(int inStar)
        {
            if (null == ImageStars || ImageStars.Count == 0)
            {
                return;
            }

            for (int i = 0; i < ImageStars.Count; ++i)
            {
                // With 5 images and inStar 3, images 0 to 2 show and images 3 and 4 hide; 0 or
                // less hides all of them, and a value above the count shows all of them.
                UIHelper.SetActive(ImageStars[i], i < inStar);
            }
        }

        #endregion Public Methods
    }
}
