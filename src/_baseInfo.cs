/// <summary>
/// Names and ids for a data record; AllName joins the write-only secName and Name with a hyphen,
/// e.g. "A" and "B" give "A-B", or returns Name alone when secName is empty.
/// </summary>
public class _baseInfo
{
    #region 変数
    public string SSID
    {
        get;
        set;
    }

    public string DataID
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }


    public string secName
    {
        private get;
        set;
    }
    #endregion

    public string AllName
    {
        get
        {
            string _name = string.Empty;
            _name = string.IsNullOrEmpty(this.secName) ? this.Name : string.Format("{0}{1}{2}", this.secName, "-", this.Name);
            return _name;
        }
    }
}
