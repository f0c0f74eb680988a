/// <summary>
/// Serializable tip record that Init(JSONObject) fills after resetting the icon and message.
/// TipInfo returns DefaultKey's message when UseDefaultKey is set, and the stored localized message
/// otherwise. KeyInfo pads Id to three digits, so Id 7 gives "007_Info".
/// </summary>
[System.Serializable]
public struct baseTips
{
    public const string LocalizeKeyInfo = "{0:000}_Info";
    public baseLocalMessage LocalizeInfo;
    public bool UseDefaultKey;
    public string DefaultKey;

    public int Id;
    public string TipIcon;
    public string KeyInfo { get { return string.Format(LocalizeKeyInfo, Id); } }
    public string TipInfo { get { return UseDefaultKey ? LocalizeManager.Instance.GetMessage(DefaultKey) : LocalizeInfo.GetMessage(); } }

    //******************************************************************************************
    // Methods
    //******************************************************************************************
    #region Methods
    public void Init()
    {
        TipIcon = string.Empty;
        LocalizeInfo = new baseLocalMessage();
    }

    public void Init(JSONObject _json)
    {
        Init();

        Id = _json.GetIntValue("Id");
        TipIcon = _json["Icon"].str;
        LocalizeInfo.Init(_json["LocalizeInfo"]);
    }
    #endregion
}
