/*
 * A page tab bound to one PageButtonData entry. Toggle switches between the clickable button and
 * the selected image, and dims the icon while the tab is off. When the data names an event lock,
 * the tab registers with the listener base. The inspector click handler is then parked behind
 * OnEventLockClicked, which shows the lock message while Locked is true. Once unlocked, it
 * restores and invokes the original handler.
 */
using UnityEngine;
using UnityEngine.UI;

using Util;
using ZalviMex;

namespace UGui
{
    public class PageButton : BaseEventListener
    {
        public Button ButtonPage;
        public Image ImagePage;
        public Image ImagePageIcon;
        public Text TextPage;
        public TextLocalize Localize;
        public Image HintImage;

        public PageButtonData Data { get; private set; }

        public bool IsOn { get; protected set; }

        public void Initial(PageButtonData inData)
        {
            Data = inData;
            // An EventId of 0 means no lock, and the button keeps its normal onClick.
            EventId = Data.EventId;

            ImagePageIcon.sprite = Data.SprtePage;

            SetTitle(Data.Title);
            Toggle(false);

            UIHelper.SetActive(HintImage, false);
            UIHelper.SetInteractable(ButtonPage, Data.DefaultEnable);

            if (EventId > 0)
            {
                DoRegist();
                OnEventRefreshed();

                // set event onclick.
                ButtonPage.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
                ButtonPage.onClick.RemoveAllListeners();
                ButtonPage.onClick.AddListener(OnEventLockClicked);
            }
        }

        public void OnEventLockClicked()
        {
            if (Locked)
            {
                ShowLockMessage();
                return;
            }

            // set event onclick.
            ButtonPage.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.EditorAndRuntime);
            ButtonPage.onClick.RemoveAllListeners();
            ButtonPage.onClick.Invoke();
        }

        public void SetTitle(string inTitleKey)
        {
            if (Localize == null)
            {
                return;
            }
            Localize.Key = inTitleKey;
            Localize.Refresh();
        }

        public void Toggle(bool inOnOff)
        {
            IsOn = inOnOff;
            // The selected tab hides its button so it cannot be clicked again; the icon drops to
            // half alpha while the tab is off.
            UIHelper.SetActive(ButtonPage, !inOnOff);
            UIHelper.SetActive(ImagePage, inOnOff);
            UIHelper.SetAlpha(ImagePageIcon, inOnOff ? 1.0f : 0.5f);
        }

        public void SetPageButtonHintActive(bool bActive)
        {
            UIHelper.SetActive(HintImage, bActive);
        }
    }
}
