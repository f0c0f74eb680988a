/*
 * Holds a mission's id, step and count as read from the "flags_mission_*" JSON fields. The step
 * value comments say 0 is not done, 1 is done but not claimed, and 2 is claimed.
 */
using UnityEngine;


public class unitMission {
	public int ID;
	public int Step; //0:未達成、1:已達成未領取、2:已領取
	public int MissionCount;

	public unitMission() {
	}

	public int Finished {
		get {
			// Maps step 1 to 2, step 2 to 0, and any other step to 1.
			return Step == 1 ? 2 : Step == 2 ? 0 : 1;
		}
	}

	public void SetInfo(JSONObject _json) {
		ID = _json["flags_mission_id"].IntNum;
		Step = _json["flags_mission_step"].IntNum;
		if (_json.HasField("flags_mission_count")) {
			MissionCount = _json["flags_mission_count"].IntNum;
		}
		else {
			// A missing count field gives 0.
			MissionCount = 0;
		}
	}
}
