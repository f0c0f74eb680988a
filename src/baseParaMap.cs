/// <summary>
/// Holds a map's event id, its name and a lottery count range. The JSON overload resets everything
/// first, so "EventLotteryCountMin" or "EventLotteryCountMax" missing from the JSON stays at 0,
/// while "EventID" and "MapName" are read without any check.
/// </summary>
public struct baseParaMap {
	public int EventID;
	public string MapName;

    public int EventLotteryCountMin;
    public int EventLotteryCountMax;
	
	public void Init() {
        this.EventID = 0;
        this.MapName = string.Empty;
        EventLotteryCountMin = 0;
        EventLotteryCountMax = 0;
	}
	
	public void Init(JSONObject _json) {
		Init();
        this.EventID = _json["EventID"].IntNum;
        this.MapName = _json["MapName"].str;
        if (_json.HasField("EventLotteryCountMin"))
        {
            this.EventLotteryCountMin = _json["EventLotteryCountMin"].IntNum;
        }
        if (_json.HasField("EventLotteryCountMax"))
        {
            this.EventLotteryCountMax = _json["EventLotteryCountMax"].IntNum;
        }
	}
}
