/*
 * Adds short helpers for RectTransform size and position and for CanvasGroup fades. The getters
 * read rect, the size in the rect's own space. The setters go through SetSizeWithCurrentAnchors,
 * which adjusts sizeDelta so the size holds under the current anchors. The fades start DOTween
 * tweens on alpha and return at once without waiting for them to end.
 */
using DG.Tweening;
using UnityEngine;

namespace UGui
{
    public static class ComponentExtensions
    {
        public static float GetWidth(this RectTransform inRect)
        {
            return inRect.rect.width;
        }

        public static float GetHeight(this RectTransform inRect)
        {
            return inRect.rect.height;
        }

        public static Vector2 GetSize(this RectTransform inRect)
        {
            return inRect.rect.size;
        }

        public static void SetWidth(this RectTransform inRect, float inWidth)
        {
            inRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, inWidth);
        }

        public static void SetHeight(this RectTransform inRect, float inHeight)
        {
            inRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, inHeight);
        }

        public static void SetSize(this RectTransform inRect, Vector2 inSize)
        {
            // Each call changes only its own axis, so setting width before height gives the same
            // result as the reverse order.
            inRect.SetWidth(inSize.x);
            inRect.SetHeight(inSize.y);
        }

        /// <summary>
        /// Moves the pivot to inPosition in the parent's coordinates.
        /// </summary>
        public static void SetPositionOfPivot(this RectTransform inRect, Vector2 inPosition)
        {
            // Keeps z, so only x and y move; localPosition is where the pivot sits relative to the
            // parent.
            inRect.localPosition = new Vector3(inPosition.x, inPosition.y, inRect.localPosition.z);
        }

        public static void FadeIn(this CanvasGroup inGroup, float inDuration)
        {
            inGroup.DOFade(1f, inDuration);
        }

        public static void FadeOut(this CanvasGroup inGroup, float inDuration)
        {
            inGroup.DOFade(0f, inDuration);
        }
    }
}
