/// <summary>
/// Callback contract: OnLanguageChanged runs when LocalizeManager notifies its listeners.
/// </summary>
public interface ILocalizeListener
{
    void OnLanguageChanged();
}
