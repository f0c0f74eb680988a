using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Util;

/// <summary>
/// The game's texts in the player's language: a key is looked up in the Message table that ManagerData reads (a
/// missing key answers itself), and the listeners are told when the table is read or the language changes.
/// </summary>
public class LocalizeManager : Framework
{
    public const string KeyLanguage = "Language";

    /// <summary>
    /// Indexed by the ELanguage value. A new language needs its name at the same position here, or
    /// GetLanageName throws.
    /// </summary>
    private static readonly string[] LanageNames = { "繁體中文", "日本語" };

    private readonly List<ILocalizeListener> _listeners = new List<ILocalizeListener>();

    public static LocalizeManager Instance { get { return FrameworkManager.GetFramework<LocalizeManager>(); } }

    public List<ELanguage> Languages { get { return Enum.GetValues(typeof(ELanguage)).Cast<ELanguage>().ToList(); } }

    /// <summary>
    /// Stored as an int in PlayerPrefs; it falls back to Zhtw when never set.
    /// </summary>
    public ELanguage CurrentLanguage { get { return (ELanguage)PlayerPrefs.GetInt(KeyLanguage, (int)ELanguage.Zhtw); } }

    public string CurrentLanageName { get { return GetLanageName(CurrentLanguage); } }

    public static string GetLanageName(ELanguage inLanguage)
    {
        return LanageNames[(int)inLanguage];
    }

    public string GetMessage(string inKey)
    {
        baseLocalMessage message;
        // A null or unknown key returns the key itself, so a missing text shows its key.
        return inKey != null && ManagerData.dMessageList.TryGetValue(inKey, out message) ? message.GetMessage((int)CurrentLanguage) : inKey;
    }

    public void SetLanguage(ELanguage inLanguage)
    {
        PlayerPrefs.SetInt(KeyLanguage, (int)inLanguage);
        OnReadLocalMessage();
    }

    /// <summary>
    /// The Message table has been read: the texts are shown again.
    /// </summary>
    public void OnReadLocalMessage()
    {
        // Iterates over a copy, so a listener may add or remove listeners during its callback.
        foreach (ILocalizeListener listener in _listeners.ToArray())
            listener.OnLanguageChanged();
    }

    public void AddListener(ILocalizeListener inListener)
    {
        // There is no duplicate check; a listener added twice is notified twice.
        _listeners.Add(inListener);
    }

    public void RemoveListener(ILocalizeListener inListener)
    {
        _listeners.Remove(inListener);
    }
}
