/// <summary>
/// Holds a battle id and its biscuit value. The JSON overload resets both to 0 before reading the
/// "BattleID" and "Biscuit" fields.
/// </summary>
public struct baseParaBiscuit {
	public int BattleID;
	public int Biscuit;

	public void Init() {
        this.BattleID = 0;
		this.Biscuit = 0;
	}
	
	public void Init(JSONObject _json) {
		Init();
        this.BattleID = _json["BattleID"].IntNum;
		this.Biscuit = _json["Biscuit"].IntNum;
	}
}
