/*
 * Editor-side data for one timed activity: its type, start and end time strings, amount, icon,
 * reward gifts, crystal type and localization keys for the reward and notification texts. It
 * round-trips through a semicolon-separated CSV line via WriteCsvTitle, WriteCsvLine and
 * ReadCsvLine, which share one column order. The localized name travels separately through
 * ReadCsvLineLocalize and WriteCsvLineLocalize, keyed by Id. Clone creates a new instance and
 * copies the fields into it with SetData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class unitActivity : IEditorData
{
	public const string LocalizeKeyName = "{0}_Name";
	public baseLocalMessage LocalizeName;
	public int Id;
	public ActivityType ActivityType;
	public string StarTime;
	public string EndTime;
	public int Amount;
	public string IconId;
	public List<baseGift> Rewards = new List<baseGift>();
	public bool Enable = true;
	public ETTCrystalType CrystalType;
	public bool UseNotification;
	public string NotificationTitleKey = string.Empty;
	public string NotificationMessageKey = string.Empty;
	public string RewardTitleKey = string.Empty;
	public string RewardContentKey = string.Empty;

    IEditorData IEditorData.Clone() { return Clone(); }
    public string Name{get {return LocalizeName.GetMessage();}}
    public string KeyName{get {return string.Format(LocalizeKeyName, Id);}}

    /// <summary>
    /// Copies field by field; Rewards is a List, so the copy and its source share one list object.
    /// </summary>
    public void SetData(unitActivity inOther)
    {
		LocalizeName = inOther.LocalizeName;
		Id = inOther.Id;
		ActivityType = inOther.ActivityType;
		StarTime = inOther.StarTime;
		EndTime = inOther.EndTime;
		Amount = inOther.Amount;
		IconId = inOther.IconId;
		Rewards = inOther.Rewards;
		RewardTitleKey = inOther.RewardTitleKey;
		RewardContentKey = inOther.RewardContentKey;
		CrystalType = inOther.CrystalType;
		Enable = inOther.Enable;
		UseNotification = inOther.UseNotification;
		NotificationTitleKey = inOther.NotificationTitleKey;
		NotificationMessageKey = inOther.NotificationMessageKey;
    }
    public unitActivity Clone(){unitActivity Data = new unitActivity(); Data.SetData(this); return Data;}

	public DateTime GetStartTime()
	{
		return Util.DateTimeHelper.GetDateTime(StarTime);
	}

	public DateTime GetEndDateTime()
	{
		return Util.DateTimeHelper.GetDateTime(EndTime);
	}

	/// <summary>
	/// Each text property loads a localized template by its key and fills the template's {0} with
	/// the activity name.
	/// </summary>
	public string NotificationTitle { get { return string.Format(LocalizeManager.Instance.GetMessage(NotificationTitleKey), Name); } }

	public string NotificationMessage { get { return string.Format(LocalizeManager.Instance.GetMessage(NotificationMessageKey), Name); } }

	public string RewardTitle { get { return string.Format(LocalizeManager.Instance.GetMessage(RewardTitleKey), Name); } }

	public string RewardContent { get { return string.Format(LocalizeManager.Instance.GetMessage(RewardContentKey), Name); } }

	public int DataEditorId()
	{
		return Id;
	}

	public string DataEditorName()
	{
		return LocalizeName.GetEditorMessage();
	}

	public void SetData(IEditorData inOther)
	{
		// The cast throws InvalidCastException if inOther is not a unitActivity.
		SetData((unitActivity)inOther);
	}

	/// <summary>
	/// Reads columns in the order WriteCsvLine writes them, each call taking the next ';'-delimited
	/// field; changing one side without the other shifts every later column.
	/// </summary>
	public void ReadCsvLine(string inLine)
	{
		string lResult = string.Empty;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		// int.Parse throws on a blank or non-numeric Id, ActivityType or Amount column.
		Id = int.Parse(lResult);

		// Skips the Name column; the name comes from localization data through
		// ReadCsvLineLocalize.
		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		ActivityType = (ActivityType)(int.Parse(lResult));

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		StarTime = lResult;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		EndTime = lResult;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		Amount = int.Parse(lResult);

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		IconId = lResult;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		// Rewards are stored as JSON wrapped in ListData, since JsonUtility cannot serialize a
		// bare list at the top level.
		ListData<baseGift> lSkillDatas = JsonUtility.FromJson<ListData<baseGift>>(lResult);
		Rewards = lSkillDatas.Datas;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		RewardTitleKey = lResult;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		RewardContentKey = lResult;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		int crystalType;
		// A blank or non-numeric crystal column falls back to ETTCrystalType.None instead of
		// throwing.
		if (int.TryParse(lResult, out crystalType))
			CrystalType = (ETTCrystalType) crystalType;
		else
			CrystalType = ETTCrystalType.None;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		// Only the exact text "1" counts as true; "0", "true" and blank all read as false.
		Enable = lResult.Equals("1");

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		UseNotification = lResult.Equals("1");

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		NotificationTitleKey = lResult;

		lResult = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		NotificationMessageKey = lResult;
	}

	/// <summary>
	/// Header names must stay in the same order as the columns written by WriteCsvLine.
	/// </summary>
	public string WriteCsvTitle()
	{
		string lResult = string.Empty;
		lResult += "Id;";
		lResult += "Name;";
		lResult += "ActivityType;";
		lResult += "StarTime;";
		lResult += "EndTime;";
		lResult += "Amount;";
		lResult += "IconId;";
		lResult += "Rewards;";
		lResult += "RewardTitle;";
		lResult += "RewardContent;";
		lResult += "CrystalType;";
		lResult += "Enable;";
		lResult += "UseNotification;";
		lResult += "NotificationTitleKey;";
		lResult += "NotificationMessageKey;";
		return lResult;
	}

	public string WriteCsvLine()
	{
		string lResult = string.Empty;
		lResult += string.Format("{0};", Id);
		// The name column is written out here but skipped by ReadCsvLine.
		lResult += string.Format("{0};", LocalizeName.GetEditorMessage());
		lResult += string.Format("{0};", (int)ActivityType);
		lResult += string.Format("{0};", StarTime);
		lResult += string.Format("{0};", EndTime);
		lResult += string.Format("{0};", Amount);
		lResult += string.Format("{0};", IconId);
		string lSkillDatas = JsonUtility.ToJson(new ListData<baseGift>(Rewards));
		lResult += string.Format("{0};", lSkillDatas);
		lResult += string.Format("{0};", RewardTitleKey);
		lResult += string.Format("{0};", RewardContentKey);
		lResult += string.Format("{0};", (int)CrystalType);
		lResult += string.Format("{0};", Enable ? "1" : "0");
		lResult += string.Format("{0};", UseNotification ? "1" : "0");
		lResult += string.Format("{0};", NotificationTitleKey);
		lResult += string.Format("{0};", NotificationMessageKey);
		return lResult;
	}

	public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
	{
		// KeyName is derived from Id, so ReadCsvLine must run first for the lookup to use the
		// right key.
		LocalizeName = inLocalizeDatas.GetMessage(KeyName);
	}

	public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas)
	{
		// Indexer assignment overwrites any entry already stored under the same key.
		outLocalizeDatas[KeyName] = LocalizeName;
	}
}
