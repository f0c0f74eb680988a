/*
 * Drives the toy slots of the pet base: it refreshes each ToyPlaceHolder from the player's saved
 * slot data and turns clicks into server requests to place, remove, activate and collect toys.
 * Click handlers look up the slot's toy buff by holder index to decide between opening the option
 * panel, collecting, or doing nothing. The option panel's result comes back through
 * OnToyOptionPanelClose. Paid actions check the coin or crystal balance first and then ask for
 * confirmation, and the server callbacks refresh the holder.
 */
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class ToyPlaceManager : MonoBehaviour
{
	public const int MaxToyPlaceCount = 4;
	public ToyPlaceHolder PrefabPlaceHolder;
	public GridLayoutGroup ToyPlaceRoot;
	/// <summary>
	/// Position in this list is the slot id: Refresh(int) passes the list index to GetSlotShopItem.
	/// </summary>
	public List<ToyPlaceHolder> ToyPlaceHolders;
	public static int BuildingTime
	{
		get
		{
			return ManagerData.GameData.GetParameterInt("BuildingTime", 0);
		}
	}
	public static int BuildingCost
	{
		get
		{
			return ManagerData.GameData.GetParameterInt("BuildingCost", 0);
		}
	}
	/// <summary>
	/// Crystals needed to finish a running toy now. Remaining seconds are rounded up to whole
	/// BuildingTime blocks, and each block costs BuildingCost. For example, 125 s left with
	/// BuildingTime 60 and BuildingCost 5 gives ceil(2.08) = 3 blocks, so 15 crystals. A slot with
	/// no buff costs 0.
	/// </summary>
	public static int CrystalCost(int inBuffIndex)
	{
		BuffData toyBuff = ManagerSave.Player.Buffs.GetToyBuff(inBuffIndex);
		if (toyBuff == null)
		{
			return 0;
		}
		return Mathf.CeilToInt((float)toyBuff.buff_effect.LeftSeconds / (float)ToyPlaceManager.BuildingTime) * ToyPlaceManager.BuildingCost;
	}
	/// <summary>
	/// Holder whose collect animation plays when a buff reward response arrives;
	/// OnReceiveBuffReward clears it after starting the animation.
	/// </summary>
	public ToyPlaceHolder CollectToy
	{
		get;
		protected set;
	}
	/// <summary>
	/// Hands the hosting panel's canvas to every holder's toy view and status view.
	/// </summary>
	public void Resort(Canvas inPanelCanvas)
	{
		foreach (ToyPlaceHolder current in this.ToyPlaceHolders)
		{
			current.Toy.PanelCanvas = inPanelCanvas;
			current.ToyStatus.PanelCanvas = inPanelCanvas;
		}
	}
	/// <summary>
	/// Remove reuses DoPlaceToy with a null item, which DoPlaceToy treats as removal. FinishNow
	/// only acts for collectable items.
	/// </summary>
	public void OnToyOptionPanelClose(ToyPlaceHolder inPlaceHolder, ToyOptionPanel.ECloseType inCloseType)
	{
		switch (inCloseType)
		{
		case ToyOptionPanel.ECloseType.Recharge:
			this.DoRechargeToy(inPlaceHolder);
			break;
		case ToyOptionPanel.ECloseType.Remove:
			this.DoPlaceToy(inPlaceHolder, null);
			break;
		case ToyOptionPanel.ECloseType.Replace:
			this.DoReplaceToy(inPlaceHolder);
			break;
		case ToyOptionPanel.ECloseType.FinishNow:
			if (inPlaceHolder.ShopItem.Info.IsCollectable)
			{
				this.DoFinishNow(inPlaceHolder);
			}
			break;
		}
	}
	/// <summary>
	/// Routing by buff state. With no buff or an Invalid one, the option panel opens for any item.
	/// In the Collect state, only collectable items are collected. In any other state, the panel
	/// opens only for collectable items.
	/// </summary>
	public void OnToyStatusClicked(ToyPlaceHolder inPlaceHolder)
	{
		if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
		{
			return;
		}
		BuffData toyBuff = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
		if (toyBuff == null || toyBuff.ToyStatus == E_ToyStatus.Invalid)
		{
			this.ShowOptionPanel(inPlaceHolder);
			return;
		}
		if (toyBuff.ToyStatus == E_ToyStatus.Collect)
		{
			if (inPlaceHolder.ShopItem.Info.IsCollectable)
			{
				this.DoCollectToy(inPlaceHolder);
			}
			return;
		}
		if (inPlaceHolder.ShopItem.Info.IsCollectable)
		{
			this.ShowOptionPanel(inPlaceHolder);
		}
	}
	private void ShowOptionPanel(ToyPlaceHolder inPlaceHolder)
	{
		ToyOptionPanel toyOptionPanel = CanvasControl.Instance.ShowPanel<ToyOptionPanel>("UGuiPrefabs/ToyOptionPanel", null);
		if (toyOptionPanel != null)
		{
			toyOptionPanel.Refresh(inPlaceHolder);
		}
	}
	public void OnToyInBaseClicked(ToyPlaceHolder inPlaceHolder)
	{
		UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
		this.OnToyStatusClicked(inPlaceHolder);
	}
	/// <summary>
	/// Only empty slots react here; clicking one opens the toy chooser through DoReplaceToy.
	/// </summary>
	public void OnPlaceHolderClicked(ToyPlaceHolder inPlaceHolder)
	{
		if (inPlaceHolder == null || inPlaceHolder.ShopItem != null)
		{
			return;
		}
		UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
		Debug.Log("ToyPlaceHolder " + inPlaceHolder.Index + " clicked");
		this.DoReplaceToy(inPlaceHolder);
	}
	private void DoRechargeToy(ToyPlaceHolder inPlaceHolder)
	{
		if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
		{
			return;
		}
		UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
		BuffData toyBuff = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
		// Recharge only proceeds when the slot has no buff or an Invalid one; any other state
		// returns silently.
		if (toyBuff != null && toyBuff.ToyStatus != E_ToyStatus.Invalid)
		{
			return;
		}
		baseShopItem info = inPlaceHolder.ShopItem.Info;
		// A zero or negative recharge price skips both the balance check and the confirmation box.
		if (info.RechargeCoin <= 0)
		{
			this.RequestToyActive(inPlaceHolder);
			return;
		}
		// A short coin balance offers the crystal package shop page instead of asking to recharge.
		if (ManagerSave.Player.PlayerCoin < info.RechargeCoin)
		{
			SystemSwitchHelper.AskShowShopPanel("Message_Coin_Not_Enough_Recharge", ShopPanel.EShopPage.CrystalPackage, null);
			return;
		}
		string inMessage = string.Format(LocalizeManager.Instance.GetMessage("Toy_Recharge_Question"), info.RechargeCoin);
		MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, inMessage, delegate(bool inYes)
		{
			if (!inYes)
			{
				return;
			}
			this.RequestToyActive(inPlaceHolder);
		}, new PlayerHaveUI.OwnerKindParam
		{
			Kind = E_OwnerKind.Coin
		});
	}
	private void RequestToyActive(ToyPlaceHolder inPlaceHolder)
	{
		// The callback does not read inResult: it plays the start sound, refreshes the holder and
		// passes the item and slot index to NotificationHelper in every case.
		ManagerConnect.Info.RequestToyActive(inPlaceHolder, delegate(bool inResult, ResponseToyActive inResponse)
		{
			UIAudioHelper.Play(eAudioType.ToyStart, 0f, 1f);
			inPlaceHolder.Refresh();
			NotificationHelper.SendShopItem(inPlaceHolder.ShopItem, inPlaceHolder.Index);
		});
	}
	private void DoCollectToy(ToyPlaceHolder inPlaceHolder)
	{
		if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
		{
			return;
		}
		UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
		BuffData toyBuff = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
		// Collecting needs a collectable buff with an effect that has timed out. DoFinishNow needs
		// the same buff before it has timed out.
		if (toyBuff == null || !toyBuff.IsTimeOut || toyBuff.buff_effect == null || !toyBuff.IsCollectable)
		{
			return;
		}
		// The false flag marks a normal collect; the paid early finish in DoFinishNow passes true.
		ManagerConnect.Info.RequestToyCollect(inPlaceHolder, false, delegate(bool inResult, ResponseToyCollect inResponse)
		{
			if (inResult)
			{
				inPlaceHolder.Refresh();
			}
			// The pet event flag message is sent whether or not the collect succeeded.
			FrameworkManager.Instance.SendMessage("PetEventFlag", 20);
		});
	}
	public void DoFinishNow(ToyPlaceHolder inPlaceHolder)
	{
		if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
		{
			return;
		}
		BuffData toyBuff = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
		if (toyBuff == null || toyBuff.IsTimeOut || toyBuff.buff_effect == null || !toyBuff.IsCollectable)
		{
			return;
		}
		int num = ToyPlaceManager.CrystalCost(inPlaceHolder.Index);
		// A shortfall offers the crystal shop page; otherwise the computed price is shown in the
		// confirmation text.
		if (num > ManagerSave.Player.PlayerCrystal)
		{
			SystemSwitchHelper.AskShowShopPanel("Message_Crystal_Not_Enough_Recharge", ShopPanel.EShopPage.Crystal, null);
			return;
		}
		string inMessage = string.Format(LocalizeManager.Instance.GetMessage("Question_FinishNow"), num);
		MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, inMessage, delegate(bool inAnswar)
		{
			if (!inAnswar)
			{
				return;
			}
			ManagerConnect.Info.RequestToyCollect(inPlaceHolder, true, delegate(bool inResult, ResponseToyCollect inResponse)
			{
				if (inResult)
				{
					inPlaceHolder.Refresh();
				}
				// The slot's notification is cancelled by index after the request, whatever the
				// result.
				NotificationHelper.CancelShopItem(inPlaceHolder.Index);
				FrameworkManager.Instance.SendMessage("PetEventFlag", 20);
			});
		}, new PlayerHaveUI.OwnerKindParam
		{
			Kind = E_OwnerKind.Crystal
		});
	}
	private void DoReplaceToy(ToyPlaceHolder inPlaceHolder)
	{
		// While the ToyPlace system is locked, only the lock message shows and the backpack never
		// opens.
		if (SystemSwitchHelper.IsLock(eSystemSwitchType.ToyPlace))
		{
			SystemSwitchHelper.ShowLockMessage(null);
			return;
		}
		BackpackPanel panel = CanvasControl.Instance.ShowPanel<BackpackPanel>("UGuiPrefabs/BackpackPanel", null);
		// A null choice means the chooser closed without picking, so nothing happens.
		panel.ShowToyChoose(delegate(unitShopItem inChosen)
		{
			if (inChosen == null)
			{
				return;
			}
			string inMessage = string.Format(LocalizeManager.Instance.GetMessage("Toy_Place_Question"), inChosen.Name);
			// Players who have not finished the Interactive tutorial place the chosen toy without
			// a confirmation box.
			if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Interactive))
			{
				MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, inMessage, delegate(bool inResult)
				{
					if (inResult)
					{
						this.DoPlaceToy(inPlaceHolder, inChosen);
					}
				}, null);
				return;
			}
			this.DoPlaceToy(inPlaceHolder, inChosen);
		});
	}
	private void OnReceiveBuffReward(bool inResult, ResponseBuffReward inResponse)
	{
		// Failed or empty responses leave CollectToy set and show nothing.
		if (!inResult || inResponse == null || inResponse.reward == null)
		{
			return;
		}
		// The reward strings are joined with newlines inside the PlayCollect callback, so ["A",
		// "B"] shows as "A\nB"; an empty list shows an empty message.
		List<string> list = inResponse.reward.ToRewardStrings();
		if (this.CollectToy != null)
		{
			this.CollectToy.PlayCollect(delegate
			{
				string text = string.Empty;
				if (list.Count > 0)
				{
					for (int i = 0; i < list.Count; i++)
					{
						string text2 = list[i];
						if (i > 0)
						{
							text += "\n";
						}
						text += text2;
					}
				}
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, text, null);
			});
			// Cleared right after starting the animation, so a later response cannot replay it on
			// the same holder.
			this.CollectToy = null;
		}
	}
	public void RefrershAll()
	{
        // A missing or empty holder list makes this a no-op.
        if(ToyPlaceHolders == null || ToyPlaceHolders.Count < 1)
        {
            return;
        }

		for (int i = 0; i < this.ToyPlaceHolders.Count; i++)
		{
			this.Refresh(i);
		}
	}
	public void Refresh(int inId)
	{
		// Ids past the last holder are ignored; callers must pass a non-negative id.
		if (inId >= this.ToyPlaceHolders.Count)
		{
			return;
		}
		unitPlayer player = ManagerSave.Player;
		unitShopItem slotShopItem = player.InteractiveData.GetSlotShopItem(inId);
		ToyPlaceHolder toyPlaceHolder = this.ToyPlaceHolders[inId];
		toyPlaceHolder.Refresh(slotShopItem);
	}
	private void DoPlaceToy(ToyPlaceHolder inPlaceHolder, unitShopItem inShopItem)
	{
		// The current item's name is captured before the request, so the removal analytics event
		// can name the toy that was in the slot.
		string shopItemName = (inPlaceHolder.ShopItem != null) ? inPlaceHolder.ShopItem.Name : string.Empty;
		ManagerConnect.Info.RequestToyPlace(inPlaceHolder.Index, inShopItem, delegate(bool inResult, ResponseToyPlace inResponse)
		{
			if (inResult)
			{
				inPlaceHolder.Refresh(inShopItem);
				// A null item means removal, which plays the remove sound and logs ToyRemove. A
				// real item logs ToyPlace and also sends the pet event flag.
				UIAudioHelper.Play((inShopItem == null) ? eAudioType.ToyRemove : eAudioType.ToyPlace, 0f, 1f);
				if (inShopItem == null)
				{
					Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyRemove.ToString(), shopItemName, 1L);
				}
				else
				{
					Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyPlace.ToString(), inShopItem.Name, 1L);
					FrameworkManager.Instance.SendMessage("PetEventFlag", 15);
				}
			}
			else
			{
				// On failure, the holder is redrawn from its own data without the new item.
				inPlaceHolder.Refresh();
			}
		});
	}
}
