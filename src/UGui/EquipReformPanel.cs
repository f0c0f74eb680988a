/*
 * Runs the equipment reform screen: a sortable list of the player's equipment, an info icon for
 * the focused one, and buttons that open EquipReinforcePanel or EquipEvolutionsPanel. Both
 * sub-panels hide ButtonsRoot while open and call back when they close. Reinforcing rebuilds the
 * whole list, while a successful evolution updates the focused icon and plays success effects.
 * FocusEquip remembers the selection so a rebuild can focus the same equipment again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	using Framework;

	public class EquipReformPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/EquipReformPanel";

		public GeneralIconListUI GeneralIconListUi;
		public SortUI SortUi;
		public GeneralIcon EquipInfo;
		public GameObject ButtonsRoot;
		public Button ButtonReinforce;
		public Button ButtonEvolutions;
		public ParticleSystem IconSuccess;
		public ParticleSystem PropertySuccess;

		public GameObject DescRoot;

		// 關閉Callback
		public Action OnCloseCallback { get; protected set; }

		public System.Collections.Generic.List<GeneralIcon> Icons
		{
			get { return GeneralIconListUi.Icons; }
		}

		public bool Result { get; protected set; }

		public GeneralIcon FocusIcon
		{
			get { return GeneralIconListUi.FocusIcon; }
		}

		public unitEquip OldEquip { get; protected set; }

		public unitEquip NewEquip { get; protected set; }

		public unitEquip FocusEquip { get; protected set; }

		public override void AfterOpen()
		{
			// Starts the EquipReform tutorial, whose finished state EquipEvolutionsPanel reads to
			// waive the coin price.
			Util.FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.EquipReform);
		}

		/// <summary>
		/// 刷新裝備
		/// </summary>
		public void Refresh(unitEquip inFocus, Action inCloseCallback)
		{
			OnCloseCallback = inCloseCallback;

			FocusEquip = inFocus;

			Refresh();

			// Runs after Refresh has set FocusIcon, so the list scrolls to the refocused
			// equipment.
			GeneralIconListUi.ScrollToIcon(FocusIcon);

			if (IconSuccess != null)
				IconSuccess.gameObject.SetActive(false);

			UIHelper.SetActive(IconSuccess, false);
			UIHelper.SetActive(PropertySuccess, false);
		}

		public void ShowDesc(bool inOnOff)
		{
			UIHelper.SetActive(DescRoot, inOnOff);
		}

		public void Refresh()
		{
			var list = ManagerSave.Player.Equips;

			GeneralIconListUi.Refresh(list);

			// 初始化排列組合
			SortUi.Initial(ESortType.SortEquip);
			// Re-sorts through OnButtonSortClicked whenever the sort UI reports a change.
			SortUi.OnSortCallback = OnButtonSortClicked;

			GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);

			if (Icons.Count > 0)
			{
				var selectIcon = GeneralIconListUi.GetIcon(FocusEquip);
				// Falls back to the first icon when GetIcon finds none for FocusEquip.
				GeneralIconListUi.SetFocus(selectIcon ?? Icons[0]);
			}

			RefreshEquipInfo();
		}

		/// <summary>
		/// 刷新目前聚焦圖片
		/// </summary>
		protected void RefreshFocusIcon(unitEquip inEquip)
		{
			if (FocusIcon == null)
				return;

			FocusIcon.Refresh(inEquip);

			RefreshEquipInfo();
		}

		public void RefreshEquipInfo()
		{
			EquipInfo.Refresh(FocusIcon == null ? null : FocusIcon.EquipData);

			// Reinforce needs a level below max, while evolve needs max level and at least one
			// evolution, so at most one of the two buttons is enabled.
			UIHelper.SetInteractable(ButtonReinforce, FocusIcon != null && FocusIcon.EquipData != null && !FocusIcon.EquipData.IsLevelMax);
			UIHelper.SetInteractable(ButtonEvolutions, FocusIcon != null && FocusIcon.EquipData != null && FocusIcon.EquipData.IsLevelMax && FocusIcon.EquipData.Evolutions.Length > 0);
		}

		#region Button

		public void OnIconClicked(GeneralIcon inIcon)
		{
			UIAudioHelper.Play(eAudioType.Select);

			// 按到的跟目前是同一個Icon則不執行任何事
			if (FocusIcon == inIcon)
				return;

			// 刷新聚焦圖示
			GeneralIconListUi.SetFocus(inIcon);

			// Stored so the next full Refresh, such as the one after reinforcing, focuses this
			// equipment again.
			FocusEquip = inIcon.EquipData;

			RefreshEquipInfo();
		}

		/// <summary>
		/// 按裝備強化按鈕
		/// </summary>
		public void OnButtonReinforceClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			if (FocusIcon.EquipData.IsLevelMax)
			{
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Equip_Reinforce_Failed_Level"), null);
				return;
			}

			// Hidden while the sub-panel is open. The close callback shows it again and rebuilds
			// the list so the reinforced values appear.
			UIHelper.SetActive(ButtonsRoot, false);

			var ui = CanvasControl.Instance.ShowPanel<EquipReinforcePanel>(EquipReinforcePanel.Name);
			ui.Refresh(FocusIcon.EquipData.UUID, () =>
			{
				UIHelper.SetActive(ButtonsRoot, true);

				Refresh();
			});
		}

		/// <summary>
		/// 按裝備進化按鈕
		/// </summary>
		public void OnButtonEvolutionsClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			if (FocusIcon.EquipData.Evolutions.Length <= 0)
			{
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Equip_Evolutions_Failed_Length"), null);
				return;
			}

			UIHelper.SetActive(ButtonsRoot, false);

			var ui = CanvasControl.Instance.ShowPanel<EquipEvolutionsPanel>(EquipEvolutionsPanel.Name);
			ui.Refresh(FocusIcon.EquipData.UUID, (bool inResult, unitEquip inEquip) =>
			{
				UIHelper.SetActive(ButtonsRoot, true);

				// FocusIcon is read when the callback runs. Only a successful evolution plays the
				// effects and swaps in the new equipment.
				if (inResult)
					StartCoroutine(ProcessEvolutaionChange(FocusIcon, inEquip));
			});
		}

		/// <summary>
		/// 裝備進化刷新
		/// </summary>
		protected IEnumerator ProcessEvolutaionChange(GeneralIcon inIcon, unitEquip inEquip)
		{
			// FrontMask stays on for the 2 seconds of effects; after that, both particle systems
			// are stopped and hidden.
			UIHelper.SetActive(FrontMask, true);

			IconSuccess.transform.position = inIcon.transform.position;
			UIHelper.SetActive(IconSuccess, true);

			IconSuccess.Play();
			UIHelper.SetActive(PropertySuccess, true);
			PropertySuccess.Play();

			// Swaps the focused icon to the evolved equipment and refreshes the info panel and
			// buttons without rebuilding the list.
			RefreshFocusIcon(inEquip);

			yield return new WaitForSeconds(2.0f);

			IconSuccess.Stop();
			UIHelper.SetActive(IconSuccess, false);
			PropertySuccess.Stop();
			UIHelper.SetActive(PropertySuccess, false);

			UIHelper.SetActive(FrontMask, false);
		}

		/// <summary>
		/// 排序
		/// </summary>
		public void OnButtonSortClicked(SortOption inOption, ESortDirection inDir)
		{
			GeneralIconListUi.Sort<unitEquip>(inOption, inDir);
		}

		public void OnButtonCloseClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);

			OnClosePanel();
		}

		/// <summary>
		/// 關閉面板
		/// </summary>
		private void OnClosePanel()
		{
			if (OnCloseCallback != null)
				OnCloseCallback();

			// Cleared before ClosePanel so the callback runs at most once.
			OnCloseCallback = null;

			ClosePanel(null);
		}

		/// <summary>
		/// 進入 Shop 購買晶石
		/// </summary>
		public void OnButtonAddClicked()
		{
			SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
		}

		#endregion
	}
}
