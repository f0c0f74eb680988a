/*
 * Shows the player's name, supporter character portrait and coin and crystal counts. Taps on the
 * header, coin and crystal open the character info and shop panels. Refresh reads everything from
 * the saved player data, so it must be called again after that data changes. Its flag chooses
 * between UpdateCount, which also plays the gold-up sound, and SetCount.
 */
namespace UGui
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;

	public class InspectPanel : BaseUiPanel
    {
		public const string Name = "UGuiPrefabs/InspectPanel";

		public GameObject MainRoot;
		public bool Show
		{
			get
			{
				return UIHelper.GetActive(MainRoot);
			}
			set
			{
				UIHelper.SetActive(MainRoot, value);
			}
		}

		public Image ImageHeader;
		public Text TextName;
		public Text TextCoin;
		public Text TextCrystal;

		public CountNumberUI CountCoinUi;
		public CountNumberUI CountCrystalUi;
		public FocusEffectUI FocusEffectCoin;
		public FocusEffectUI FocusEffectCrystal;
		public FocusEffectUI FocusEffectTest;

		public ParticleSystem NewCharacterEffect;
		public Text TextLabel;
		public ImageMaterialSwapRecursive BWControl;
		public DOTweenAnimation DoTweenMove;
		public BiscuitUI BiscuitUi;

		#region Action
		/// <summary>
		/// Left empty so the back button has no effect while this panel is showing.
		/// </summary>
		public override void OnBackButtonClicked()
		{
		}
		#endregion

		#region Refresh
		public void Refresh(bool inUpdateCount = true)
		{
			RefreshNewCharacter();
			UIHelper.SetText(TextName, ManagerSave.Player.PlayerName);
			RefreshHeader(ManagerSave.Player.PlayerSupporter);
			if (inUpdateCount)
				UpdateCount();
			else
				SetCount();
		}

		public void PlayMove(bool inOnOff)
		{
			if (inOnOff)
				DoTweenMove.DOPlayForward();
			else
				DoTweenMove.DOPlayBackwards();
		}

		public void UpdateCount()
		{
			UIAudioHelper.Play(eAudioType.ToyGoldUp);
			CountCoinUi.UpdateNumber(ManagerSave.Player.PlayerCoin);
			CountCrystalUi.UpdateNumber(ManagerSave.Player.PlayerCrystal);
		}

		public void SetCount()
		{
			CountCoinUi.SetNumber(ManagerSave.Player.PlayerCoin);
			CountCrystalUi.SetNumber(ManagerSave.Player.PlayerCrystal);
		}

		/// <summary>
		/// Looks the character up by id and loads its icon sprite asynchronously into the header
		/// image, so the image may change after this returns.
		/// </summary>
		public void RefreshHeader(int inCharacterId)
		{
			var itemData = ManagerData.GameData.GetCharacter(inCharacterId);
			ManagerBundle.GameBundle.GetSpriteAsync(itemData.IconID, E_BundleKind.Icon_Characters, ImageHeader);
		}

		#endregion

		#region Button Event

		public void OnButtonHeadClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);
			Debug.Log("Inspect Head Clicked");
			if (!TutorialManager.CanShowCharacterInfo())
				return;

			// Opening the portrait clears the new-character list and hides the hint effect before
			// the lock check, so both happen even if the team editor is locked.
			if(ManagerSave.Player.NewCharacters.Count>0)
			{
				ManagerSave.Player.ClearNewCharacter();
				RefreshNewCharacter();
			}


			if (SystemSwitchHelper.IsLock(eSystemSwitchType.EditorTeam))
			{
				SystemSwitchHelper.ShowLockMessage();
			}
			else
			{
				var panel = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>(CharacterInfoPanel.Name);
				panel.Refresh(ZalviMex.eEditorTeamMode.Normal);
				panel.SetDefaultPage(0);
			}
		}


		public void OnButtonCoinClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);
			SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
		}

		public void OnButtonCrystalClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);
			SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.Crystal);
		}



		public void OnTestClicked()
		{
			var m = Input.mousePosition;
			// Converts the mouse's screen position to a world point through the canvas camera, so
			// the focus effect plays where the pointer is.
			var pos = CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(m);
			FocusEffectTest.Play(pos);
		}
		#endregion



		public void RefreshNewCharacter()
		{
			// The hint effect shows when there are new characters or usable character fragments.
			// When the tutorial blocks character info, the black-and-white control is turned on
			// and the label hidden.
			UIHelper.SetActive(NewCharacterEffect, ManagerSave.Player.NewCharacters.Count > 0 || ManagerSave.Player.CharacterFragmentUseable);
			bool canShow = TutorialManager.CanShowCharacterInfo();
			this.BWControl.Active = !canShow;
			UIHelper.SetActive(TextLabel, canShow);
		}
	}
}
