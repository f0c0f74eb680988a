/*
 * Shows one recipe node: its item icon, stars, attack marker, event lock and learn state, and it
 * owns the links to its children. Refresh binds the data and registers this icon as Data.Icon,
 * which RecipeChildLinks reads for child positions. RefreshLearn repaints only the parts that
 * depend on state, and RefreshLink redraws the connectors.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine.UI;

namespace UGui
{
	public class RecipeIcon:MonoBehaviour
	{
		public Image					EmptyPrefab;
		public GameObject				EmptyRoot;
		public Image 					ImageIcon;
		public Button					ButtonIcon;
		public GameObject 				ImageFocus;
		public Image					ImageCanLearn;
		public EnumIcon					PropertyIcon;
		public EnumIcon					AttackIcon;
		public EnumColor 				ImageParentLink;
		public RecipeChildLinks			ChildLinks;
		public ImageMaterialSwapRecursive BlackWhiteSwap;
		public StarUI					StarUi;
		public EnumIcon					LockImage;

		public RecipeData				Data{get;protected set;}
		public List<RecipeIcon>			ChildIcons{get;protected set;}
		public bool						Learned{get;protected set;}
		/// <summary>
		/// CanLearn has no field of its own; it lives in the active state of ImageCanLearn.
		/// </summary>
		public bool						CanLearn{get{return ImageCanLearn.GetActive();}set{ImageCanLearn.SetActive(value);}}
		public bool						Focus	{get{return ImageFocus.GetActive();}set{UIHelper.SetActive(ImageFocus, value);}}

		public void Refresh(RecipeData inData)
		{
			Data				= inData;
			// Data is set before the null check, so passing null clears the binding and leaves the
			// visuals as they were.
			if(Data == null) {return;}

			Data.Icon		= this;
			// Asks for HierarchyWdith copies of EmptyPrefab under EmptyRoot.
			GameObjectExtensions.GetComponentsInChildren<Image>(EmptyRoot.gameObject, EmptyPrefab, Data.HierarchyWdith);
			RefreshLearn();
			ManagerBundle.GameBundle.GetSpriteAsync(Data.ItemData.IconID, E_BundleKind.Icon_Items, ImageIcon, true);
			AttackIcon.SetActive(Data.ItemData.IsAttackType);
			StarUi.SetStar(Data.ItemData.Star);
			Focus				= false;
			var showLock = (Data.Info.RequestEventID != 0);
			LockImage.SetActive(showLock);
			if (showLock)
			{
				// Enum 0 means the event is still pending, and 1 means it is done.
				LockImage.SetEnum(Data.IsEventLocked ? 0 : 1);
			}
		}
		public void RefreshLearn()
		{
			Learned				= Data.Learned;
			CanLearn			= Data.CheckCanLearn();
			BlackWhiteSwap.Active = (!Learned);
			ImageParentLink.SetActive(!Data.IsRoot);
			// The parent link is coloured when the recipe is learned or learnable, while the
			// property icon is coloured only when it is learned.
			ImageParentLink.SetEnum((Learned || CanLearn) ? (int)Data.Property : (int)E_Property.None);
			PropertyIcon.SetEnum((Learned) ? (int)Data.Property : (int)E_Property.None);
			ChildLinks.RefreshLearnColor(Data.Childs);
		}
		public void RefreshLink()
		{
			ChildLinks.Refresh(Data.Childs);
		}
	}
}
