/*
 * Displays one guild flag as a shape and color pair, with a focus effect and an Index that its
 * owner uses to match selections.
 */
#region Include
using UGui;
using UnityEngine;
#endregion Include

namespace ZalviMex
{
    public class GuildFlagIcon : MonoBehaviour
    {
        public EnumIcon FlagIcon;
        public EnumColor FlagColor;
        public EnumColor OutlineColor;
        public GameObject FocusVfx;

        /// <summary>
        /// Set only through SetIndex; it stays 0 until that is called.
        /// </summary>
        public int Index { get; protected set; }
        public void Refresh(int inFlag, int inColor)
        {
            SetFlag(inFlag);
            SetColor(inColor);
        }

        public void SetFlag(int inFlag)
        {
            UIHelper.SetEnum(FlagIcon, inFlag);
        }

        /// <summary>
        /// Fill and outline get the same color index, so they always match.
        /// </summary>
        public void SetColor(int inColor)
        {
            UIHelper.SetEnum(FlagColor, inColor);
            UIHelper.SetEnum(OutlineColor, inColor);
        }

        public void SetFocus(bool inActive)
        {
            UIHelper.SetActive(FocusVfx, inActive);
        }

        public void SetIndex(int inIdx)
        {
            Index = inIdx;
        }
    }
}
