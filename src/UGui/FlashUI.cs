/*
 * Plays one of several flash effects picked by an enum value, which is cast to an index into a
 * list filled in the Inspector, so the list order must match the enum. For example, value 2
 * selects the third entry. A null list, or one with two entries or fewer, makes the call do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
    public class FlashUI : MonoBehaviour
    {
        /// <summary>
        /// 闪动项
        /// </summary>
        [System.Serializable]
        public class FlashUnit
        {
            /// <summary>
            /// 闪动控制
            /// </summary> 
            public UnityEngine.UI.Image FlashImage;

            /// <summary>
            /// 闪动动画
            /// </summary>
            public DG.Tweening.DOTweenAnimation Tweener;
        }

        /// <summary>
        /// 闪动列表
        /// </summary>
        public List<FlashUnit> FlashList;

        /// <summary>
        /// 闪动
        /// </summary>
        /// <param name="inType">闪动的类型</param>
        public void Flash(E_Flash inType)
        {
            // 闪动的序号
            int flashIndex = (int)inType;
            if (FlashList == null || FlashList.Count <= flashIndex)
            {
                return;
            }

            // The image is shown before the tween restarts, so the tween animates a visible image.
            UIHelper.SetActive(FlashList[flashIndex].FlashImage, true);
            if (FlashList[flashIndex].Tweener != null)
                FlashList[flashIndex].Tweener.DORestart(false);
        }
    }
}
