/*
 * Pairs a mix recipe from the game data with the player's level for it. The level is always
 * clamped to the recipe's range, and the material and creative-point counts saved for the player
 * decide whether the mix can be made or levelled up.
 */
using UnityEngine;

public class unitMix {
	public int			ID;
	public baseMix		Info;

	private int _level = 1;

	// ---------------------------------------------------------------------
	// Public
	// ---------------------------------------------------------------------
	public unitMix() {
		ID = 0;
		_level = 1;
		Info = new baseMix();
	}
	public unitMix(int inId, int inLevel) {
		ID = inId;
		// Info is looked up before Level is set, because the clamp reads the recipe's level data.
		Info = ManagerData.GameData.GetMix(ID);

		Level = inLevel;
	}

	public int Level
	{
		get
		{
			// With 4 level entries and a TrainingData.MaxMaxLevel of 10, levels range from 1 to 5,
			// so a stored 7 reads as 5. The clamp runs again on every read.
			return Mathf.Clamp(_level, 1, Mathf.Min(TrainingData.MaxMaxLevel, Info.LevelDatas.Count + 1));
		}
		set
		{
			_level = Mathf.Clamp(value, 1, Mathf.Min(TrainingData.MaxMaxLevel, Info.LevelDatas.Count + 1));
		}
	}

	public string Description
	{
		get { return Info.GetLevelDesc(Level); }
	}

	public string SimpleDescription
	{
		get { return Info.GetLevelSimpleDesc(Level); }
	}

	public bool IsMaxLevel
	{
		get
		{
			// With 4 level entries, only level 5 counts as maximum.
			return Level > Info.LevelDatas.Count;
		}
	}

	public baseMixLevelData GetLevelData()
	{
		// Entry Level-1 holds the cost of reaching the next level.
		return Info.LevelDatas[Level - 1];
	}

	public int MaxLevel { get { return Info.MaxLevel; } }

	public bool IsMakeable(int inMakeCount = 1) {
		foreach(var it in Info.Materials) {
			// Material-kind inputs are counted among the player's materials, and every other kind
			// among items.
			int cnt = it.Kind == E_OwnerKind.Material ?ManagerSave.Player.FindMaterialCount(it.DataID) : ManagerSave.Player.FindItemCount(it.DataID);
			// Making 3 of a recipe that needs 2 of an input requires 6 of it.
			int need = it.CheckValue * inMakeCount;
			if(need > cnt) {
				return false;
			}
		}

		return true;
	}

	public bool IsAllowLevelUp
	{
		get
		{
			// The maximum level is checked first, because at that level GetLevelData would index
			// past the list.
			if (IsMaxLevel)
				return false;

			baseMixLevelData levelData = GetLevelData();
			int materialCount = ManagerSave.Player.FindMaterialCount(levelData.MaterialId);
			int creativePoint = ManagerSave.Player.PlayerCreative;
			
			return materialCount >= levelData.Count && creativePoint >= levelData.CreativePoint;
		}
	}
}
