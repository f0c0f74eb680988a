/*
 * Holds a character's training rank and per-skill training ranks, and turns them into a level cap
 * and skill levels using parameters read from ManagerData.GameData. The three SetData overloads
 * fill the ranks from a JSON object, a CharacterData record or another TrainingData. GetMaxLevel
 * and GetSkillLevel then read the stored ranks.
 */
using UnityEngine;
using ObrivelExtensions;

public class TrainingData
{
	public const string JsonCharcterKey = "character_rank_lv";
	public const string JsonSkillKey = "character_rank_skill";

	public const int SkillMaxLevel = 5;
	public int CharacterTraining;
	public int[] SkillTraining = new int [3];
	

	public static int MaxMaxLevel { get { return (ManagerData.GameData == null) ? 99 : ManagerData.GameData.GetParameterInt ("CharacterMaxLevel", 0); } }
	public static int JoinMaxLevel (eJoinType inJoin) { return (ManagerData.GameData == null) ? 99 : ManagerData.GameData.GetParameterInt ("CharacterMaxLevel_" + (int)inJoin, 0); }
	public static int TrainingSkillLevel { get { return ManagerData.GameData.GetParameterInt ("TrainingSkillLevel", 0); } }
	public static int TrainingCharacterLevel { get { return ManagerData.GameData.GetParameterInt ("TrainingCharacterLevel", 0); } }



	/// <summary>
	/// Copies only the first (int)E_Skill.Normal JSON entries into the existing SkillTraining
	/// array; if the skill key is absent, the array keeps its previous values.
	/// </summary>
	public void SetData (JSONObject inCharacterJson)
	{
		CharacterTraining = inCharacterJson.GetIntValue (JsonCharcterKey);
		if (inCharacterJson.HasField (JsonSkillKey)) {
			JSONObject lSkillLevels = inCharacterJson [JsonSkillKey];
			for (int i = 0, j = lSkillLevels.Count; i < j; i++) {
				if (i < (int)E_Skill.Normal)
					SkillTraining [i] = lSkillLevels [i].IntNum;
			}
		}
	}

	/// <summary>
	/// Builds a fresh array of (int)E_Skill.Normal entries; a null or short rank list fills the
	/// missing slots with 0.
	/// </summary>
	public void SetData (CharacterData inData)
	{
		CharacterTraining = inData.character_rank_lv;
		SkillTraining = new int[(int)E_Skill.Normal];
		for (int i = 0; i < (int)(E_Skill.Normal); i++) {
			if (inData.character_rank_skill != null && inData.character_rank_skill.Count > i)
				SkillTraining [i] = inData.character_rank_skill [i];
			else
				SkillTraining [i] = 0;
		}
	}

	public void SetData (TrainingData inOther)
	{
		if (inOther == null) {
			CharacterTraining = 0;
			SkillTraining = new int[(int)E_Skill.Normal];
		} else {
			CharacterTraining = inOther.CharacterTraining;
			SkillTraining = new int[(int)E_Skill.Normal];
			for (int i = 0; i < (int)(E_Skill.Normal); i++) {
				if (inOther.SkillTraining != null && inOther.SkillTraining.Length > i)
					SkillTraining [i] = inOther.SkillTraining [i];
				else
					SkillTraining [i] = 0;
			}
		}
	}

	/// <summary>
	/// Adds the per-rank bonus to the join-type cap, then clamps to the global cap: a join cap of
	/// 40, rank 2 and 5 levels per rank give 50, which is then limited to MaxMaxLevel.
	/// </summary>
	public int GetMaxLevel (eJoinType inJoinType)
	{
		int Result = JoinMaxLevel (inJoinType) + CharacterTraining * TrainingCharacterLevel;
		return Mathf.Clamp (Result, 0, MaxMaxLevel);
	}

	public int GetSkillLevel (int inIndex)
	{
		return 1 + SkillTraining [inIndex] * TrainingSkillLevel;
	}
}
