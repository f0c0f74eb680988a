/*
 * Describes a leader entry by Id, with a prefab name, a hint flag, an effect spawn position and
 * two localized texts. The Key properties build lookup keys from Id, so Id 12 gives
 * "12_Description" and "12_HintText". Description and HintText return the text for the current
 * language.
 */
using System;

[Serializable]
public struct baseLeader
{
	public const string LocalizeKeyDescription = "{0}_Description";
	public const string LocalizeKeyHintText = "{0}_HintText";

	public baseLocalMessage LocalizeDescription;
	public baseLocalMessage LocalizeHintText;
	public int Id;
	public string PrefabName;
	public bool StartShowHint;
	public int SpawnPos;

	public string KeyDescription
	{
		get{ return string.Format (LocalizeKeyDescription, this.Id); }
	}

	public string Description
	{
		get{ return LocalizeDescription.GetMessage (); }
	}

	public string KeyHintText
	{
		get{ return string.Format (LocalizeKeyHintText, this.Id); }
	}

	public string HintText
	{
		get{ return LocalizeHintText.GetMessage (); }
	}

	// 特效生成位置
	public ZalviMex.eEffectSpawnPos eSpawnPos
	{
		get { return (ZalviMex.eEffectSpawnPos)this.SpawnPos; }
	}

	/// <summary>
	/// Resets every field except Id.
	/// </summary>
	public void Init()
	{
		PrefabName = string.Empty;
		StartShowHint = false;
		SpawnPos = 0;
		LocalizeDescription = new baseLocalMessage();
		LocalizeHintText = new baseLocalMessage();
	}
}
