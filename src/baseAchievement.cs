/*
 * Static data for one achievement: target count, gift, daily flag, prerequisite and icon ids. Name
 * and Description read localized messages, and the Key properties build lookup keys from the id,
 * e.g. id 12 gives "12_Name" and "12_Description".
 */
using UnityEngine;
using System;
using JsonFx;

[Serializable]
public struct baseAchievement
{
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";
	
	public string KeyName{get{return string.Format(baseAchievement.LocalizeKeyName,ID);}}
	public string Name{get{return LocalizeName.GetMessage();}}
	public string KeyDescription{get{return string.Format(baseAchievement.LocalizeKeyDescription,ID);}}
	public string Description{get{return LocalizeDescription.GetMessage();}}
	
	public baseLocalMessage LocalizeName;
	public baseLocalMessage LocalizeDescription;
	
	public int ID; //id
	public int MaxValue; //finish times
	public E_OwnerKind GiftKind;
	public int GiftID;
	public int GiftValue;
	public bool Enable;
	public bool bDaily; //daily task or second time
	public E_AchievementKind AchievementKind;
	public int RequestTypeID;
	public int RequestPreAchievementID;
	public string IconId;
	public string LevelId;
	
	//Apply Gift
	public baseGift Gift;
	
	public void Init(){
		this.ID = 0;
		this.MaxValue = 0;
		this.GiftKind = E_OwnerKind.None;
		this.GiftID   = 0;
		this.GiftValue = 0;
		this.Enable = false;
		this.bDaily = false;
		this.RequestTypeID = 0;
		this.RequestPreAchievementID = 0;
		this.IconId = string.Empty;
		this.LevelId = string.Empty;
		
		// Resets the embedded gift and replaces both localized messages with new empty ones.
		this.Gift.Init();
		this.LocalizeName = new baseLocalMessage();
		this.LocalizeDescription = new baseLocalMessage();
	}
}
