/*
 * Defines an editor-managed guild item record. Its LevelInfo list holds a donation requirement and
 * a production count per level, with the list index as the level. The record round-trips through
 * semicolon-separated CSV lines, with LevelInfo stored as JsonUtility JSON of a ListData wrapper
 * in the third column. Cloning copies the fields into a new instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class unitGuildItem:IEditorData
{
	public int Id;
	public int ItemId;
	public List<GuildItemLevelInfo> LevelInfo = new List<GuildItemLevelInfo>();
	
	IEditorData IEditorData.Clone() => Clone();
	public void SetData(unitGuildItem inOther)
	{
		Id = inOther.Id;
		ItemId = inOther.ItemId;
		// A new list lets the copy add or remove levels on its own, but both share the same
		// GuildItemLevelInfo objects.
		LevelInfo = new List<GuildItemLevelInfo>(inOther.LevelInfo);
	}
	public unitGuildItem Clone()
	{
		var result = new unitGuildItem();
		result.SetData(this);
		return result;
	}
	
	public int DataEditorId()
	{
		return Id;
	}
	public string DataEditorName()
	{
		return ItemId.ToString();
	}
	public void SetData(IEditorData inOther)
	{
		SetData((unitGuildItem)inOther);
	}
	public void ReadCsvLine(string inLine)
	{
		string tmpCol = string.Empty;
		tmpCol = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		Id = int.Parse(tmpCol);
		tmpCol = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		ItemId = int.Parse(tmpCol);
		tmpCol = valvatecCryptography.CutStrBeforeKey(ref inLine, ";");
		if (!string.IsNullOrEmpty(tmpCol))
		{
			// When the parse returns null, the current LevelInfo is kept.
			var data = JsonUtility.FromJson<ListData<GuildItemLevelInfo>>(tmpCol);
			if (data != null)
			{
				LevelInfo = data.Datas;
			}
		}
	}
	public string WriteCsvTitle()
	{
		string csvLine = string.Empty;

		csvLine += "Id;";
		csvLine += "ItemId;";
		csvLine += "LevelInfo;";

		return csvLine;
	}
	public string WriteCsvLine()
	{
		string csvLine = string.Empty;
		
		csvLine += string.Format("{0};", Id);
		csvLine += string.Format("{0};", ItemId);
		var json = JsonUtility.ToJson(new ListData<GuildItemLevelInfo>(LevelInfo));
		csvLine += string.Format("{0};", json);
		
		return csvLine;
	}
	public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
	{
	}
	public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas)
	{
	}
	
	public int GetCuttentMaxExp(int inLevel)
	{
		int size = LevelInfo.Count;
		if(size == 0)
		{
			return 0;
		}
		// The level is clamped to the table: with 3 entries, level 5 reads entry 2 and level -1
		// reads entry 0. An empty table returns 0.
		inLevel = Mathf.Clamp(inLevel,0,size - 1);
		return LevelInfo[inLevel].RequireDonate;
	}
	public int GetCurrentProductCount(int inLevel)
	{
		int size = LevelInfo.Count;
		if(size == 0)
		{
			return 0;
		}
		inLevel = Mathf.Clamp(inLevel,0,size - 1);
		return LevelInfo[inLevel].Count;
	}
	public int GetMaxLevel()
	{
		// Equals the entry count, so valid indexes run from 0 to GetMaxLevel() - 1.
		return LevelInfo.Count;
	}
}

[Serializable]
public class GuildItemLevelInfo
{
	public int RequireDonate;
	public int Count;
}
