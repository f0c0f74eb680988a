/*
 * Shows only the image whose list index equals the feature's enum value and hides all the others;
 * null entries are skipped, and a value outside the list hides every image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

public class FeatureIcon : MonoBehaviour
{
    public List<Image> Icons;

    public void Refresh(E_Feature inFeature)
    {
        int _index = (int)inFeature;

        for (int i = 0; i < Icons.Count; i++)
        {
            if (Icons[i] == null)
                continue;

            Icons[i].gameObject.SetActive(i == _index);
        }
    }
}
