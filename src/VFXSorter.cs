/*
 * Copies one sorting layer and order onto every Renderer under this object, inactive ones
 * included, once in Start.
 */
using UnityEngine;

/// <summary>
/// 特效的排序設定, 開始時套用到所有子 Renderer
/// </summary>
public class VFXSorter : MonoBehaviour
{
    public string sortingLayer = "Default";
    public int sortingOrder;

    void Start()
    {
        foreach (Renderer tRenderer in GetComponentsInChildren<Renderer>(true))
        {
            tRenderer.sortingLayerName = sortingLayer;
            tRenderer.sortingOrder = sortingOrder;
        }
    }
}
