/// <summary>
/// The languages of the Message table, by its column (ItsMsg_0, ItsMsg_1).
/// </summary>
public enum ELanguage
{
    /// <summary>
    /// The value is the column suffix: Zhtw (0) reads ItsMsg_0 and Ja (1) reads ItsMsg_1.
    /// </summary>
    Zhtw,
    Ja,
}
