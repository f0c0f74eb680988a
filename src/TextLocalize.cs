using UGui;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Text that shows the message of its Key in the player's language.
/// </summary>
public class TextLocalize : MonoBehaviour, ILocalizeListener
{
    public string Key;

    private void Awake()
    {
        // Registered here and removed in OnDestroy, so a destroyed Text gets no language change
        // calls.
        LocalizeManager.Instance.AddListener(this);
        // Shows the message at once, before any language change.
        Refresh();
    }

    private void OnDestroy()
    {
        LocalizeManager.Instance.RemoveListener(this);
    }

    public void Refresh()
    {
        UIHelper.SetText(GetComponent<Text>(), LocalizeManager.Instance.GetMessage(Key));
    }

    public void OnLanguageChanged()
    {
        Refresh();
    }
}
