/*
 * Sends a supply reload request for the given item ids and applies the server reply. It logs the
 * crystal spend, stores supply info and updates the crystal total and reloaded items, then shows a
 * success message and runs the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Obrivel;

namespace ZalviMex
{
    public static class CostCrystalHelper
	{
		public static void BuyItemSupplyReload(
			List<int> inList, 
			Action inCallback = null)
		{
			ManagerConnect.Item.SupplyReload(inList, delegate(JSONObject _value)
			                                 {
				// A failed check returns before any state changes, and inCallback is not run.
				if (!ManagerInfo.ServerCallbackCheck("DoBuyBiscuit", _value))
				{
					return;
				}
				
				// The price is logged as a positive spend, so -30 becomes 30; a missing price logs
				// 0.
				int spend = 0;
				if (_value.HasField("price"))
					spend = Mathf.Abs(_value["price"].IntNum);
				Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.ShopCrystal.ToString(), eShopAction.ItemSupplyReload.ToString(), string.Empty, spend);
				
				ManagerSave.GameSave.SetItemSupplyInfo(_value);
				if (_value.HasField("crystal"))
				{
					ManagerSave.Player.PlayerCrystal = _value["crystal"].IntNum;
					Debug.Log("Cost: " + _value["price"].IntNum + "\tNow: " + ManagerSave.Player.PlayerCrystal);
				}

				if(_value.HasField("list"))
				{
					ManagerSave.GameSave.SupplyReloadItem(_value["list"]);
				}
				
			    string message = string.Format(LocalizeManager.Instance.GetMessage("PrepareItemPanel_BuySupplySuccess"), ManagerSave.Player.GetSupplyCount);
				UGui.MessageBox.ShowMessage(
                    LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation")
                    , message
					);
				if (inCallback != null)
				{
					inCallback();
				}
			});
		}
	}
}
