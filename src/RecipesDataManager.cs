/*
 * Builds the recipe graph once, at construction, in a fixed order. First it makes one RecipeData
 * per skill tree, then links parents and children through PreSkills, then groups the nodes by
 * depth for each page. Relink must run before MakeHierarchyDatas, because roots, levels and widths
 * all come from those links. The result is indexed first by page, then by depth level.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;
using ZalviMex.NetworkData;
using UGui;
using System;

public class RecipeHierarchyData
{
	public List<RecipeData>[]	HierarchyDatas;
}
public class RecipesDataManager:Framework
{
	public List<RecipeData>		RecipeDatas;
	public RecipeHierarchyData[]PropertyHierarchyDatas;
	public RecipesDataManager()
	{
		Initial();
	}
	protected void Initial()
	{
		RecipeDatas	= new List<RecipeData>();
		var skills	= ManagerData.GameData.SkillTrees;
		foreach(var tree in skills)
		{
			var node = new RecipeData(tree);
			RecipeDatas.Add(node);
		}

		Relink();
		MakeHierarchyDatas();
	}

	public RecipeData GetRecipe(int inId)
	{
		// Non-positive ids mean "no recipe", and Relink skips the same values. Lookup is linear
		// and returns null when no id matches.
		if(inId <= 0) {return null;}
		return RecipeDatas.Find((x)=>{return x.Info.ID == inId;});
	}

	protected void Relink()
	{
		foreach(var child in RecipeDatas)
		{
			foreach(var parentId in child.Info.PreSkills)
			{
				if(parentId <= 0) {continue;}
				var parentData = GetRecipe(parentId);
				if(parentData == null) {continue;}
				// Linking both directions lets each node walk up for prerequisites and down for
				// layout.
				child.AddParent(parentData);
				parentData.AddChild(child);
			}
		}
	}
	protected void MakeHierarchyDatas()
	{
		// There is one hierarchy per ERecipesPage value, and page index i maps to its property
		// through RecipesPanel.GetPageProperty.
		var pageCount = Enum.GetNames(typeof(RecipesPanel.ERecipesPage)).Length;
		PropertyHierarchyDatas = new RecipeHierarchyData[pageCount];
		for(int i=0; i<pageCount; i++)
		{
			var pageProperty = RecipesPanel.GetPageProperty(i);
			PropertyHierarchyDatas[i] = MakePropertyHierarchyData(pageProperty);
		}

		foreach(var data in RecipeDatas)
		{
			// Width is the larger of leaf paths below and root paths above. For example, 2 leaves
			// below and 3 roots above gives Mathf.Max(2, 3) = 3.
			data.HierarchyWdith = Mathf.Max(data.GetChildCountRecursive(), data.GetParentCountRecursive());
		}
	}
	protected RecipeHierarchyData MakePropertyHierarchyData(E_Property inProperty)
	{
		var rs 				= new RecipeHierarchyData();
		// Only the roots are filtered by property; nodes under them are reached through Childs
		// whatever their own property.
		var roots			= RecipeDatas.FindAll((x)=>{return (x.Property == inProperty) && x.IsRoot;});
		int maxLevel		= 0;

		MakeHierarchyRecursive(roots, 0, ref maxLevel);

		// The array covers levels 0 to maxLevel inclusive, and each slot is filled lazily below.
		int count					= maxLevel + 1;
		rs.HierarchyDatas			= new List<RecipeData>[count];
		FillHierarchyRecursive(rs, roots);

		return rs;
	}
	protected void MakeHierarchyRecursive(List<RecipeData> inDatas, int inLevel, ref int outMaxLevel)
	{
		foreach(var data in inDatas)
		{
			// A level only ever grows, so a node reached by paths of different lengths keeps the
			// deepest. For example, a child of a root (level 1) that is also a child of another
			// level-1 node ends at level 2.
			if(inLevel > data.HierarchyLevel)
			{
				data.HierarchyLevel = inLevel;
			}

			if(inLevel > outMaxLevel)
			{
				outMaxLevel = inLevel;
			}

			// Children start from the node's stored level plus one, not inLevel plus one, so a
			// deeper level already recorded carries down to the children.
			MakeHierarchyRecursive(data.Childs, data.HierarchyLevel + 1, ref outMaxLevel);
		}
	}
	protected void FillHierarchyRecursive(RecipeHierarchyData inHierarchyData, List<RecipeData> inRecipes)
	{
		foreach(var data in inRecipes)
		{
			// Each level's list is created on first use, and Contains keeps a node that is
			// reachable from two parents from appearing twice.
			var dataList	= inHierarchyData.HierarchyDatas[data.HierarchyLevel];
			if(dataList == null)
			{
				dataList	= new List<RecipeData>();
				inHierarchyData.HierarchyDatas[data.HierarchyLevel] = dataList;
			}
			if(!dataList.Contains(data))
			{
				dataList.Add(data);
			}
			if(data.Childs.Count > 0)
			{
				FillHierarchyRecursive(inHierarchyData, data.Childs);
			}
		}
	}

	public RecipeHierarchyData GetPageHierarchyData(int inPageIndex)
	{
		// The index must be within the page count built in MakeHierarchyDatas.
		return PropertyHierarchyDatas[inPageIndex];
	}
}
