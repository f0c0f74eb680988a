/*
 * Wraps a panel's content in a MainBoardUI: Awake takes a MainBoardUI found among the children or
 * instantiates the prefab, moves PanelRoot under it, wires its page, close and title callbacks to
 * virtual hooks and passes InitialData to it. Start then marks the panel initialized and shows the
 * stored page. Subclasses extend it through OnAwake, OnStart, OnPageShow, OnTitleChanged and
 * OnPanelClose, and Close goes through OnPanelClose so an override can change how closing happens.
 */
using UnityEngine;
using UGui;

public class BaseZalviMexPanel : BaseUiPanel
{
    [Header("BaseZalviMexPanel")]
    public MainBoardUI  MainBoardUiPrefab;
    public GameObject   PanelRoot; 
    public MainBoardInitialData InitialData;

    public MainBoardUI MainBoardUi { get; protected set; }
    public int PageIndex { get; protected set; }
    public bool Initialized { get; protected set; }
    /// <summary>
    /// Start shows PageIndex only while this is true and clears it afterwards.
    /// </summary>
    protected bool NeedShowPage = true;

    private void Awake()
    {
        Initialized = false;
        LookupMainBoard();
    }

    private void LookupMainBoard()
    {
        MainBoardUi = GetComponentInChildren<MainBoardUI>();
        if (MainBoardUi == null)
        {
            if (MainBoardUiPrefab != null)
            {
                MainBoardUi = GameObject.Instantiate(MainBoardUiPrefab);
            }

            if (MainBoardUi == null)
            {
                Debug.LogError("MainBoardUI not found. Please set MainboardUiPrefab");
                // Returning here leaves the callbacks unwired and skips OnAwake; Start still runs
                // but skips SetPage.
                return;
            }

            MainBoardUi.transform.SetParent(transform, false);
            UIHelper.SetActive(MainBoardUi, true);
        }
        // Reached both for a child board and for a new instance, so the listener is added once per
        // Awake.
        MainBoardUi.ButtonTutorial.onClick.AddListener(OnButtonTutorialClicked);

        if (PanelRoot != null)
        {
            PanelRoot.transform.SetParent(MainBoardUi.transform, false);
        }

        MainBoardUi.OnPageChangedCallback = OnPageShow;
        MainBoardUi.OnPanelCloseCallback = OnPanelClose;
        MainBoardUi.OnTitleChangedCallback = OnTitleChanged;
        MainBoardUi.Initial(InitialData);

        OnAwake();
    }

    private void Start()
    {
        Initialized = true;

        if(NeedShowPage)
        {
            if (MainBoardUi != null)
            {
                MainBoardUi.SetPage(PageIndex);
            }

            OnPageShow(PageIndex);
            NeedShowPage = false;
        }

        OnStart();
    }

    public void Close()
    {
        OnPanelClose();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void DoPageInitial()
    {
    }

    protected virtual void OnTitleChanged(string inTitle)
    {
    
    }

    protected virtual void OnPageShow(int inPageIndex)
    {
        
    }

    protected virtual void OnButtonTutorialClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);

        // Uses the board's current page, so each page may have its own tutorial image; nothing
        // opens when that page has none.
        if (InitialData != null && InitialData.PageButtonData[MainBoardUi.CurrentPageIndex].TutorialImage)
        {
            var lTutorial = CanvasControl.Instance.ShowPanel<TutorialImagePanel>("UGuiPrefabs/TutorialImagePanel");
            lTutorial.Refresh(InitialData.PageButtonData[MainBoardUi.CurrentPageIndex].TutorialImage);
        }

        Debug.Log("BaseZalviMexPanel.OnButtonTutorialClicked");
    }

    protected virtual void OnPanelClose()
    {
        ClosePanel();
    }

    public void SetDefaultPage(int inPageIndex)
    {
        PageIndex = inPageIndex;

        // Before Start this only stores the index: SetDefaultPage(2) on a fresh panel makes Start
        // call SetPage(2) and OnPageShow(2).
        if (!Initialized)
        {
            return;
        }

        NeedShowPage = false;

        if (MainBoardUi != null)
        {
            MainBoardUi.SetPage(PageIndex);
        }

        OnPageShow(inPageIndex);
    }

    protected void SetPageButtons(System.Collections.Generic.List<bool> inEnables)
    {
        // A null or empty list shows every page button.
        if (inEnables == null || inEnables.Count == 0)
        {
            foreach (var item in MainBoardUi.PageButtons)
            {
                item.gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < inEnables.Count; i++)
            {
                // Flags past the button count are ignored, and buttons past the flag count keep
                // their state; hidden buttons are also toggled off.
                if (i < MainBoardUi.PageButtons.Count)
                {
                    MainBoardUi.PageButtons[i].gameObject.SetActive(inEnables[i]);
                    if (!inEnables[i])
                        MainBoardUi.PageButtons[i].Toggle(false);
                }
            }
        }

    }
}
