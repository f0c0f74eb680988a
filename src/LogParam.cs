/// <summary>
/// 追蹤事件(GA)的參數
/// </summary>
public class LogParam
{
    public string Event;
    public string Action;
    public string Label;
    /// <summary>
    /// Numeric value of the tracked event, stored as a 64-bit integer.
    /// </summary>
    public long Value;
}
