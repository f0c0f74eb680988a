/*
 * Shows one tutorial sprite in a closable panel: the caller hands the sprite to Refresh, and the
 * close button plays the cancel sound and then closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// A page's tutorial picture.
    /// </summary>
    public class TutorialImagePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/TutorialImagePanel";

        public Image ImageTutorial;

        public void Refresh(Sprite inSprite)
        {
            UIHelper.SetSprite(ImageTutorial, inSprite);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
    }
}
