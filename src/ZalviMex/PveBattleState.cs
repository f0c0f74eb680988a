/*
 * PvE battle rules: the level comes from the cached battle ID and difficulty, and items come from
 * the player's equipped list. Active ExpUp buffs are shown as view bonuses. At the end, the
 * outcome, stars and item usage go to the server; in standalone mode, local drop data is used
 * instead. A watchdog coroutine resends the report until a response arrives. Winning shows the
 * victory panel once the response is in. Losing offers a paid continue, which revives the team, or
 * an exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{ 
	public class PveBattleState : BaseBattleState
	{
		private JSONObject _sendEndInfo;
		private JSONObject _battleEndInfo;
		/// <summary>
		/// Star flags from the score keeper, kept for the server report, the saved battle flag and
		/// the victory panel.
		/// </summary>
		private bool[] _battleEndStars;
		/// <summary>
		/// Set once a battle-end response is handled, or at once in standalone mode. It stops the
		/// resend loop, blocks late duplicate callbacks and gates CheckIfContinue.
		/// </summary>
		private bool _battleEndDone;
		/// <summary>
		/// Seconds the resend watchdog waits before sending again.
		/// </summary>
		private int _totalTimes = 10;
		private int _checkTime;
		[HideInInspector]
		private bool _waiting;

		public override unitBattleInfo GetLevelInfo()
		{
			// from NewBattleCache
			int _id = ManagerTempInfo.Temp.NewBattleCache.BattleID;
			eBattleDifficulty _diff = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
			// A non-positive ID is only logged; lookup still runs with it.
			if (_id <= 0)
			{
				Debug.LogError("GameBattleMode start failed by given ID: " + _id);
			}
			return ManagerData.GameData.GetNewBattleInfo(_id, _diff);
		}

		public override void InitSystemBuff()
		{
			base.InitSystemBuff();

			// BuffEffect
			if (ManagerSave.Player.Buffs != null)
			{
				List<ZalviMex.NetworkData.BuffData> expUpBuff = ManagerSave.Player.Buffs.GetBuffsByType((int)eBuffType.BattleEffect, (int)eBuffEffectType.ExpUp);
				if (expUpBuff != null)
				{
					for (int i = 0; i < expUpBuff.Count; ++i)
					{
						// Only buffs with a positive value that have not timed out are added.
						if (expUpBuff[i].buff_effect.value > 0 && !expUpBuff[i].IsTimeOut)
						{
							MyViewSystem.AddViewData(eLeaderSkill.ExpUp, expUpBuff[i].buff_effect.value, E_Skill_Amount.Percent);
						}
					}
				}
			}
		}

		public override InitBattleItemData GetInitItem()
		{
			InitBattleItemData result = new InitBattleItemData();
			string[] usedItems = ManagerSave.Player.UsingItems;
			for (int i = 0; i < usedItems.Length; ++i)
			{
				int _itemId = 0;
				// An entry that does not parse leaves the ID at 0 and falls through to the
				// empty-item path if no item is found.
				int.TryParse(usedItems[i], out _itemId);
				// find using items in owned item list
				unitItem itemData = ManagerSave.Player.FindItem(_itemId);
				if (itemData == null)
				{	// make empty
					itemData = new unitItem();
				}
				// Because min equals the value, this only caps OwnerCount at MaxCounts, e.g. 7
				// owned with a max of 5 gives 5.
				int remainCount = Mathf.Clamp(itemData.OwnerCount, itemData.OwnerCount, itemData.MaxCounts);
				result.AddData(itemData, remainCount);
			}
			return result;
		}

		public override void GameEnd(bool bVictory)
		{
			// Set before the report is built, because the report reads IsVictory for "battlewin".
			IsVictory = bVictory;
			ProcessSendBattleEndToServer();
			base.GameEnd(bVictory);
			BattlePrepareHelper.GALogBattle(bVictory ? eBattleAction.BattleWin : eBattleAction.BattleRestart,
				                                 ManagerTempInfo.Temp.NewBattleCache.BattleID.ToString());
		}

		protected override void GameVictory()
		{
			ManagerTempInfo.Temp.NewBattleCache.ClearFailedTalk();
			if (MyBattleMode.IsStandaloneMode())
			{
				StartCoroutine(ShowResult());
			}
		}

		protected override void GameOver()
		{
			base.GameOver();
			MyViewSystem.ShowLoseHUD(true);
			var al = UGui.CanvasControl.Instance.ShowPanel<UGui.ClickAndNotifyPanel>("UGuiPrefabs/ClickAndNotifyPanel");
            if (al) al.Show(CheckIfContinue, false);
		}

		private void ProcessSendBattleEndToServer()
		{
			// In standalone mode, the report is skipped: the state is marked done and drop info is
			// built locally.
			_battleEndStars = MyBattleMode.GetScoreKeeper.GetBattleStar();

			if(MyBattleMode.IsStandaloneMode())
			{
				_battleEndDone = true;
				_battleEndInfo = BattleStandaloneSetting.GetDropInfoJson(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty);
				return;
			}

			JSONObject starJson = new JSONObject();
			JSONObject itemJson = new JSONObject();

			// The JSON object is reused across sends, so it is cleared before being refilled.
			if (_sendEndInfo != null)
			{
				_sendEndInfo.Clear();
			}
			else
			{
				_sendEndInfo = new JSONObject();
			}
			_sendEndInfo.AddField("eventid", ManagerTempInfo.Temp.NewBattleCache.EventID);
			_sendEndInfo.AddField("battleid", ManagerTempInfo.Temp.NewBattleCache.BattleID);
			_sendEndInfo.AddField("battlewin", IsVictory);
			baseEvent _event = ManagerData.GameData.GetEvent(ManagerTempInfo.Temp.NewBattleCache.EventID);
			for (int i = 0; i < _battleEndStars.Length; i++)
			{
				// Stars are reported only for Battle or Activity events; every other kind sends
				// false for each star.
				starJson.Add((_event.Kind == E_EventKind.Battle || _event.Kind == E_EventKind.Activity) ? _battleEndStars[i] : false);
			}
			_sendEndInfo.AddField("battlestar", starJson);
			_sendEndInfo.AddField("teamidx", ManagerSave.Player.TeamIndex);
			for (int i = 0; i < 5; i++)
			{
				// Items used equals the starting count minus the current count. For example, 5 at
				// start and 2 now reports 3. If the count went up during battle, the negative
				// result is reported as 0.
				int cost = MyViewSystem.MyItemController.ItemTotalCount[i] - MyViewSystem.MyItemController.ItemCountList[i];
				// avoid get items in battle.
				cost = cost >= 0 ? cost : 0; 
				itemJson.Add(cost);
			}
			_sendEndInfo.AddField("itemusage", itemJson);
			
			SendBattleEndToServer();
		}
		private IEnumerator RetrySendBattleEndToServer()
		{
			// StartCoroutine runs this up to the first yield right away, so the flag reset happens
			// before BattleEnd is called and cannot overwrite a callback that set it to true.
			_battleEndDone = false;
			_checkTime = 0;

			while (!_battleEndDone)
			{
				// Waits one second per tick. After ten ticks with no handled response, it resends;
				// the resend starts a fresh watcher, and this one ends.
				if (_checkTime < _totalTimes)
				{
					_checkTime++;
					yield return new WaitForSeconds(1f);
				}
				else
				{
					SendBattleEndToServer();
					yield break;
				}
			}
		}

		private void SendBattleEndToServer()
		{
			StartCoroutine(RetrySendBattleEndToServer());

			ManagerConnect.Battle.BattleEnd(_sendEndInfo, delegate(JSONObject _callback)
			{
				// Only the first response after a send is processed; later responses return here.
				if (_battleEndDone)
				{
					return;
				}
				// Set before the server check, so even an error response ends the resend loop.
				_battleEndDone = true;

				if (!ManagerInfo.ServerCallbackCheck("BattleEnd", _callback))
				{
					return;
				}
				StartCoroutine(_updateFlags(IsVictory));

                // update used item counts
                ManagerSave.GameSave.UpdateItemJson(_callback);

				// Resets the starting counts to the current counts, so a later battle end (for
				// example, after a continue) reports only items used since this report.
				for (int i = 0; i < 5; i++)
				{
					MyViewSystem.MyItemController.ItemTotalCount[i] = MyViewSystem.MyItemController.ItemCountList[i];
				}

				_battleEndInfo = _callback;
				if (IsVictory)
				{
					ManagerSave.Flags.AddBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID,
						_battleEndStars, ManagerTempInfo.Temp.NewBattleCache.Difficulty);
					StartCoroutine(ShowResult());
				}
			});
		}

		/// <summary>
		/// Refreshes event flags and polls every 0.1 s until the callback clears _waiting. Mission
		/// flags are refreshed only after a win.
		/// </summary>
		private IEnumerator _updateFlags(bool _isWin)
		{
			_waiting = true;
			ManagerSave.Flags.RefreshEventFlags(delegate ()
            {
				_waiting = false;
            });
			while (_waiting)
			{
				yield return new WaitForSeconds(0.1f);
			}
			if(!_isWin)
				yield break;
			_waiting = true;
			ManagerSave.Flags.RefreshMissionFlags(delegate ()
			{
				_waiting = false;
			});
			while (_waiting)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator ShowResult()
		{
			// A short delay before hiding every player fighter's skill and status effects and
			// opening the victory panel.
			yield return new WaitForSeconds(0.2f);
			List<FighterCommander> playerFighters = MyBattleMode.PlayerFighters;
			for (var i = 0; i < playerFighters.Count; i++)
			{
				if (playerFighters[i] != null)
				{
					playerFighters[i].SetSkillReady(false);
					playerFighters[i].SetSkillBoost(false);
					playerFighters[i].SetChargeEffect(false);
					playerFighters[i].SetApMaxEffect(false);
					playerFighters[i].SetDeadEffect(false);
					playerFighters[i].SetHangUpVisable(false);
				}
			}

			var panel = UGui.CanvasControl.Instance.ShowPanel<UGui.BattleVictoryPanel>("UGuiPrefabs/BattleVictoryPanel");
			panel.Show(playerFighters, _battleEndInfo, _battleEndStars);
            // A cheat win skips the panel straight to its end step.
            if (MyBattleMode.IsCheatWin) panel.SetStep(UGui.BattleVictoryPanel.eVictoryStep.End);
            
		}

		public override void OnExitConfirm()
		{
			ManagerTempInfo.Temp.NewBattleCache.ClearTalk();
			// A finished or standalone battle leaves directly. Otherwise, a "type" 0 wave request
			// is sent first, and the scene changes only if the server accepts it.
			if (MyBattleMode.IsGameOver || MyBattleMode.IsStandaloneMode())
			{
				base.OnExitConfirm();
				return;
			}

			JSONObject pJsonRequest = new JSONObject();
			pJsonRequest.AddField("type", 0);
			ManagerConnect.Battle.BattleSetWave(pJsonRequest, delegate(JSONObject _callback)
			{
				string message = LocalizeManager.Instance.GetMessage("EventObj_Error");
				if (!ManagerInfo.ServerCallbackCheck(message, _callback))
				{
					return;
				}
				base.OnExitConfirm();
			});
		}

		private void CheckIfContinue()
		{
			UGui.UIAudioHelper.Play(UGui.eAudioType.Fight);
			// Clicks are ignored until the battle-end report has been handled, so the continue
			// choice never runs ahead of the server.
			if (!_battleEndDone)
			{
				Debug.LogWarning("CheckIfContinue wait server respone.");
				return;
			}

			UGui.CanvasControl.Instance.HidePanel<UGui.ClickAndNotifyPanel>();
			var bap = UGui.CanvasControl.Instance.ShowPanel<UGui.BattleAgainPanel>("UGuiPrefabs/BattleAgainPanel");
			// Exit goes to base.OnExitConfirm, which skips this class's wave request.
			if (bap != null) bap.RegisterAgainEvent(base.OnExitConfirm , OnContinue);
		}
		private void OnContinue()
		{
			MyViewSystem.ShowLoseHUD(false);
			BattleHelper.IsSpeedUp = MyViewSystem.IsSpeedUp;
			ManagerConnect.Battle.BattleLazarus(ManagerTempInfo.Temp.NewBattleCache.GetCache(), delegate (JSONObject _callback)
			{
                // The continue cost is the CrystalToContinue parameter, floored.
                int crystal = Mathf.FloorToInt( ManagerData.GameData.GetParameterValue(InfoSP.CrystalToContinue, 0));
				// Online mode checks the server response and logs the spend. Standalone mode skips
				// both but still revives and deducts crystals locally.
				if(!MyBattleMode.IsStandaloneMode())
				{
	                string message = LocalizeManager.Instance.GetMessage("EventObj_Error");
	                if (!ManagerInfo.ServerCallbackCheck(message, _callback))
	                {
						return;
	                }
					BattlePrepareHelper.GALogBattle(eBattleAction.CostToContinue,
						                                 ManagerTempInfo.Temp.NewBattleCache.BattleID.ToString(), crystal);
				}
				MyBattleMode.MyBattleCam.GrayScale(false);
                MyBattleMode.EnemyToNormal();
				MyBattleMode.PlayBGM();
                ManagerSave.Player.PlayerCrystal -= crystal;
				BattleHelper.SetFighterSuperMan(MyBattleMode.PlayerFighters,false);
				BattleHelper.SetFighterSuperMan(MyBattleMode.EnemyFighters,false);
				MyBattleMode.PlayerFullHp();
				MyBattleMode.SaveBattleCache(true);
				MyBattleMode.OnPlayerRivive();
            });
		}

		private void OnApplicationPause(bool bPause)
		{
			ManagerInfo.BuhoLog("GameBattleMode", "OnApplicationPause " + bPause.ToString(), ManagerInfo.LogType.Normal);
			// Auto-pause on app suspend applies only during an active fight after the MainPart2
			// tutorial is finished, and only when the battle is not already paused.
			if(MyBattleMode.IsGameOver || !MyBattleMode.IsStartFight)
				return;
			if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
				return;

			if (bPause && !MyBattleMode.IsPause)
			{
                MyViewSystem.OnSettingPauseClick();
			}
		}
	}
}
