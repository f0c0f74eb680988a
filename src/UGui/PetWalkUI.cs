/*
 * Shows the walk button's state from the saved player interactive data. When walking is allowed,
 * the button is enabled and the icon shows; otherwise a countdown timer replaces the icon. Refresh
 * starts that countdown and passes RefreshCount to the timer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PetWalkUI : MonoBehaviour
    {
        public Button ButtonFeed;
        public Image ImageIcon;
        public Text TextWalkCount;
        public TimerUI TimerUi;

        public unitCharacter Data { get; protected set; }

        #region Methods
        public void Refresh()
        {
            RefreshCount();

            unitInteractiveData InteractiveData = ManagerSave.Player.InteractiveData;

            bool IsWalkable = InteractiveData.Walkable;

            if (!IsWalkable)
            {
                // With walks left and a cooldown running, the timer counts to WalkCdTime;
                // otherwise it counts to ResetTime.
                TimerUi.SetCountdownDateTime(InteractiveData.WalkCount > 0 && InteractiveData.LeftWalkCd > 0 ?
                            InteractiveData.WalkCdTime : InteractiveData.ResetTime, RefreshCount);
            }
        }

        private void RefreshCount()
        {
            unitInteractiveData InteractiveData = ManagerSave.Player.InteractiveData;

            bool IsWalkable = InteractiveData.Walkable;

            ButtonFeed.interactable = IsWalkable;
            TextWalkCount.text = InteractiveData.WalkCount.ToString();

            TimerUi.gameObject.SetActive(!IsWalkable);
            ImageIcon.gameObject.SetActive(IsWalkable);
        }
        #endregion
    }
}
