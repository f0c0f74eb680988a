/*
 * Switches a guild welcome panel between a create page and a world guild search page. It shows
 * only the page matching the given index, refreshes that page and records it as the current page.
 */
using UGui;
using UnityEngine;
using ZalviMex.NetworkData;

public class GuildWelcomePanel : BaseZalviMexPanel
{
	public enum eGuildWelcomPage
	{
		Create,
		WorldGuild
	}
	public const string Name = "UGuiPrefabs/GuildWelcomePanel";

	public eGuildWelcomPage Currentpage { get; protected set; }

	public ZalviMex.GuildCreatePage CreatePage;
	public ZalviMex.GuildSearchPage SearchPage;

	protected override void OnPageShow(int inPageIndex)
	{
		// An index outside the two enum values hides both pages and refreshes neither, but it is
		// still stored as the current page.
		eGuildWelcomPage page = (eGuildWelcomPage)inPageIndex;
		UIHelper.SetActive(CreatePage, page == eGuildWelcomPage.Create);
		UIHelper.SetActive(SearchPage, page == eGuildWelcomPage.WorldGuild);

		switch (page)
		{
			case eGuildWelcomPage.Create:
				CreatePage.Refresh();
				break;
			case eGuildWelcomPage.WorldGuild:
				SearchPage.Refresh();
				break;
		}

		Currentpage =page;
	}


	#region Button Event
	protected override void OnPanelClose()
	{
		UIAudioHelper.Play(eAudioType.Cancel);
		ClosePanel();
	}
	#endregion
}
