/*
 * Lets the player pick a payment method for investing in a guild product, previews the experience
 * and levels it would add, and sends the request. BeforeOpen builds one icon per donate table
 * entry and must run before Refresh. Refresh stores the product id and callback and preselects a
 * method from player prefs. The callback gets false on cancel and true with the response on a
 * successful request.
 */
using UGui;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZalviMex.NetworkData;

namespace ZalviMex
{
	public class InvestPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/InvestPanel";
		public const string SaveLastInvestMethodKey = "InvestIdx";

		public GameObject Container;
		public InvestMethodIcon InvestIcon;
		public Button OkButton;
		public Button CancelButton;
		public Text ItemNameText;
		public Text LevelText;
		public Text ChangeLevelText;
		public Text ExpText;
		public Text AddExpText;
		public Image OldExpImage;
		public Image NewExpImage;
		public ParticleSystem Vfx;

		protected List<InvestMethodIcon> Icons;
		InvestMethodIcon mFocusIcon;
		public InvestMethodIcon FocusIcon
		{
			get
			{
				return mFocusIcon;
			}
			set
			{
				mFocusIcon = value;
				// Setting null clears the focus marker on every icon; Icons must already be built.
				for (int i = 0; i < Icons.Count; ++i)
					Icons[i].Focus = mFocusIcon == Icons[i];
			}
		}

		int mTempProductId;
		Action<bool, ResponseGetProduct> mCallback;
		public override void BeforeOpen()
		{
			var icons = GuildItemTableData.DonateMap;
			Icons = Container.GetComponentsInChildren<InvestMethodIcon>(InvestIcon, icons.Count);
			for (int i = 0; i < Icons.Count; ++i)
			{
				Icons[i].Refresh(icons[i]);
			}
			if (Vfx != null)
				Vfx.Stop();
		}

		public void Refresh(int inInvestMethod, Action<bool, ResponseGetProduct> inCallback )
		{
			mTempProductId = inInvestMethod;
			mCallback = inCallback;
			if (Icons == null)
				return;
			// A missing key reads as 0, so the first icon is chosen on first use.
			var prevId = PlayerPrefs.GetInt(SaveLastInvestMethodKey);
			// prevent the array index out of bound
			if (Icons.Count > prevId)
			{
				OnMethodIconClicked(Icons[prevId]);
			}
			else if (Icons.Count > 0)
			{
				OnMethodIconClicked(Icons[0]);
			}
		}

		public override void OnBackButtonClicked()
		{
			ClosePanel();
		}

		#region Button Event
		public void OnButtonMethodIconClicked(InvestMethodIcon inMethod)
		{
			UIAudioHelper.Play(eAudioType.Select);
			OnMethodIconClicked(inMethod);	
		}

		protected void OnMethodIconClicked(InvestMethodIcon inMethod)
		{
			FocusIcon = inMethod;
			// The OK button follows whether the player can afford the focused method, even when
			// the preview below exits early.
			UIHelper.SetInteractable(OkButton, FocusIcon.ResourceEnougth);
			#region Show Add Exp
			var productData = ManagerData.GameData.GetGuildItemData(mTempProductId);
			if (productData == null)
				return;
			var itemData = ManagerData.GameData.GetItem(productData.ItemId);
			int oldLevel = ManagerSave.Player.GetProductLevel(mTempProductId);
			int oldExp = ManagerSave.Player.GetProductExp(mTempProductId);
			int maxLevel = productData.GetMaxLevel();
			int addExp = FocusIcon.Data.Exp;
			int newLevel = oldLevel;
			int newExp = oldExp + addExp;
			// Carries overflow experience across levels until it is below the current level's cap
			// or max level is reached. For example, level 1 with 80 exp plus 50, with caps 100 and
			// 200, gives level 2 with 30 exp, so ExpText shows 30/200.
			for (; newLevel < maxLevel; newExp -= productData.GetCuttentMaxExp(newLevel), ++newLevel)
				if (newExp < productData.GetCuttentMaxExp(newLevel))
					break;

			bool levelChanged = oldLevel != newLevel;
			int requireExp = productData.GetCuttentMaxExp(newLevel);
			UIHelper.SetText(ItemNameText, itemData.Name);
			UIHelper.SetText(LevelText, string.Format("Lv.{0}", oldLevel));
			UIHelper.SetText(AddExpText, string.Format("+{0}", addExp));
			UIHelper.SetActive(ChangeLevelText, levelChanged);
			UIHelper.SetText(ChangeLevelText, levelChanged ? string.Format("+{0}", newLevel - oldLevel) : string.Empty);
			UIHelper.SetText(ExpText, newLevel == maxLevel ? "Max" : string.Format("{0}/{1}", newExp, requireExp));
			// After a level-up the old bar is emptied, since its experience belonged to an earlier
			// level; both bars use the new level's requirement.
			if (levelChanged)
			{
				UIHelper.SetFillAmount(OldExpImage, 0);
				UIHelper.SetFillAmount(NewExpImage, (float)newExp / (float)requireExp);
			}
			else
			{
				UIHelper.SetFillAmount(OldExpImage, (float)oldExp / (float)requireExp);
				UIHelper.SetFillAmount(NewExpImage, (float)newExp / (float)requireExp);
			}

			#endregion
		}

		public void OnButtonCancelClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);
			ClosePanel();
			if (mCallback != null)
				mCallback(false, null);
		}

		public void OnButtonOKClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);
			if (FocusIcon == null)
				return;

			// The chosen method's id is saved before the request is sent, so it is kept even if
			// the request fails.
			PlayerPrefs.SetInt(SaveLastInvestMethodKey, FocusIcon.Data.Id);
			ManagerConnect.Guild.RequestInvest(mTempProductId, FocusIcon.Data.Id, (ret, response) =>
			{
				// The panel closes whether or not the request succeeded; on failure the callback
				// is not called.
				ClosePanel();
				if (ret == false)
					return;
				UIAudioHelper.Play(eAudioType.EquipUp);
				if (mCallback != null)
					mCallback(true, response);
				GuildHelper.GALog("Invest", mTempProductId + "_" + FocusIcon.Data.Id);
			});
		}
		#endregion
	}
}
