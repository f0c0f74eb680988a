/*
 * Base battle rules that sit beside GameBattleMode. Subclasses override the virtual hooks to
 * supply the level, team, starting items and buffs, and to decide when the fight ends. CheckGame
 * asks the turn system whether either side is empty and reports the outcome to the battle mode.
 * GameEnd stores the result and dispatches to GameVictory or GameOver.
 */
using UnityEngine;

namespace ZalviMex
{
	[RequireComponent(typeof(GameBattleMode))]
	public class BaseBattleState : MonoBehaviour
	{
		protected GameBattleMode MyBattleMode;
		protected BattleViewSystem MyViewSystem;
		protected CTBSystem MyCtbSystem;

		protected bool IsVictory;

		/// <summary>
		/// Caches sibling components. RequireComponent only guarantees GameBattleMode, so the other
		/// two can be null if absent.
		/// </summary>
		void Awake()
		{
			MyBattleMode = GetComponent<GameBattleMode>();
			MyViewSystem = GetComponent<BattleViewSystem>();
			MyCtbSystem = GetComponent<CTBSystem>();
		}

		public virtual unitBattleInfo GetLevelInfo()
		{
			return new unitBattleInfo();
		}

		public virtual void InitSystemBuff()
		{
			// Init LeaderSkill
			Singleton<LeaderSkillSingleton>.Instance.UpdateViewData(MyBattleMode.PlayerLeaderType);
		}

		public virtual InitBattleItemData GetInitItem()
		{
			InitBattleItemData result = new InitBattleItemData();
			// Default loadout is five empty item slots, each with zero remaining.
			for (int i = 0; i < 5; i++)
			{
				unitItem itemData = new unitItem();
                int _remain = 0;
				result.AddData(itemData, _remain);
			}
			return result;
		}

		public virtual ZalviMex.NetworkData.BattleTeamData GetBattleTeam()
		{
			return ManagerSave.Player.PlayerTeams.CurrentTeam;
		}

		public virtual bool CheckGame()
		{
			bool bIsGameOver = false;
			// Loss is tested before victory, so if both sides are empty at once the battle counts
			// as lost.
			if (MyCtbSystem.IsNoPlayer())
			{	// Game Over!
				bIsGameOver = true;
				MyBattleMode.GameEnd(false);
			}
			else if (MyCtbSystem.IsNoEnemy())
			{	// Victory!
				bIsGameOver = true;
				MyBattleMode.EndFighting();
			}
			
			return bIsGameOver;
		}
		public virtual void GameEnd(bool bVictory)
		{
			IsVictory = bVictory;
			if(bVictory)
			{
				GameVictory();
			}
			else
			{
				GameOver();
			}
		}
		protected virtual void GameVictory()
		{
		}
		protected virtual void GameOver()
		{
			MyBattleMode.EnemyPlayAnimation(E_Anim.Win, true);
			Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(InfoSP.MusicLoseBattle, false, false, 0.5f);
		}
		
		public virtual void OnExitConfirm()
		{
			MyBattleMode.BattleEndChangeScene();
		}
	}
}
