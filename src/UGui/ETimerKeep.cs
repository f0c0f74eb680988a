namespace UGui
{
    /// <summary> TimerUI 顯示到的時間單位 </summary>
    public enum ETimerKeep { Hour }
}
