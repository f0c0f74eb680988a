/*
 * A recipe-learning panel with one tree per element page, built once from RecipesDataManager on
 * the first open. Switching pages shows a single tree, makes it the scroll content and focuses an
 * icon. Clicking an icon fills in the item info, cost, status and prerequisites. The learn button
 * runs checks, an optional confirmation and a server request, and the reply updates the saved mix
 * flags and CP before everything is repainted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Util;
using ZalviMex.NetworkData;
using ZalviMex;
using Obrivel;

namespace UGui
{
	public class RecipesPanel:BaseZalviMexPanel
	{
		public const string		Name = "UGuiPrefabs/RecipesPanel";
		public  RecipeTree      PrefabTree;
		public 	GameObject		TreeRoot;
		public  ScrollRect      ScrollView;
		public ItemInfoUI       InfoUi;
		public Button 			ButtonRecipeLearn;
		public Image 			ImageRecipLearn;
		public Text				TextCp;
        public Text 			TextCpCost;
		public Text				TextLearn;
		public Text 			TextRecipeLearn;
		public List<RecipePreSkill>	RecipePreSkills;

		public enum ERecipesPage
		{
			Earth,
			Fire,
			Ice,
			Thunder,
		}
		protected bool 			FirstTimeOpen=true;
		/// <summary>
		/// The order must match ERecipesPage, because a page index selects both the enum value and
		/// this property.
		/// </summary>
		protected static E_Property[] PageProperties=new E_Property[]{
			E_Property.Earth,
			E_Property.Fire,
			E_Property.Ice,
			E_Property.Thunder,
		};
		public static E_Property GetPageProperty(int inPageIndex)
		{
			return PageProperties[inPageIndex];
		}

		public List<RecipeTree>	RecipeTrees{get;protected set;}
		public RecipeIcon FocusIcon
		{
			get
			{
				return CurrentTree == null ? null : CurrentTree.FocusIcon;
			}
			set
			{
				if(CurrentTree == null)
				{
					return;
				}
				CurrentTree.SetFocus(value);
			}
		}
		public RecipeTree CurrentTree{get;protected set;}

		void OnEnable()
		{
			OnShow();
		}
		public override void BeforeOpen()
		{
			if(!FirstTimeOpen)
			{
				return;
			}
			MakeRecipeTree();
			// Fire is the default page, and FirstTimeOpen stops the trees from being rebuilt when
			// the panel reopens.
			SetDefaultPage((int)ERecipesPage.Fire);
			FirstTimeOpen = false;
		}

	    public override void AfterOpen()
	    {
	        var tutorManager = FrameworkManager.GetFramework<TutorialManager>();
			tutorManager.StartTutorial(E_TutorialFlag.Recipe);
	    }

	    protected void MakeRecipeTree()
		{
			var recipeData = FrameworkManager.GetFramework<RecipesDataManager>();
			// There is one tree per page, and its index lines up with the manager's page data.
			RecipeTrees	= GameObjectExtensions.GetComponentsInChildren<RecipeTree>(
				TreeRoot,
				PrefabTree,
				System.Enum.GetNames(typeof(ERecipesPage))
				.Length
				);
			for(int i=0; i<RecipeTrees.Count; i++)
			{
				var tree		= RecipeTrees[i];
				var property	= GetPageProperty(i);
				var hierarchies	= recipeData.GetPageHierarchyData(i);
				tree.Refresh(hierarchies);
				// Every tree starts hidden, and OnPageShow turns on one.
				tree.gameObject.SetActive(false);
				tree.name				= "RecipeTree_" + property;
			}
		}
		protected override void OnPageShow(int inPageIndex)
		{
			ImageRecipLearn.SetColor(MainBoardUi.ImageBase.color);
			// These are cleared before the loop, so an index that matches no tree leaves no tree
			// and no scroll content.
			CurrentTree	= null;
			ScrollView.content	= null;
			for(int i=0; i<RecipeTrees.Count; i++)
			{
				var recipeTree		= RecipeTrees[i];
				var show			= (i == inPageIndex);
				recipeTree.SetActive(show);
				if(show)
				{
					CurrentTree	= recipeTree;
					ScrollView.content	= CurrentTree == null ? null : CurrentTree.GetComponent<RectTransform>();
					// Link drawing waits until the tree is first shown, since it needs active
					// layout.
					recipeTree.RefreshLink();
				}
			}

			OnShow();
			// The scroll runs after OnShow, so it targets the icon OnShow just focused.
			ScrollToIcon(FocusIcon);
		}
		protected void OnShow()
		{
			// The first learnable icon is preferred, then the first icon; with no icons, focus is
			// left unchanged.
			var firstCanLearn		= CurrentTree == null ? null : CurrentTree.FindFirstCanLearn();
			if(firstCanLearn != null)
			{
				OnIconClicked(firstCanLearn);
			}
			else if(CurrentTree != null && CurrentTree.TreeIcons.Count > 0)
			{
				OnIconClicked(CurrentTree.TreeIcons[0]);
			}
			RefreshPlayerCp();
		}
		public void OnButtonRecipeLearnClicked()
		{
			UIAudioHelper.Play(eAudioType.Select);
			if(FocusIcon == null) {return;}
			DoRecipeLearn(FocusIcon.Data);
		}
		public void OnIconClicked(RecipeIcon inIcon)
		{
			UIAudioHelper.Play(eAudioType.Select);
			FocusIcon		= inIcon;
			RefreshInfo(FocusIcon);
		}

		public void RefreshPlayerCp()
		{
			TextCp.text		= ManagerSave.Player.PlayerCreative.ToString();
		}

		public void RefreshInfo(RecipeIcon inIcon)
		{
			RefreshPlayerCp();
			InfoUi.SetActive(inIcon != null);
			if(inIcon == null)
			{
				InfoUi.Refresh(null);
				ButtonRecipeLearn.SetInteractable(false);
				TextCpCost.SetText("0");
                TextCpCost.SetColor(ColorSetting.Instance.GetTextColor("TextPrice"));
				TextLearn.SetText(string.Empty);
				RefreshPreSkills(null);
			}
			else
			{
				// A learned recipe costs 0, so it always shows as affordable.
				var cp = inIcon.Learned ? 0 : inIcon.Data.Cp;
				var canAfford = cp <= ManagerSave.Player.PlayerCreative;
				TextCpCost.SetText(cp.ToString());
				TextCpCost.SetColor(ColorSetting.Instance.GetTextColor(canAfford ? "TextPrice" : "TextRed"));
				// The button is enabled only when the recipe is affordable, not yet learned and
				// learnable.
				ButtonRecipeLearn.SetInteractable(canAfford && !inIcon.Learned && inIcon.CanLearn);
				InfoUi.Refresh(new unitItem{Info = inIcon.Data.ItemData});
				if(inIcon.Learned)
				{
					TextRecipeLearn.SetText(LocalizeManager.Instance.GetMessage("Recipe_Learned"));
				}
				else
				{
					TextRecipeLearn.SetText(LocalizeManager.Instance.GetMessage((canAfford) ? "Button_RecipeLearn" : "Button_CpNotEnough"));
				}
				if(inIcon.Learned)
				{
					TextLearn.SetText(LocalizeManager.Instance.GetMessage("Recipe_Learned"));
					TextLearn.SetColor(ColorSetting.Instance.GetTextColor("TextWhite"));
				}
				else if(inIcon.CanLearn)
				{
					TextLearn.SetText(LocalizeManager.Instance.GetMessage("Recipe_CanLearn"));
					TextLearn.SetColor(ColorSetting.Instance.GetTextColor("TextGreen"));
				}
				else
				{
					TextLearn.SetText(LocalizeManager.Instance.GetMessage("Recipe_Unlearn"));
					TextLearn.SetColor(ColorSetting.Instance.GetTextColor("TextRed"));
				}
				RefreshPreSkills(inIcon.Data.Parents);
			}
		}

		public void RefreshPreSkills(List<RecipeData> inData)
		{
			// Slots beyond the parent count are cleared with null, and parents beyond the slot
			// count are not shown.
			for(int i=0; i<RecipePreSkills.Count; i++)
			{
				var skill = RecipePreSkills[i];
				RecipeData data = null;
				if(inData != null && i < inData.Count)
				{
					data = inData[i];
				}
				skill.Refresh(data);
			}
		}

		protected void DoRecipeLearn(RecipeData inData)
		{
			// The button's conditions are checked again here before any request is sent.
			if(inData.Learned){return;}
			if(!inData.CheckCanLearn()){return;}
			if(inData.Cp > ManagerSave.Player.PlayerCreative){return;}

			var message = string.Format(
				LocalizeManager.Instance.GetMessage("RecipeLearn_Question"),
				inData.Cp,
				inData.ItemData.Name
				);

			var tutorManager = FrameworkManager.GetFramework<TutorialManager>();
			// Confirmation is asked only after the recipe tutorial is finished; during the
			// tutorial the request goes straight to the server.
			if(tutorManager.IsTutorialFinished(E_TutorialFlag.Recipe))
			{
				MessageBox.ShowConfirmMessage(
					MessageBox.E_MessageBoxTitle.Question,
					message,
					(bool inResult)=>{
						if(inResult)
						{
							ConnectLearn(inData);
						}
					},
					new PlayerHaveUI.OwnerKindParam{
						Kind = E_OwnerKind.CreativePoint,
					}
				);
			}
			else
			{
				ConnectLearn(inData);
			}
			
		}
		protected void ConnectLearn(RecipeData inData)
		{
			var request = new JSONObject();
			request.AddField("id", inData.Info.ID);
			ManagerConnect.Revision.DoSkillTree(
				request,
				(JSONObject _callback)=>{
					var title = MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning);
					// An error reply stops here, with no save or UI change.
					if(!ManagerInfo.ServerCallbackCheck(title, _callback))
					{
						return;
					}
					UIAudioHelper.Play(eAudioType.MixStart);

					var newMixId = _callback.GetIntValue("id");
					
					// A non-positive id in the reply is treated as nothing learned.
					if(newMixId <= 0) { return; }
					var newCp = _callback.GetIntValue("cp");

					var isMixOwned = ManagerSave.Flags.IsMixExist(newMixId);
					if (!isMixOwned)
					{
						// The save flag is added only when missing, at level 1.
						ManagerSave.Flags.SetMixData(new MixData { flags_mixtable_id = newMixId, lv=1 });
					}
					// The spent amount is old CP minus new CP; for example, 500 to 300 logs 200.
					var deltCp = ManagerSave.Player.PlayerCreative - newCp;
					ManagerSave.Player.PlayerCreative = newCp;

					Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.DoRecipeLearn.ToString(),newMixId.ToString(), string.Empty, deltCp);

					// Every icon in the tree is repainted, since learning one recipe can make its
					// children learnable.
					foreach(var icon in CurrentTree.TreeIcons)
					{
						icon.RefreshLearn();
					}
					RefreshInfo(FocusIcon);

					var result			= CanvasControl.Instance.ShowPanel<MixItemResultPanel>("UGuiPrefabs/MixItemResultPanel");
					result.Refresh(inData.Info.ID, 3);
				}
			);
		}

		public void ScrollToIcon(RecipeIcon inIcon)
		{
			if(inIcon == null) { return; }
			// The layer count is clamped to at least 1 so the division below never divides by
			// zero.
			var layerCount	= Mathf.Clamp(CurrentTree == null ? 0 : CurrentTree.HierarchyLevels.Count, 1, int.MaxValue);
			// A position of 1 is the top. With 5 levels, an icon at level 4 scrolls to 0 (the
			// bottom), and one at level 2 scrolls to 1 - 2/5 = 0.6.
			if(inIcon.Data.HierarchyLevel >= layerCount - 1)
			{
				ScrollView.verticalNormalizedPosition = 0;
			}
			else
			{
				ScrollView.verticalNormalizedPosition = 1.0f - Mathf.Clamp((float)inIcon.Data.HierarchyLevel/(float)layerCount, 0f, 1f);
			}
		}
	}
}
