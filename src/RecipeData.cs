/*
 * Wraps one skill-tree entry as a node in a prerequisite graph. It resolves the entry's mix and
 * the item that mix gives, and answers whether the recipe is learned or learnable from save flags
 * and event progress. Parents and Childs start empty and are filled afterwards through AddParent
 * and AddChild. The recursive counts over those links give a width used when laying the node out.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviMex.NetworkData;

public class RecipeData
{
	public List<RecipeData>	Parents = new List<RecipeData>();
	public List<RecipeData> Childs	= new List<RecipeData>();

	public RecipeData(baseSkilltree inSkillTree)
	{
		Info		= inSkillTree;
		MixData     = ManagerData.GameData.GetMix(Info.MixId);
		if(MixData.IsEmpty)
		{
			ItemData = default(baseItem);
		}
		else
		{
			ItemData = ManagerData.GameData.GetItem(MixData.Gift.GiftID);
		}
	}

	public baseSkilltree	Info{get;protected set;}
	public E_Property		Property{get{return Info.Property;}}
	public int				MixId	{get{return Info.MixId;}}
	public int				Cp		{get{return Info.Cp;}}

	public baseMix			MixData{get;protected set;}
	public baseItem 		ItemData{get;protected set;}

	public bool 			IsRoot	{get{return Parents.Count <= 0;}}
	public bool             IsTail  {get{return Childs.Count <= 0;}}
	public bool				Learned	{get{return ManagerSave.Flags.IsMixExist(MixId);}}

	public bool CheckCanLearn()
	{
		if(Learned){return false;}
		// A root only needs its event requirement, where a RequestEventID of 0 means there is
		// none.
		if(Parents.Count <= 0){return Info.RequestEventID == 0 || Util.EventHelper.CheckEventHasDone(Info.RequestEventID);}
		bool allFatherLearned = true;
		foreach(var parent in Parents)
		{
			// The &= keeps checking every parent, and one unlearned parent makes the result false.
			allFatherLearned &= ManagerSave.Flags.IsMixExist(parent.MixId);
		}
		if (Info.RequestEventID != 0)
		{
			allFatherLearned &= Util.EventHelper.CheckEventHasDone(Info.RequestEventID);
		}
		return allFatherLearned;
	}

	public UGui.RecipeIcon Icon{get;set;}
	public int HierarchyLevel{get;set;}
	public int HierarchyWdith{get;set;}

	public void AddChild(RecipeData inData)
	{
		if(inData == null) {return;}
		if(inData.Info.IsEmpty) {return;}
		// Duplicates are matched by Info.ID rather than by reference, so linking the same pair
		// twice adds nothing; entries whose Info is empty are never linked.
		if(Childs.Exists((x)=>{return x.Info.ID == inData.Info.ID;})){return;}
		Childs.Add(inData);
	}
	public void AddParent(RecipeData inData)
	{
		if(inData == null) {return;}
		if(inData.Info.IsEmpty) {return;}
		if(Parents.Exists((x)=>{return x.Info.ID == inData.Info.ID;})){return;}
		Parents.Add(inData);
	}
	public int GetChildCountRecursive()
	{
		// A leaf counts as 1, so the result is the number of paths down to leaves. For example, a
		// node with a leaf child A and a child B that has three leaf children gives 1 + 3 = 4.
		if(Childs.Count == 0){return 1;}
		int rs = 0;
		foreach(var data in Childs)
		{
			rs += data.GetChildCountRecursive();
		}
		return rs;
	}
	public int GetParentCountRecursive()
	{
		// The same rule applies upward, so the result counts paths up to roots.
		if(Parents.Count == 0){return 1;}
		int rs = 0;
		foreach(var data in Parents)
		{
			rs += data.GetParentCountRecursive();
		}
		return rs;
	}

	public bool IsEventLocked
	{
		get
		{
			// A zero or negative event id means no requirement, so the recipe is never
			// event-locked.
			if (Info.RequestEventID <= 0)
			{
				return false;
			}
			return !Util.EventHelper.CheckEventHasDone(Info.RequestEventID);
		}
	}
}
