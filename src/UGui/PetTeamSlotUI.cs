/*
 * One pet team slot: it holds a character, shows that character's icon when occupied, and shows a
 * focus image. The focus state lives in the active state of ImageFocus, so reading Focus reflects
 * the image and not a field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class PetTeamSlotUI : MonoBehaviour
    {
        public Image ImageSlot;
        public CharacterIcon Icon;
        public Image ImageFocus;

        public int Index { get; set; }
        public unitCharacter Data { get; protected set; }

        public bool Focus
        {
            get { return UIHelper.GetActive(ImageFocus); }
            set { UIHelper.SetActive(ImageFocus, value); }
        }

        public void Refresh(unitCharacter inData)
        {
            Data = inData;

            // Null hides the icon without redrawing it.
            if (Data == null)
            {
                UIHelper.SetActive(Icon, false);
            }
            else
            {
                UIHelper.SetActive(Icon, true);
                Icon.Refresh(Data);
            }
        }
    }
}
