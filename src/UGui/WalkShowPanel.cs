using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// After a walk: the pet and what the walk brought; closing it answers the callback.
    /// </summary>
    public class WalkShowPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/WalkShowPanel";

        public Text TextName;
        public Text TextReward;

        private Action _closeCallback;

        public void Refresh(PetInBase inPet, List<string> inRewards, Action inCloseCallback)
        {
            UIHelper.SetText(TextName, inPet.Character.Name);
            UIHelper.SetText(TextReward, string.Join("\n", inRewards));
            // The callback is only stored here and runs when the panel closes, so a second Refresh
            // replaces the one given earlier.
            _closeCallback = inCloseCallback;
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            // Closing passes the stored callback on; without a prior Refresh it is null.
            ClosePanel(_closeCallback);
        }
    }
}
