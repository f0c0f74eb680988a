/// <summary>
/// Holds a skill tree definition looked up in ManagerData.GameData, either by an int data ID or by
/// the "skilltree_id" field of a JSONObject. It exposes the definition's ID, CP and description.
/// </summary>
public class unitSkilltree
{
	///////////////////////////////////////
	// member
	///////////////////////////////////////
	
	// 静的データ
	private baseSkilltree Info;
	
	///////////////////////////////////////
	// constructor
	///////////////////////////////////////
	public unitSkilltree(){}

	
	///////////////////////////////////////
	// public function
	///////////////////////////////////////
	public string Description{ get { return Info.Description; } }
	public int Cp{ get { return Info.Cp; } }
	
	public void SetInfo(JSONObject _json)
	{
		Info = ManagerData.GameData.GetSkillTree(_json["skilltree_id"].IntNum);
	}

	public void SetInfo(int dataID)
	{
		Info = ManagerData.GameData.GetSkillTree(dataID);
	}

	public int DataID { get { return Info.ID; } }
}
