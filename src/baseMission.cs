/*
 * Holds the static definition of one mission: specialty, task conditions, reward gift, weekday
 * schedule, an optional date window, scenery and icon IDs, request count, teleport targets, and a
 * localized name and description. Init() sets empty defaults. The Key properties build lookup keys
 * from ID, so ID 40 gives "40_Name" and "40_Description".
 */
using System;
[Serializable]
public struct baseMission
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;
	public int ID;						//工作ID
	public E_Specialty Specialty;		//主力屬性
	public baseElement[] Task;			//任務條件/1開始時間條件
	public baseGift Gift;				//報酬
	public bool[] Weeks;				//星期幾開啟
	public bool CheckDateTime;			//開放/關閉開戰條件
	public string DateStart;			//開始時段
	public string DateEnd;				//結束時段
	public bool Enable;					//開關
	public string ProcessingSceneryID;	//連戰動畫背景
	public string SceneryID;			//結算動畫背景
	public int MissionRequestCount;		//可領取次數
	public string IconID;				//大廳icon預設圖片
	public int FinishTeleportId;		//任務結束後傳送至指定場景
	public int ProcessTeleportId;		//任務參與中傳送至指定場景

    public string KeyName
    {
        get { return string.Format(LocalizeKeyName, ID); }
    }

    public string Name
    {
        get { return LocalizeName.GetMessage(); }
    }

    public string KeyDescription
    {
        get { return string.Format(LocalizeKeyDescription, ID); }
    }

    public string Description
    {
        get { return LocalizeDescription.GetMessage(); }
    }

    public void Init()
    {
        ID = 0;
        Specialty = E_Specialty.None;
        // Task starts with one default element, and Weeks starts with seven false entries.
        Task = new baseElement[1];
        this.Gift.Init();
        Weeks = new bool[7];
        CheckDateTime = false;
        DateStart = string.Empty;
        DateEnd = string.Empty;
        Enable = false;
        ProcessingSceneryID = string.Empty;
        SceneryID = string.Empty;
        MissionRequestCount = 0;
        IconID = string.Empty;
        // Both teleport IDs default to -1, unlike the zero used for the other numeric fields.
        FinishTeleportId = ProcessTeleportId = -1;
        // 預設值為空字串
        LocalizeName = new baseLocalMessage();
        LocalizeDescription = new baseLocalMessage();
    }
}
