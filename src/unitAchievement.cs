/*
 * Tracks a player's progress on one achievement. SetData starts a fresh entry from static data,
 * SetInfo restores the count and status from JSON, and LoadIconSprite or LoadLevelSprite fetch
 * images from the asset bundle chosen by the first letter of the id. SortOrder ranks entries for
 * display in lists.
 */
using UnityEngine;
using System;
using JsonFx;

public class unitAchievement {
	
	public int CurrentValue;
	public bool Gift;
	
	public int Status;//0 could not reword,1 could reword,2 reworded
	
	public baseAchievement Info = new baseAchievement();
	
	public void SetData(baseAchievement inAchievement){
		this.Info = inAchievement;
		this.CurrentValue = 0;
		this.Gift = false;
		this.Status = 0;
    }
	
	/// <summary>
	/// Init Data
	/// </summary>
	/// <param name="_json">Json data.</param>
	public void SetInfo(JSONObject _json){
		this.Info = ManagerData.GameData.GetAchievement(_json["id"].IntNum);
		this.CurrentValue = _json["count"].IntNum;
		// Without a "status" field, Status and Gift keep their earlier values; a status above 1
		// marks the gift as taken.
		if(_json.HasField("status"))
		{
			Status = _json["status"].IntNum;
			if(Status>1)
			{
				Gift = true;
			}else
				Gift = false;
		}
	}
	
	/// <summary>
	/// Loads the icon.
	/// </summary>
	/// <param name="inCallback">In callback.</param>
	public void LoadIconSprite(Action<UnityEngine.Sprite> inCallback) {
		LoadSprite(Info.IconId, inCallback);
	}
	/// <summary>
	/// Loads the level sprite.
	/// </summary>
	/// <param name="inCallback">In callback.</param>
	public void LoadLevelSprite(Action<UnityEngine.Sprite> inCallback) {
		LoadSprite(Info.LevelId,inCallback);
	}
	
	private void LoadSprite(string inIconId, Action<UnityEngine.Sprite> inCallback){
		if(string.IsNullOrEmpty(inIconId)){
			//empty
			return;
		}
		E_BundleKind type = E_BundleKind.Icon_Achievement;
		// The first letter picks the bundle, e.g. an id starting with "c" uses Icon_Characters;
		// any other letter keeps Icon_Achievement.
		switch(inIconId.Substring(0,1)){
			case "b":
				type = E_BundleKind.Icon_Base;
				break;
			case "c":
				type = E_BundleKind.Icon_Characters;
				break;
			case "e":
				type = E_BundleKind.Icon_Equips;
				break;
			case "i":
				type = E_BundleKind.Icon_Items;
				break;
			case "m":
				type = E_BundleKind.Icon_Materials;
				break;			
			case "o":
				type = E_BundleKind.Icon_Others;
				break;
			case "s":
				type = E_BundleKind.Icon_ShopItem;
				break;
		}
		int _idx = inIconId.IndexOf("/");
		string _imageName = inIconId;
		// Only the text after the first slash names the image, e.g. "c/abc" gives "abc"; a slash
		// at index 0 is left in place, since _idx must be above 0.
		if(_idx > 0){
			_idx += 1;
			_imageName = inIconId.Substring(_idx , inIconId.Length - _idx);
		}
		// For an empty id the method returns before this call, so inCallback is never invoked
		// then.
		ManagerBundle.GameBundle.GetSpriteAsync(_imageName, type, inCallback);
	}
	
	/// <summary>
	/// achievemnet sortorder
	/// </summary>
	/// <value>The sort order.</value>
	public int SortOrder {
		get{
			// Claimable entries rank highest (2), unclaimable ones next (1) and claimed ones
			// lowest (0), so a descending sort lists claimable entries first.
			if(Status==1)
				return 2;
			else if(Status==2)
				return 0;
			else return 1;
		}
	}
	
	
	//====== Quick Accesser
	public int DataID{get{return Info.ID;}}
	public string Name{get{return Info.Name;}}
	public int MaxValue{get{return Info.MaxValue;}}
	public string Description{get{return Info.Description;}}
	public E_OwnerKind GiftKind {get {return Info.GiftKind;}}
	public int GiftID{get{return Info.GiftID;}}
	public int GiftValue{get{return Info.GiftValue;}}
	public bool bDaily{get{return Info.bDaily;}}
	public E_AchievementKind AchievementKind{get{return Info.AchievementKind;}}
	public int RequestTypeID{get{return Info.RequestTypeID;}}
	public int RequestPreAchievementID{get{return Info.RequestPreAchievementID;}}
}
