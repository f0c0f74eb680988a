/*
 * Draws the connectors from a recipe icon down to each child's icon. It clones one segment per
 * child, picks the segment by horizontal canvas offset and stretches it, and adds a shared middle
 * segment. Refresh needs the child icons already placed and registered as RecipeData.Icon.
 * RefreshLearnColor then tints the segments and relies on Images keeping the same order as the
 * child list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
	public class RecipeChildLinks:MonoBehaviour
	{
		public float 			WidthAdjust;
		public EnumColor		ImageLeft;
		public EnumColor		ImageRight;
		public EnumColor 		ImageMiddle;
		public EnumColor 		ImageMiddleOne;
		public RecipeIcon		Owner;

		public EnumColor 		ExtraMiddle;
		public List<EnumColor>	Images{get;protected set;}

		public void Refresh(List<RecipeData> inChildDatas)
		{
			// The template images are hidden, and only clones are shown.
			UIHelper.SetActive(ImageLeft,		false);
			UIHelper.SetActive(ImageRight,		false);
			UIHelper.SetActive(ImageMiddle,		false);
			UIHelper.SetActive(ImageMiddleOne,	false);

			if(Images == null)
			{
				Images = new List<EnumColor>();
			}
			// Clones from an earlier Refresh are destroyed, so repeated calls don't pile up
			// segments.
			if(Images.Count > 0)
			{
				foreach(var icon in Images)
				{
					Destroy(icon.gameObject);
				}
				Images.Clear();
			}

			// ExtraMiddle is created only once, and its template is chosen by the child count at
			// that first call.
			if(ExtraMiddle == null)
			{
				ExtraMiddle = (EnumColor)Instantiate((inChildDatas.Count == 1) ? ImageMiddleOne : ImageMiddle);
				ExtraMiddle.transform.SetParent(transform, false);
			}

			var pos		= CanvasControl.Instance.WorldToCanvasPoint(transform.position);
			foreach(var child in inChildDatas)
			{
				var chilPos		= CanvasControl.Instance.WorldToCanvasPoint(child.Icon.transform.position);				
				var delta		= pos - chilPos;
				var absDeltaX	= Mathf.Abs(delta.x);
				EnumColor icon;
				// A child within 20 canvas units counts as straight below. For example, delta.x 15
				// gives a middle piece, while delta.x 60 gives a left piece of width 60 +
				// WidthAdjust.
				if(absDeltaX < 20)
				{
					icon = (EnumColor)Instantiate(ImageMiddleOne);
				}
				else if(delta.x > 0)
				{
					icon = (EnumColor)Instantiate(ImageLeft);
					var img = icon.GetComponent<Image>();
					if(img != null)
					{
						img.rectTransform.SetWidth(absDeltaX + WidthAdjust);
					}
				}
				else
				{
					icon = (EnumColor)Instantiate(ImageRight);
					var img = icon.GetComponent<Image>();
					if(img != null)
					{
						img.rectTransform.SetWidth(absDeltaX + WidthAdjust);
					}
				}
				icon.transform.SetParent(transform, false);
				icon.gameObject.SetActive(true);
				Images.Add(icon);
			}
			if(ExtraMiddle != null)
			{
				// As last sibling the middle segment draws above the others; turning the object
				// off and on makes Unity rerun OnDisable and OnEnable on it and its components.
				ExtraMiddle.transform.SetAsLastSibling();
				ExtraMiddle.gameObject.SetActive(inChildDatas.Count > 0);
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			}

			RefreshLearnColor(inChildDatas);
		}
		public void RefreshLearnColor(List<RecipeData> inChildDatas)
		{
			if(Images == null){return;}

			if(ExtraMiddle != null)
			{
				// The middle segment takes the owner's property colour only once the owner is
				// learned; otherwise it uses None.
				ExtraMiddle.SetEnum((Owner.Learned) ? (int)Owner.Data.Property : (int)E_Property.None);
			}
			for(int i=0; i< Images.Count; i++)
			{
				var icon	= Images[i];

				// Children are indexed by the position in Images, so the list passed here must
				// match the one given to Refresh.
				var data	= inChildDatas[i];
				icon.SetEnum((Owner.Learned && !data.IsEventLocked) ? (int)Owner.Data.Property : (int)E_Property.None);
			}
		}
	}
}
