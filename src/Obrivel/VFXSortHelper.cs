/*
 * Applies one sorting layer name, sorting order and GameObject layer to every Renderer under this
 * object, inactive children included, re-scanning the hierarchy on each call.
 */
using UnityEngine;

namespace Obrivel
{
    /// <summary>
    /// 讓特效的所有 Renderer 排在指定的圖層與順序 (跟隨角色或 UI 面板)
    /// </summary>
    public class VFXSortHelper : MonoBehaviour
    {
        public void UpdateSortingLayer(string inLayerName, int inOrder, int inLayer)
        {
            foreach (Renderer tRenderer in GetComponentsInChildren<Renderer>(true))
            {
                tRenderer.sortingLayerName = inLayerName;
                tRenderer.sortingOrder = inOrder;
                tRenderer.gameObject.layer = inLayer;
            }
        }
    }
}
