namespace UGui
{
    /// <summary> 換裝按鈕的狀態(也是按鈕文字的索引) </summary>
    public enum MakeUpType { NowHaveCosplay, HaveCosplay, NoCosplay, NotHaveCharacter }
}
