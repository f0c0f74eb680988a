using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// The game's text colours by name (and index), and a colour for each property; the asset "ColorSetting" in Resources.
    /// </summary>
    public class ColorSetting : ScriptableObject
    {
        public List<string> TextColorNames = new List<string> { "TextWhite", "TextGreen", "TextRed", "TextPrice" };
        public List<Color> TextColors = new List<Color> { Color.white, Color.green, Color.red, Color.yellow };
        public List<Color> PropertyColors = new List<Color>();

        private static ColorSetting _instance;

        public static ColorSetting Instance
        {
            // Loaded on first use and cached. A missing asset leaves null, so Load is tried again
            // on every access.
            get { return _instance ?? (_instance = Resources.Load<ColorSetting>("ColorSetting")); }
        }

        public Color GetTextColor(int inIndex)
        {
            // Any index out of range gives white, including -1 from a name that is not in
            // TextColorNames.
            return inIndex >= 0 && inIndex < TextColors.Count ? TextColors[inIndex] : Color.white;
        }

        public Color GetTextColor(string inName)
        {
            return GetTextColor(TextColorNames.IndexOf(inName));
        }

        public Color GetPropertyColor(E_Property inProperty)
        {
            // List order must follow the E_Property values; a property without an entry gets
            // white.
            return (int)inProperty < PropertyColors.Count ? PropertyColors[(int)inProperty] : Color.white;
        }

        /// <summary>
        /// "RRGGBB", as rich text writes a colour.
        /// </summary>
        public static string ColorToHex(Color inColor)
        {
            // Alpha is dropped and each channel is scaled to 0..255 and rounded, e.g. (1, 0.5, 0)
            // gives "FF8000".
            return string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(inColor.r * 255), Mathf.RoundToInt(inColor.g * 255), Mathf.RoundToInt(inColor.b * 255));
        }
    }
}
