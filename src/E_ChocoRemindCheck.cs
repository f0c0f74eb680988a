/// <summary> 巧可提醒的比較方式(baseChocoRemind.Chick)：Equal 以後比的是 ID </summary>
public enum E_ChocoRemindCheck { GreaterThan, LessThan, Equal }
