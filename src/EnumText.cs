/*
 * Shows one entry of a string list on a UI Text, chosen by Index and optionally looked up in
 * LocalizeManager as a message key. The list comes from the inspector or, when UseForeignSetting
 * is on, from an EnumTextSetting read once in Awake. The component registers for language changes
 * in Awake and unregisters in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnumText : MonoBehaviour, ILocalizeListener
{
	[Tooltip("是否使用Localize表")]
	public bool Localization;

	[Tooltip("是否如果使用外部設定")]
	public bool UseForeignSetting;

	public EnumTextSetting ForeignSetting;

	public List<string> Texts;

	private Text _text;

	public int Index { get; protected set; }

	private void Awake()
	{
		Init();
		LocalizeManager.Instance.AddListener(this);
	}

	protected void Init()
	{
		if (!UseForeignSetting)
			return;

		if (ForeignSetting == null)
			return;

		// Texts is read from an instantiated clone, and the clone's GameObject is destroyed right
		// after.
		var go = Instantiate(ForeignSetting);

		Texts = go.Texts;

		Destroy(go.gameObject);
	}

	private void OnDestroy()
	{
		LocalizeManager.Instance.RemoveListener(this);
	}

	public Text MyText
	{
		get
		{
			if (_text != null)
				return _text;

			_text = GetComponent<Text>();
			if (_text == null)
				_text = gameObject.AddComponent<Text>();

			return _text;
		}
	}

	public void SetText(int inIndex)
	{
		Index = inIndex;

		Refresh();
	}

	public void Refresh()
	{
		if (Texts == null || Texts.Count == 0)
			return;

		// An out-of-range index falls back to the first entry and overwrites Index. For example,
		// with 3 texts, SetText(5) shows Texts[0] and leaves Index at 0.
		if (Index >= Texts.Count || Index < 0)
			Index = 0;

		if (string.IsNullOrEmpty(Texts[Index]))
		{
			MyText.text = string.Empty;
			return;
		}

		MyText.text = Localization ? LocalizeManager.Instance.GetMessage(Texts[Index]) : Texts[Index];
	}

	#region Callbacks

	public void OnLanguageChanged()
	{
		if (!Localization)
			return;

		Refresh();
	}

	#endregion
}
