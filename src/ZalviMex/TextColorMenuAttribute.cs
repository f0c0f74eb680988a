using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// Marks an int field as an index into ColorSetting's text colours (the inspector shows their names).
    /// </summary>
    public class TextColorMenuAttribute : PropertyAttribute
    {
        /// <summary>
        /// Stored exactly as passed. A null or empty label is not checked here.
        /// </summary>
        public readonly string Label;

        public TextColorMenuAttribute(string inLabel)
        {
            Label = inLabel;
        }
    }
}
