/// <summary>
/// Holds a keyed float parameter. The JSON overload reads only "ParaKey" and "ParaValue", so
/// ParaDescription stays empty after Init.
/// </summary>
public struct baseParameter {
	public string ParaKey;
	public float ParaValue;
	public string ParaDescription;
	
	public void Init() {
		ParaKey = string.Empty;
		ParaValue = 0f;
		ParaDescription = string.Empty;
	}
	
	public void Init(JSONObject _json) {
		Init();
		ParaKey = _json["ParaKey"].str;
		ParaValue = _json["ParaValue"].f;
	}
}
