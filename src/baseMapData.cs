/*
 * Holds a map's id, name and location name, and fills them either with empty strings or from the
 * same-named string fields of a JSON object.
 */
using UnityEngine;

public struct baseMapData {
    public string MapID;
    public string MapName;
    public string LocationName;

    public void Init() {
        MapID = MapName = LocationName = string.Empty;
    }

    public void Init(JSONObject _json) {
        this.MapID = _json["MapID"].str;
        this.MapName = _json["MapName"].str;
        this.LocationName = _json["LocationName"].str;
    }
}
