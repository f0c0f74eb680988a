/*
 * Lists the localization manager's languages as selectable items and disables the one in use.
 * Clicking an item switches the language, and closing the panel runs a one-shot callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UGui;

public class LanguagePanel : BaseUiPanel
{
	public const string Name = "UGuiPrefabs/LanguagePanel";

	public LanguageItem IconPrefab;
	public ScrollRect ScrollView;
	public GridLayoutGroup Container;

	public List<LanguageItem> Icons { get; protected set; }
	public System.Action CloseCallback;

	public void Refresh()
	{
		var lanuages = LocalizeManager.Instance.Languages;
		var current = LocalizeManager.Instance.CurrentLanguage;
		Icons = Container.gameObject.GetComponentsInChildren<LanguageItem>(IconPrefab, lanuages.Count);
		// Items and languages are paired by index, so the item list must not be longer than the
		// language list.
		for (int i = 0; i < Icons.Count; ++i)
		{
			var icon = Icons[i];
			var language = lanuages[i];
			icon.Refresh(language);
			icon.SetEnable(language != current);
		}
	}

	#region Button Event
	public void OnButtonLanguageClicked(LanguageItem inIcon)
	{
		UIAudioHelper.Play(eAudioType.Enter);
		LocalizeManager.Instance.SetLanguage(inIcon.Language);
        foreach (var icon in Icons)
        {
            icon.SetEnable(icon.Language != inIcon.Language);
        }
	}

	public void OnButtonCloseClicked()
	{
		UIAudioHelper.Play(eAudioType.Enter);
		ClosePanel();
		if (CloseCallback != null)
			CloseCallback();
		// Clearing the callback after the call means a later close will not run it again.
		CloseCallback = null;
	}
	#endregion
}
