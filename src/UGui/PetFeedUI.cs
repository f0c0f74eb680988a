/*
 * Feed button widget driven by the player's saved interaction data. When feeding is available it
 * shows the icon and enables the button. Otherwise it hides the icon and shows a countdown to the
 * reset time, handing RefreshCount to the timer as its callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PetFeedUI : MonoBehaviour
    {
        public Button ButtonFeed;
        public Image ImageIcon;
        public Text TextFeedCount;
        public TimerUI TimerUi;

        private bool UseBlackColor;

        public unitCharacter Data { get; protected set; }

        public void Refresh(bool inBlackColor = false)
        {
            UseBlackColor = inBlackColor;
            RefreshCount();

            unitInteractiveData data = ManagerSave.Player.InteractiveData;
            bool feedable = data.Feedable;
            // The countdown is armed only from Refresh. RefreshCount itself never arms a timer, so
            // passing it as the callback cannot start a new countdown.
            if(!feedable) TimerUi.SetCountdownDateTime(data.ResetTime, RefreshCount);
        }

        private void RefreshCount()
        {
            unitInteractiveData data = ManagerSave.Player.InteractiveData;
            bool feedable = data.Feedable;
            ButtonFeed.interactable = feedable;
            TextFeedCount.text = data.FeedCount.ToString();
            // The timer and the icon are shown exclusively: exactly one of them is active at a
            // time.
            TimerUi.gameObject.SetActive(!feedable);
            ImageIcon.gameObject.SetActive(feedable);
            // Tint and alpha are adjusted only while feedable. Black mode uses the disabled color
            // and a half-alpha icon but leaves the button clickable.
            if(feedable)
            {
                UIHelper.SetColor(ButtonFeed.image, UseBlackColor ? ButtonFeed.colors.disabledColor : ButtonFeed.colors.normalColor);
                UIHelper.SetAlpha(ImageIcon, !UseBlackColor ? 1F : 0.5F);
            }
        }
    }
}
