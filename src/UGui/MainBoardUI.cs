/*
 * Builds a board of page buttons from serializable data and switches pages when one is clicked.
 * MainBoardInitialData is cleaned by CheckData, then each PageButton is named and set up from its
 * entry. A click turns the clicked button on and the others off, stores the target index and
 * starts the page change. The handlers that set the title and report the page through
 * OnPageChangedCallback run at once when there is no animator. With an animator, ProcessChangePage
 * only plays the clip and never calls those handlers itself. SetPage jumps straight to a page
 * without a click or the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;
using ZalviMex.NetworkData;

namespace UGui
{
    /// <summary>
    /// Page button data.
    /// </summary>
    [Serializable]
    public class PageButtonData
    {
        /// <summary>
        /// The title.
        /// </summary>
        public string Title;

        /// <summary>
        /// The page sprite.
        /// </summary>
        public Sprite SprtePage;

        /// <summary>
        /// The show tutorial button.
        /// </summary>
        public bool ShowTutorialButton;

        /// <summary>
        /// The tutorial image.
        /// </summary>
        public Sprite TutorialImage;

        /// <summary>
        /// The default enable.
        /// </summary>
        public bool DefaultEnable = true;

        public string UnlockEventLocker = string.Empty;
        /// <summary>
        /// A locker name that is empty or null gives 0; otherwise the id comes from
        /// EventLockerTableData by name.
        /// </summary>
        public int EventId { get { return string.IsNullOrEmpty(UnlockEventLocker) ? 0 : EventLockerTableData.GetEventId(UnlockEventLocker); } }
    }

    [Serializable]
    public class MainBoardInitialData
    {
        public List<PageButtonData> PageButtonData;
        public string TitleKey;
        public float ButtonSpace = 40.0f;

        public MainBoardInitialData()
        {
        }

        /// <summary>
        /// Replaces a null list with an empty one and removes null entries, so [a, null, b] becomes
        /// [a, b].
        /// </summary>
        public void CheckData()
        {
            if (PageButtonData == null)
            {
                PageButtonData = new List<PageButtonData>();
            }

            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = PageButtonData.Count - 1; i >= 0; --i)
            {
                var _data = PageButtonData[i];
                if (_data == null)
                {
                    PageButtonData.RemoveAt(i);
                }
            }
        }
    }

    public class MainBoardUI : MonoBehaviour
    {
        public Image ImageBase;
        public Image ImageOutline;
        public Image ImagePageChange;
        public Text TextTitle;
        public TextLocalize TitleLocalize;

        public Animator AniamtorChanagePage;
        public PageButton PageButtonPrefab;
        public GridLayoutGroup PageButtonRoot;
        public Button ButtonTutorial;
        public Action<int> OnPageChangedCallback;
        public Action OnPanelCloseCallback;
        public Action<string> OnTitleChangedCallback;
        public int CurrentPageIndex;

        /// <summary>
        /// Page waiting to be shown after a click; ShowPage and SetPage reset it to -1, but it
        /// starts at 0.
        /// </summary>
        int _toPageIndex;
        string _newTitle;
        string _pageButtonName = string.Empty;

        public List<PageButton> PageButtons { get; protected set; }


        public int PageButtonCount
        {
            get { return PageButtons == null ? 0 : PageButtons.Count; }
        }

        public bool PageUseable
        {
            get { return PageButtonCount > 0; }
        }

        void Awake()
        {
            // Cached so each button can be named "<prefab name>_<index>".
            _pageButtonName = PageButtonPrefab.name;

            if (AniamtorChanagePage != null)
            {
                // Kept off so the animator runs only during ProcessChangePage, which turns it off
                // again afterwards.
                AniamtorChanagePage.enabled = false;
            }
        }

        public void Initial(MainBoardInitialData inInitialData)
        {
            InitalPageButtons(inInitialData);

            TitleLocalize.Key = inInitialData.TitleKey;
            TitleLocalize.Refresh();

            PageButtonRoot.spacing = new Vector2(0.0f, inInitialData.ButtonSpace);
        }

        public void InitalPageButtons(MainBoardInitialData inInitialData)
        {
            inInitialData.CheckData();
            int iCount = inInitialData.PageButtonData.Count;
            // The loop indexes PageButtons up to iCount, so the returned list needs at least that
            // many buttons.
            PageButtons = PageButtonRoot.gameObject.GetComponentsInChildren<PageButton>(PageButtonPrefab, iCount);
            for (int i = 0; i < iCount; ++i)
            {
                PageButton _button = PageButtons[i];
                PageButtonData _data = inInitialData.PageButtonData[i];
                _button.name = _pageButtonName + "_" + i;
                _button.Initial(_data);
            }

            // The tutorial button stays hidden until the user clicks a page whose data sets
            // ShowTutorialButton.
            UIHelper.SetActive(ButtonTutorial, false);
        }

        public void DoChangePage(string inNewTitle)
        {
            if (AniamtorChanagePage != null)
            {
                StartCoroutine(ProcessChangePage(inNewTitle));
            }
            else
            {
                // Without an animator the three steps run at once in this order: set the title,
                // show the waiting page, finish.
                _newTitle = inNewTitle;
                OnChagnePageTitleFadeEvent();
                OnChangePageShakeFinished();
                OnChangePageFinished();
            }
        }

        IEnumerator ProcessChangePage(string inNewTitle)
        {
            AniamtorChanagePage.enabled = true;
            _newTitle = inNewTitle;
            AniamtorChanagePage.Play("ChangePage");
            yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(AniamtorChanagePage));
            AniamtorChanagePage.enabled = false;
        }

        public void OnChagnePageTitleFadeEvent()
        {
            SetTitle(_newTitle);
            if (OnTitleChangedCallback != null)
            {
                // The callback receives the text on screen, not the localization key.
                OnTitleChangedCallback(UIHelper.GetText(TextTitle));
            }
        }

        public void OnChangePageShakeFinished()
        {
            // Skipped when no page is waiting; FindIndex gives -1 for a button that is not in
            // PageButtons.
            if (_toPageIndex >= 0)
            {
                ShowPage(_toPageIndex);
            }
        }


        public void OnChangePageFinished()
        {
        }

        public void OnPageButtonClicked(PageButton inButton)
        {
            // A click on the page already shown does nothing, with no sound and no page change.
            if (inButton.IsOn)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);
            _toPageIndex = PageButtonToIndex(inButton);
            UIHelper.SetActive(ButtonTutorial, inButton.Data.ShowTutorialButton);
            // Only the clicked button starts the page change; all the others are turned off.
            foreach (var _button in PageButtons)
            {
                if (_button == inButton)
                {
                    _button.Toggle(true);
                    DoChangePage(_button.Data.Title);
                }
                else
                {
                    _button.Toggle(false);
                }
            }
        }

        int PageButtonToIndex(PageButton inButton)
        {
            return PageButtons.FindIndex(x => x == inButton);
        }

        public void ShowPage(int inPageIndex)
        {
            _toPageIndex = -1;
            CurrentPageIndex = inPageIndex;
            if (OnPageChangedCallback != null)
            {
                OnPageChangedCallback(inPageIndex);
            }
        }

        /// <summary>
        /// Switches without animation and without OnPageChangedCallback; an index outside the list
        /// leaves every button off.
        /// </summary>
        public void SetPage(int inPageIndex)
        {
            _toPageIndex = -1;
            CurrentPageIndex = inPageIndex;
            for (var i = 0; i < PageButtons.Count; i++)
            {
                PageButton _button = PageButtons[i];
                if (i == inPageIndex)
                {
                    _button.Toggle(true);
                    SetTitle(_button.Data.Title);
                    if (OnTitleChangedCallback != null)
                    {
                        OnTitleChangedCallback(UIHelper.GetText(TextTitle));
                    }
                }
                else
                {
                    _button.Toggle(false);
                }
            }
        }

        public void SetTitle(string inTitleKey)
        {
            // Does nothing when no TitleLocalize is set.
            if (TitleLocalize == null)
            {
                return;
            }
            TitleLocalize.Key = inTitleKey;
            TitleLocalize.Refresh();
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            if (OnPanelCloseCallback != null)
            {
                OnPanelCloseCallback();
            }
        }
    }
}
