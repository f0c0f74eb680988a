/*
 * Shows one of four album sub pages inside a board panel whose page buttons come from MainBoardUi.
 * When a page is picked, OnPageShow turns its index into eAlbumPage, activates only the matching
 * page object and refreshes it. The character page always opens on its combo tab. AfterOpen
 * switches off some page buttons, and closing the panel goes straight to ClosePanel.
 */
using UGui;

public class AlbumPanel : BaseZalviMexPanel
{
    public const string Name = "UGuiPrefabs/AlbumPanel";
    public UGui.AlbumCharacterPage CharacterPage;
    public UGui.AlbumItemPage ItemPage;
    public UGui.AlbumStoryPage StoryPage;
    public UGui.AlbumWikiPage WikiPage;

    public AlbumPanel.eAlbumPage Currentpage { get; protected set; }

    /// <summary>
    /// The member order sets the index mapping: 0 is Wiki, 1 Story, 2 Item and 3 Character.
    /// </summary>
    public enum eAlbumPage
    {
        Wiki,
        Story,
        Item,
        Character,
    }

    public override void AfterOpen()
    {
        // Buttons at indexes 0 and 2 are untoggled and made non-interactable; index 1 and any
        // index from 3 up keep their state.
        for (int i = 0; i < 3; i++)
        {
            if (i == 1)
            {
                continue;
            }

            MainBoardUi.PageButtons[i].Toggle(false);
            MainBoardUi.PageButtons[i].ButtonPage.interactable = false;
        }
    }

    protected override void OnPageShow(int inPageIndex)
    {
        Currentpage = (eAlbumPage)inPageIndex;

        UIHelper.SetActive(CharacterPage, Currentpage == eAlbumPage.Character);
        UIHelper.SetActive(ItemPage, Currentpage == eAlbumPage.Item);
        UIHelper.SetActive(StoryPage, Currentpage == eAlbumPage.Story);
        UIHelper.SetActive(WikiPage, Currentpage == eAlbumPage.Wiki);

        switch (Currentpage)
        {
            case eAlbumPage.Wiki:
                WikiPage.Refresh();
                break;
            case eAlbumPage.Story:
                StoryPage.Refresh();
                break;
            case eAlbumPage.Item:
                ItemPage.Refresh();
                break;
            default:
                CharacterPage.Refresh(eAlbumCharacterPage.Combo);
                break;
        }
    }

    protected override void OnPanelClose()
    {
        ClosePanel();
    }
}
