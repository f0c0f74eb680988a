/// <summary>
/// Holds a map name and the music assigned to it, filled with empty strings or from the "MapName"
/// and "MapMusic" JSON fields.
/// </summary>
public struct baseParaBgmMap {
	public string MapName;
	public string MapMusic;
	
	public void Init() {
		MapName = MapMusic = string.Empty;
	}
	
	public void Init(JSONObject _json) {
		MapName = _json["MapName"].str;
		MapMusic = _json["MapMusic"].str;
	}
}
