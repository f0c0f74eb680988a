/*
 * Shows a hint marker for an event. It sets the marker's icon variant, resizes the image to its
 * sprite's native size, and stores the event's position.
 */
using UnityEngine.UI;
using UnityEngine;
using enums;

namespace UGui
{
    public class GeneralEventHintInfo : BaseChildComponent
    {
        public EnumIcon EventHintKindImage;        

        public Vector3 EventObjectPos;        

        public void RefreshGeneralEventHintInfo(int tmpEventHintKind, Vector3 pos)
        {
            UIHelper.SetEnum(EventHintKindImage, tmpEventHintKind);
            // Resizing after the variant swap makes markers with different sprites keep their own
            // proportions.
            EventHintKindImage.MyImage.SetNativeSize();
            EventObjectPos = pos;
        }
    }
}
