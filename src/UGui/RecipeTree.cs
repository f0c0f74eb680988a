/*
 * Holds one page's tree: a RecipeHierarchyLevel for each depth, plus a flat list of all icons in
 * row order used for focus and searching. Links are drawn at most once after each Refresh, at the
 * end of the frame following the first RefreshLink call, because link widths come from laid-out
 * icon positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UGui
{
	public class RecipeTree:MonoBehaviour
	{
	    public List<RecipeIcon>			TreeIcons{get;protected set;}
		public RecipeHierarchyLevel 	LevelPrefab;
		public List<RecipeHierarchyLevel> HierarchyLevels{get;protected set;}
		public RecipeIcon 				FocusIcon{get;protected set;}
	    public bool                     IsFirstTime { get; protected set; }

		public void Refresh(RecipeHierarchyData inData)
		{
		    IsFirstTime = true;
			// One level object is made per depth slot of the data.
			HierarchyLevels			= GameObjectExtensions.GetComponentsInChildren<RecipeHierarchyLevel>(gameObject, LevelPrefab, inData.HierarchyDatas.Length);
			TreeIcons				= new List<RecipeIcon>();
			int iconId				= 0;
			for(int i=0; i< inData.HierarchyDatas.Length; i++)
			{
				var hierarchyData	= inData.HierarchyDatas[i];
				var level			= HierarchyLevels[i];
				level.name			= "RecipeHierarchyLevel_" + i;
				level.Refresh(hierarchyData, TreeIcons, ref iconId);
			}
		}
		public void SetFocus(RecipeIcon inIcon)
		{
			foreach(var icon in TreeIcons)
			{
				// Focus is written on every icon, so at most one stays highlighted.
				icon.Focus		= (icon == inIcon);
			}

			FocusIcon			= inIcon;
		}

	    public void RefreshLink()
	    {
	        // Refresh resets IsFirstTime, so links are drawn once per Refresh however often the
	        // page is shown.
	        if (!IsFirstTime)
	        {
	            return;
	        }
	        IsFirstTime = false;
            StartCoroutine(ProcessDelayRefreshLink());
	    }
	    protected IEnumerator ProcessDelayRefreshLink()
	    {
            // Waiting for the end of the frame lets layout place the icons before RecipeChildLinks
            // reads their positions.
            yield return new WaitForEndOfFrame();
            foreach (var icon in TreeIcons)
	        {
	            icon.RefreshLink();
	        }
	    }

	    public RecipeIcon FindFirstCanLearn()
	    {
	        // The search goes in row order, so it returns the shallowest learnable recipe.
	        return TreeIcons.Find((x) => x.CanLearn);
	    }
	}
}
