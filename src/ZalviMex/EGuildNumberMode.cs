namespace ZalviMex
{
    /// <summary> 公會人數顯示的顏色 </summary>
    public enum EGuildNumberMode { Normal, Almost, Full }
}
