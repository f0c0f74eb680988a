/*
 * Wrappers for setting and reading UI state that tolerate a missing target. Each setter checks its
 * target for null and otherwise does nothing. Each getter returns false or an empty string when
 * the target is missing. Several of them are extension methods, so they can also be called
 * straight on fields that may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Setters and getters for UI parts that do nothing on a missing part; called as UIHelper.X(part, ...) or part.X(...).
    /// </summary>
    public static class UIHelper
    {
        public static void SetActive(GameObject inObject, bool inActive)
        {
            if (inObject != null)
                inObject.SetActive(inActive);
        }

        public static void SetActive(this Component inComponent, bool inActive)
        {
            if (inComponent != null)
                inComponent.gameObject.SetActive(inActive);
        }

        public static bool GetActive(this GameObject inObject)
        {
            // Reads activeSelf, the object's own flag, so an object under an inactive parent can
            // still report true here.
            return inObject != null && inObject.activeSelf;
        }

        public static bool GetActive(this Component inComponent)
        {
            return inComponent != null && inComponent.gameObject.activeSelf;
        }

        public static void SetText(this Text inText, string inString)
        {
            if (inText != null)
                inText.text = inString;
        }

        public static string GetText(Text inText)
        {
            return inText != null ? inText.text : string.Empty;
        }

        public static void SetEnum(this EnumIcon inIcon, int inIndex)
        {
            if (inIcon != null)
                inIcon.SetImage(inIndex);
        }

        public static void SetEnum(this EnumColor inColor, int inIndex)
        {
            if (inColor != null)
                inColor.SetColor(inIndex);
        }

        public static void SetEnum(EnumText inText, int inIndex)
        {
            if (inText != null)
                inText.SetText(inIndex);
        }

        public static void SetEnum(EnumButtonSprites inSprites, int inIndex)
        {
            if (inSprites != null)
                inSprites.SetSprites(inIndex);
        }

        public static void SetInteractable(this Selectable inSelectable, bool inInteractable)
        {
            if (inSelectable != null)
                inSelectable.interactable = inInteractable;
        }

        public static void SetColor(this Graphic inGraphic, Color inColor)
        {
            if (inGraphic != null)
                inGraphic.color = inColor;
        }

        /// <summary>
        /// The alpha of the part's graphic.
        /// </summary>
        public static void SetAlpha(Component inComponent, float inAlpha)
        {
            // GetComponent only searches the same object for a Graphic such as a Text or Image; a
            // component without one is left alone.
            Graphic graphic = inComponent == null ? null : inComponent.GetComponent<Graphic>();
            // Only alpha changes, because r, g and b are copied from the current color: (1, 0.5,
            // 0, 1) with inAlpha 0.3 becomes (1, 0.5, 0, 0.3).
            if (graphic != null)
                graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, inAlpha);
        }

        public static void SetScale(Component inComponent, Vector3 inScale)
        {
            if (inComponent != null)
                inComponent.transform.localScale = inScale;
        }

        public static void SetEnable(this Behaviour inBehaviour, bool inEnable)
        {
            if (inBehaviour != null)
                inBehaviour.enabled = inEnable;
        }

        public static bool GetEnable(Behaviour inBehaviour)
        {
            return inBehaviour != null && inBehaviour.enabled;
        }

        public static void SetFillAmount(this Image inImage, float inAmount)
        {
            if (inImage != null)
                inImage.fillAmount = inAmount;
        }

        public static void SetSprite(Image inImage, Sprite inSprite)
        {
            if (inImage != null)
                inImage.sprite = inSprite;
        }

        public static void SetForceColor(TextColor inColor, bool inUseForceColor)
        {
            if (inColor != null)
                inColor.UseForceColor = inUseForceColor;
        }

        public static void SetForceColor(Text inText, bool inUseForceColor)
        {
            // Looks up TextColor on the Text's own object. When there is none, null reaches the
            // overload above, which then does nothing.
            if (inText != null)
                SetForceColor(inText.GetComponent<TextColor>(), inUseForceColor);
        }

        /// <summary>
        /// Puts the particles' renderers at inSortOrder on the canvas' sorting layer.
        /// </summary>
        public static void SetSort(ParticleSystem inParticle, Canvas inCanvas, int inSortOrder)
        {
            // inCanvas must be non-null. Only the particle is checked, while the canvas's object
            // layer and sorting layer name are read from it directly.
            if (inParticle != null)
                CanvasControl.ParticleRendererResort(inParticle.gameObject, inCanvas.gameObject.layer, inCanvas.sortingLayerName, inSortOrder);
        }

        public static void SetStar(StarUI inStar, int inCount)
        {
            if (inStar != null)
                inStar.SetStar(inCount);
        }

        public static void SetLevel(LevelUI inLevel, int inLevelNow, int inLevelMax)
        {
            if (inLevel != null)
                inLevel.Refresh(inLevelNow, inLevelMax);
        }

        /// <summary>
        /// 12345 as "12K" (or "12.3K" with inDecimal), 1234567 as "1M"; smaller numbers as they are.
        /// </summary>
        public static string NumberToShortString(int inNumber, bool inDecimal)
        {
            // Picks the largest unit the number reaches: millions from 1000000, thousands from
            // 1000, otherwise 1. With unit 1 the plain number is returned, and negative numbers
            // also take this path.
            int unit = inNumber >= 1000000 ? 1000000 : inNumber >= 1000 ? 1000 : 1;
            if (unit == 1)
                return inNumber.ToString();
            // With inDecimal, integer division by a tenth of the unit keeps one digit, truncated
            // rather than rounded: 12389 / 100 = 123, then / 10f = 12.3, giving "12.3K", and
            // 1250000 / 100000 = 12 gives "1.2M". Without it, 12389 / 1000 = 12 gives "12K".
            float value = inDecimal ? inNumber / (unit / 10) / 10f : inNumber / unit;
            // The float's default string has no trailing ".0", so 12000 with inDecimal gives 120 /
            // 10f = 12 and prints "12K".
            return value + (unit == 1000 ? "K" : "M");
        }
    }
}
