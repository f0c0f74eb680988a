/// <summary> 任務/成就的狀態(Status)：0 未達成，1 達成未領取，2 已領取 </summary>
public enum E_MissionStatus { None, Achieved, Finish }
