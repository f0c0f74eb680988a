/*
 * PvP battle rules: the opponent's avatar settings become a single enemy wave, drop gift, pause
 * and item controls are hidden, and a round limit turns a stalled fight into a loss. At the end,
 * the result is reported through the PvP connection, except in standalone or friendship games, and
 * the result panel shows the rank change. Analytics events cover the team, leader, rounds and
 * items used; streak milestones are logged after the response.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
	public class PvpBattleState : BaseBattleState
	{
		public int MaxRound = 10;

		void Start()
		{
			MyViewSystem.ShowDropGiftUI(false);
			MyViewSystem.ShowPauseButton(false);
			MyViewSystem.MyItemController.ActiveItemUnit(false);
			// Reads the round cap from the "PvpRoundMax" parameter; the field value, 10 unless
			// changed, is passed as the fallback.
			MaxRound = ManagerData.GameData.GetParameterInt("PvpRoundMax", MaxRound);
		}
		public override unitBattleInfo GetLevelInfo()
		{
			unitBattleInfo _info = new unitBattleInfo();
			_info.SceneryID = InfoSP.PvpSceneName;
			_info.BGM = InfoSP.MusicPvPBattle;
			unitWave _wave = new unitWave();

			List<AvatarSetting> settings = ManagerTempInfo.Temp.NewBattleCache.PvpData.AvatarSetting;
			for (int i=0;i<settings.Count;i++)
			{
				// Avatar settings with a non-positive ID are skipped, so empty slots add no enemy.
				if (settings[i].ID > 0)
				{
					baseEnemy _enemy = new baseEnemy();
					_enemy.Init(settings[i], MyBattleMode.PlayerScale);
					_wave.Enemys.Add(_enemy);
				}
			}
			_info.Waves.Add(_wave);
			return _info;
		}

		public override void InitSystemBuff()
		{
			base.InitSystemBuff();
			// BuffEffect can not use in PvP
		}

		public override ZalviMex.NetworkData.BattleTeamData GetBattleTeam()
		{
			return ManagerSave.Player.PvpTeams.CurrentTeam;
		}

		public override bool CheckGame()
		{
			bool bIsGameOver = false;
			// Victory is tested first, so wiping the enemy on the last allowed round still wins.
			if (MyCtbSystem.IsNoEnemy())
			{	// Victory!
				bIsGameOver = true;
				MyBattleMode.GameEnd(true);
			}
			else if (MyCtbSystem.IsNoPlayer()
					 || MyCtbSystem.TotalRound >= MaxRound)
			{	// Game Over!
				bIsGameOver = true;
				MyBattleMode.GameEnd(false);
				MyBattleMode.MyBattleCam.GrayScale(true);
			}
			return bIsGameOver;
		}

		public override void GameEnd(bool bVictory)
		{
			// The base call stores IsVictory before the server request reads it.
			base.GameEnd(bVictory);
			SendPvpEndRequestToServer();
		}
		
		protected override void GameVictory()
		{
			base.GameVictory();
			Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(InfoSP.MusicBattleResult, false, true, 0.3f);
			MyBattleMode.PlayerPlayAnimation(E_Anim.Win, true,true);
			SceneNpcPlayAnimation(E_Anim.Jump);
		}
		
		protected override void GameOver()
		{
			base.GameOver();
		}

		private void SendPvpEndRequestToServer()
		{
			if (MyBattleMode.IsStandaloneMode() || ManagerTempInfo.Temp.NewBattleCache.PvpData.IsFriendshipGame)
			{
				ShowResultPanel();
				return;
			}

			ManagerConnect.PvpConnect.RequestEndPvp(IsVictory, delegate (bool ret, ZalviMex.NetworkData.ResponseStartPvp response) 
			{
				// A failed request is only logged; the result panel is still shown.
				if (!ret)
				{
					Debug.LogError("SendPvpEndRequestToServer failed");
				}
				ShowResultPanel();
				// GA log.
				GALogAfter();
			});
			// Runs right after the request is sent, before any response arrives.
			GALog();
		}

		private void ShowResultPanel()
		{
			var panel = UGui.CanvasControl.Instance.ShowPanel<UGui.PvpResultPanel>("UGuiPrefabs/PvpResultPanel");
			if (panel != null)
			{
				ZalviMex.NetworkData.ResponsePvpInfo pvpdata = ManagerSave.Player.PvpInfo;
				if (pvpdata == null)
					pvpdata = new ZalviMex.NetworkData.ResponsePvpInfo();
				UGui.PvpResultPanel.PvpResultData data = new UGui.PvpResultPanel.PvpResultData()
				{
					IsVictory = IsVictory,
					FinalRank = pvpdata.Score.score,
					OriginalRank = ManagerSave.Player.LastRank,
					Streak = pvpdata.Score.streak,
					Score = Mathf.Abs(pvpdata.Score.score - ManagerSave.Player.LastRank)
				};
	            panel.Refresh(data, OnExit);
			}
		}

		private void OnExit()
		{
			MyBattleMode.BattleEndChangeScene();
		}
		
		private void SceneNpcPlayAnimation(E_Anim inAnim)
		{
			if( MyBattleMode.SceneObject == null)
			{
				return;
			}
            
            SkeletonAnimation[] ska = MyBattleMode.SceneObject.GetComponentsInChildren<SkeletonAnimation>();
            
			for (int i = 0, l = ska.Length; i < l; ++i)
            {
                string animOrigin = ManagerInfo.Animation(inAnim);
                
                if (!ska[i].IsAnimationExist(animOrigin)) continue;
                // Each matching skeleton plays at a random speed between 0.7 and 1.3 so scene NPCs
                // do not move in sync.
                float timeScale = 1.0f + UnityEngine.Random.Range(-0.3f, 0.3f);
				ska[i].PlayAnim(animOrigin, timeScale, true);
			}
		}

		private void GALog()
		{
			ZalviMex.NetworkData.BattleTeamData team = ManagerSave.Player.PvpTeams.CurrentTeam;

			for (int i = 0; i < team.members.Count; i++)
			{
				PvpPrepareHelper.GALogPvP(IsVictory ? ePvpAction.WinCatFull : ePvpAction.LoseCatFull,team.members[i].ToString());
			}

			PvpPrepareHelper.GALogPvP(IsVictory ? ePvpAction.WinCatLeader : ePvpAction.LoseCatLeader, team.LeaderId.ToString());

			PvpPrepareHelper.GALogPvP(IsVictory ? ePvpAction.WinRound : ePvpAction.LoseRound, MyCtbSystem.TotalRound.ToString());

			List<int> itemLists = MyBattleMode.UseItemList;

			for (int i = 0; i < itemLists.Count; i++)
			{
				PvpPrepareHelper.GALogPvP(IsVictory ? ePvpAction.WinItem : ePvpAction.LoseItem, itemLists[i].ToString());
			}
		}

		private void GALogAfter()
		{
			ZalviMex.NetworkData.ResponsePvpInfo pvpdata = ManagerSave.Player.PvpInfo;

			if(pvpdata == null || pvpdata.Score.streak == 0)
				return;

			int streak = pvpdata.Score.streak;
			if (IsVictory)
			{
				// Win streaks are logged at every multiple of 10.
				if (streak % 10 == 0)
				{
					PvpPrepareHelper.GALogPvP(ePvpAction.WinningStreak, Mathf.Abs(streak).ToString());
				}
			}
			else
			{
				// The absolute value is used here, so a streak of -10 logs as 10 at every multiple
				// of 5.
				streak = Mathf.Abs(streak);
				if (streak % 5 == 0)
				{
					PvpPrepareHelper.GALogPvP(ePvpAction.LosingStreak, Mathf.Abs(streak).ToString());
				}
			}


		}

	}
}
