using System;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// After a training: the character and what the training did; closing it answers the callback.
    /// </summary>
    public class TrainingShowPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/TrainingShowPanel";

        public Text TextName;
        public Text TextMessage;

        private Action _closeCallback;

        public void Refresh(unitCharacter inCharacter, Enum inAction, Action inCloseCallback)
        {
            UIHelper.SetText(TextName, inCharacter.Name);
            // The key is "TrainingShowPanel_" plus the enum value's name, so each action value
            // needs its own localized message.
            UIHelper.SetText(TextMessage, LocalizeManager.Instance.GetMessage("TrainingShowPanel_" + inAction));
            // Kept until close, then handed to ClosePanel.
            _closeCallback = inCloseCallback;
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel(_closeCallback);
        }
    }
}
