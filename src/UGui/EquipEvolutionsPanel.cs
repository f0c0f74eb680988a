/*
 * Runs the equipment evolution dialog opened from EquipReformPanel. Refresh loads the player's
 * equipment by UUID and lists its evolution targets. Each focus change builds a simulated level-1
 * target, which drives the material list, info icon, price and confirm button. Confirming sends
 * the evolution request, applies the server's reply to the save data and closes the panel.
 * AfterClose then hands the result and the new equipment to the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	using Framework;

	public class EquipEvolutionsPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/EquipEvolutionsPanel";

		public EquipEvolutionFormulaListUI ListUi;
		public EquipEvolutionMaterialListUI MaterialListUi;
		public GeneralIcon EquipInfo;
		public Text TextCoinCost;
		public Text TextCoin;
		public Button ButtonConfirm;

		public Image ImageInfoBg;

		// 關閉 Callback是否可以進化的結果
		private bool _result;

		// 回傳結果的裝備資料
		private unitEquip _resultEquip;

		public string EquipUUID { get; protected set; }

		public unitEquip Equip { get; protected set; }

		public Action<bool, unitEquip> CloseCallback { get; protected set; }

		// 欲進化的新裝備，當作資料模擬顯示在 List 和 Material 上
		public unitEquip EvolutionEquip { get; protected set; }

		public EquipEvolutionFormulaUI FocusIcon
		{
			get { return ListUi.FocusIcon; }
		}

		public override void BeforeOpen()
		{
			// Hides the reform panel's description while this panel is open; BeforeClose shows it
			// again.
			var ui = CanvasControl.Instance.FindPanel<EquipReformPanel>();
			if (ui != null)
				ui.ShowDesc(false);

			UIHelper.SetActive(ImageInfoBg, true);
		}

		public override void BeforeClose()
		{
			var ui = CanvasControl.Instance.FindPanel<EquipReformPanel>();
			if (ui != null)
				ui.ShowDesc(true);

			UIHelper.SetActive(ImageInfoBg, false);
		}

		public void Refresh(string inEquipUUID, Action<bool, unitEquip> inCloseCallback)
		{
			CloseCallback = inCloseCallback;

			// 目前裝備UUID
			EquipUUID = inEquipUUID;

			Equip = ManagerSave.Player.FindEquip(EquipUUID);

			// 設定List
			ListUi.Refresh(Equip);

			// Runs after ListUi.Refresh, which has already focused the first formula icon that
			// RefreshFocus reads.
			RefreshFocus();
		}

		public void OnIconClicked(EquipEvolutionFormulaUI inFormulaUi)
		{
			UIAudioHelper.Play(eAudioType.Select);

			ListUi.SetFocus(inFormulaUi);
			RefreshFocus();
		}

		protected void RefreshFocus()
		{
			// 新建立一個現實用的目標進化裝備
			EvolutionEquip = new unitEquip();
			// This level-1 equipment for the focused evolution ID is used only for display and the
			// checks below; it is never saved.
			EvolutionEquip.Level = 1;
			EvolutionEquip.Info = ManagerData.GameData.GetEquip(FocusIcon.EvolutionId);

			// 刷新裝備的升階List
			MaterialListUi.Refresh(EvolutionEquip);

			// 顯示目前進化的裝備基本資料
			EquipInfo.Refresh(unitEquip.IsNullOrEmpty(EvolutionEquip) ? null : EvolutionEquip);

			// 設定完是否可按進化按鈕
			UIHelper.SetInteractable(ButtonConfirm, CheckCanEvolution(Equip, EvolutionEquip));

			var coin = ManagerSave.Player.PlayerCoin;
			var coinCost = EvolutionEquip.Info.EvolutionPrice;

			// Until the EquipReform tutorial is finished, the shown price is 0. This matches
			// CheckCanEvolution, which skips the coin check in that case.
			if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform))
				coinCost = 0;

			// 刷新目前玩家錢包
			RefreshCoin();

			// 顯示目前進化價格
			UIHelper.SetText(TextCoinCost, string.Format("{0:N0}", coinCost));

			// 如果價格 <= 目前金幣顯示價格顏色否則紅色
			UIHelper.SetColor(TextCoinCost, ZalviMex.ColorSetting.Instance.GetTextColor(coinCost <= coin ? "TextPrice" : "TextRed"));
		}

		public void RefreshCoin()
		{
			UIHelper.SetText(TextCoin, string.Format("{0:N0}", ManagerSave.Player.PlayerCoin));
		}

		/// <summary>
		/// 判斷目前是否可進化功能
		/// </summary>
		/// <returns></returns>
		public static bool CheckCanEvolution(unitEquip inEquip, unitEquip inEvolutionEquip)
		{
			// Checks run in order, and the first failure returns false: equipment present, at max
			// level, target present, enough coins, a non-empty formula, and every material owned
			// in the needed count. For example, a price of 5000 with 3000 coins fails only once
			// the tutorial is finished.
			var isEquipTutorialFinished = Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform);

			// 要強化的裝備為空無法進化
			if (unitEquip.IsNullOrEmpty(inEquip))
				return false;

			// 如果裝備強化資訊不為null但等級尚未滿階無法進化
			if (!inEquip.IsLevelMax)
				return false;

			// 寫入資料為空
			if (unitEquip.IsNullOrEmpty(inEvolutionEquip))
				return false;

			// 如果現有金幣小於進化價錢不給過
			if (inEvolutionEquip.Info.EvolutionPrice > ManagerSave.Player.PlayerCoin
			    && isEquipTutorialFinished)
				return false;

			// 進化材料為空
			if (inEvolutionEquip.Info.Formula == null || inEvolutionEquip.Info.Formula.Length == 0)
				return false;

			// 判斷進化材料數量是否足夠，不足則無法過
			foreach (var gift in inEvolutionEquip.Info.Formula)
			{
				if (gift.GiftCount > gift.OwnerCount)
					return false;
			}

			return true;
		}

		/// <summary>
		/// 產生進化資料與送出 Connect
		/// </summary>
		public void DoEvoluation(unitEquip inEquip, unitEquip inEvolutaionEquip, Action<bool, unitEquip> inCallback)
		{
			var param = new JSONObject();
			param.AddField("equipuuid", inEquip.UUID);
			param.AddField("evolutionid", inEvolutaionEquip.DataID);

			// If the server check fails, the caller gets (false, null) and no save data is
			// changed.
			ManagerConnect.Item.DoEvolution(param, _callback =>
			{
				if (!ManagerInfo.ServerCallbackCheck(
					MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning), _callback))
				{
					inCallback(false, null);
					return;
				}

				// 寫入新裝備
				var answerEquip = ManagerSave.GameSave.AddEquip(_callback["newequip"]);

				// 刪除舊裝備
				ManagerSave.GameSave.DecEquip(_callback["oldinfo"]["equip"].str);

				// 減少素材內容
				var formulaLength = _callback["oldinfo"]["formula"].Count;

				// Pairs the i-th local formula entry with the i-th server count, so both lists
				// must be in the same order and the server's list must be no longer than the local
				// one.
				for (var i = 0; i < formulaLength; i++)
					ManagerSave.GameSave.UpdateMaterial(inEvolutaionEquip.Info.Formula[i].GiftID, _callback["oldinfo"]["formula"][i].IntNum);

				// 寫入金幣數量
				ManagerSave.Player.PlayerCoin = _callback["coin"].IntNum;

				// 處理 NEW 顯示
				ManagerSave.Player.SetNewEquip(_callback["newequip"]["equip_uuid"].str);
				ManagerSave.Player.SaveNewEquips();

				if (inCallback != null)
					inCallback(true, answerEquip);
			});
		}

		#region Button

		/// <summary>
		/// 按進化按鈕
		/// </summary>
		public void OnButtonConfirmClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			// The panel closes once the reply arrives, whether or not it succeeded; AfterClose
			// then reports _result.
			DoEvoluation(Equip, EvolutionEquip, (result, equip) =>
			{
				UIAudioHelper.Play(eAudioType.EquipUp);

				_result = result;
				_resultEquip = equip;

				ClosePanel(null);
			});
		}

		/// <summary>
		/// 按取消按鈕
		/// </summary>
		public void OnButtonCancelClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			_result = false;
			_resultEquip = null;

			ClosePanel(null);
		}

		#endregion

		public override void AfterClose()
		{
			if (CloseCallback != null)
				CloseCallback(_result, _resultEquip);

			// Cleared after use so a later close does not call it again.
			CloseCallback = null;
		}
	}
}
