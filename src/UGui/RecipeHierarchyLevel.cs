/*
 * Fills one depth row of a tree with one icon per recipe at that depth, reusing or creating
 * children from IconPrefab. Each icon is added to the tree-wide list and named from a counter that
 * runs across all rows.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviMex.NetworkData;

namespace UGui
{
	public class RecipeHierarchyLevel:MonoBehaviour
	{
		public RecipeIcon		 		IconPrefab;
		public List<RecipeIcon>			Icons;

		string 				_prefabName	= string.Empty;
		public void Refresh(List<RecipeData> inDatas, List<RecipeIcon> inTreeIconsList, ref int outIconId)
		{
			if(string.IsNullOrEmpty(_prefabName))
			{
				_prefabName = IconPrefab.name;
			}
			Icons			= GameObjectExtensions.GetComponentsInChildren<RecipeIcon>(gameObject, IconPrefab, inDatas.Count);
			for(int i=0; i<inDatas.Count; i++)
			{
				var icon		= Icons[i];
				var data		= inDatas[i];
				icon.Refresh(data);

				inTreeIconsList.Add(icon);
				// Because outIconId carries across rows, names stay unique per tree. For example,
				// 3 icons on row 0 and 2 on row 1 get suffixes 0 to 4.
				icon.name		= _prefabName + "_" + (outIconId++);
			}
		}
	}
}
