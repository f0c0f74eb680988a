/*
 * Stores a scenery name and a got flag, saved through whichever save mode ManagerTempInfo.Temp
 * selects, so Temp must be assigned before any method here runs. Set clears the record, stores the
 * name and saves at once. LoadCache asks CacheExist first and, when data exists, overwrites the
 * whole struct with the deserialized copy. PlayerPrefs mode uses the key eventCache, while
 * Native_with_encrypt checks and deletes eventCache.bytes under the persistent data path.
 */
using UnityEngine;

[System.Serializable]
public struct baseElement
{
	public string UUID;
	public int DataID;
	public E_OwnerKind Kind;
	public int CheckValue;

	public string SearchID
	{
		get
		{
			// The numeric Kind and DataID are joined by a dash, so Kind 2 and DataID 15 give
			// "2-15".
			string remap = string.Format("{0}-{1}", ((int)Kind).ToString(), DataID);
			return remap;
		}
	}
	public void Init()
	{
		UUID = string.Empty;
		DataID = 0;
		Kind = E_OwnerKind.None;
		CheckValue = 0;
	}
} 

[System.Serializable]
public struct EventCache
{
	public string SceneryName;
	public bool FlagGot;

	public void Init()
	{
		SceneryName = string.Empty;
		FlagGot = false;
	}

	public void Set(string _sceneryName)
	{
		Debug.Log("EventCache Set _sceneryName:" + _sceneryName);
		// Resetting first means a FlagGot left true from an earlier name does not carry over.
		Init ();
		this.SceneryName = _sceneryName;
		SaveCache();
	}

	public void SaveCache()
	{
		switch (ManagerTempInfo.Temp.SaveTo) {
		case ManagerTempInfo.SaveMode.Server: break;
		case ManagerTempInfo.SaveMode.PlayerPrefs:
			string output = valvatecCryptography.ObjectToBinary(this);
			PlayerPrefs.SetString("eventCache", output);
			break;
		case ManagerTempInfo.SaveMode.Native: break;
		case ManagerTempInfo.SaveMode.Native_with_encrypt: break;
		}
	}

	public bool LoadCache()
	{
		bool hasFlag = CacheExist ();
		
		if (hasFlag) {
			string base64String = string.Empty;
			switch (ManagerTempInfo.Temp.SaveTo) {
			case ManagerTempInfo.SaveMode.Server: break;
			case ManagerTempInfo.SaveMode.PlayerPrefs:
				base64String = PlayerPrefs.GetString("eventCache");
				break;
			case ManagerTempInfo.SaveMode.Native: break;
			case ManagerTempInfo.SaveMode.Native_with_encrypt: break;
			}
			var Temp = (EventCache)valvatecCryptography.BinaryToObject(base64String);
			// Assigning to this replaces every field; called on a field such as Temp.EventCache it
			// updates that field, on a local copy only the copy.
			this = Temp;
		}
		return hasFlag;
	}

	public bool CacheExist()
	{
		string filePath = Application.persistentDataPath + "/" + "eventCache" + ".bytes";
		bool flag = false;
		
		switch (ManagerTempInfo.Temp.SaveTo) {
		case ManagerTempInfo.SaveMode.Server: break;
		case ManagerTempInfo.SaveMode.PlayerPrefs:
			flag = PlayerPrefs.HasKey("eventCache");
			break;
		case ManagerTempInfo.SaveMode.Native: break;
		case ManagerTempInfo.SaveMode.Native_with_encrypt:
			flag = System.IO.File.Exists (filePath);
			break;
		}

		return flag;
	}

	public void ClearCache()
	{
		// Nothing is deleted when CacheExist reports no stored data for the current mode.
		if (!CacheExist())
			return;

		switch (ManagerTempInfo.Temp.SaveTo) {
		case ManagerTempInfo.SaveMode.Server: break;
		case ManagerTempInfo.SaveMode.PlayerPrefs:
				PlayerPrefs.DeleteKey("eventCache");
				break;
		case ManagerTempInfo.SaveMode.Native: break;
		case ManagerTempInfo.SaveMode.Native_with_encrypt:
				string filePath = Application.persistentDataPath + "/" + "eventCache" + ".bytes";
				System.IO.File.Delete(filePath);
				break;
		}
	}
}
