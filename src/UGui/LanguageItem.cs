/*
 * One selectable language entry showing its localized name. SetEnable(false) makes its button
 * non-interactable and shows the focus marker, which is how the current language is highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class LanguageItem : MonoBehaviour
	{
		public Text TextLanguage;
		public Button ButtonLanguage;
		public GameObject FocusObject;

		public ELanguage Language { get; protected set; }

		public bool Focus {
			get { return FocusObject != null && UIHelper.GetActive(FocusObject); }
			set { UIHelper.SetActive(FocusObject, value); }
		}
		
		public void Refresh(ELanguage inLanguage)
		{
			Language = inLanguage;
			UIHelper.SetText(TextLanguage, LocalizeManager.GetLanageName(Language));
		}

		public void SetEnable(bool inOnOff)
		{
			UIHelper.SetInteractable(ButtonLanguage, inOnOff);
			Focus = !inOnOff;
		}
	}
}
