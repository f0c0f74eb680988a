/*
 * Runs the turn order of a battle as a per-frame state machine driven by SystemStatus. Each frame
 * in PROGRESS, every fighter's charge is advanced, and fighters whose charge fills are queued in
 * AttackerList. PICKTARGET then starts one queued action, taking little games first, then launched
 * skills, then attackers, and parks the machine in PERFORM. Fighter callbacks (attack finished,
 * death, skill launched) and little-game callbacks move it on again. A round ends when the slowest
 * fighter picked at round start finishes a plain action, or when either side is empty.
 */
namespace ZalviMex{
	using UnityEngine;
	using System.Collections.Generic;
	using DG.Tweening;
	
	[RequireComponent(typeof(GameBattleMode))]
	public class CTBSystem : MonoBehaviour
	{
		/// <summary>
		/// Only SetSystemStatus writes these, so LastStatus always holds the status that was
		/// replaced most recently.
		/// </summary>
		public eBattleStatus SystemStatus;
		public eBattleStatus LastStatus;
		/// <summary>
		/// Both are incremented together in STARTROUND. TotalRound is passed to each fighter's
		/// OnStartRound and WaveRound is what the view displays.
		/// </summary>
		public int TotalRound;
		public int WaveRound;

		private GameBattleMode MyBattleMode;
		private BattleViewSystem MyBattleView;
		//玩家與敵方怪物列表
		public List<FighterCommander> PlayerList;
		public List<FighterCommander> EnemyList;

		//速度條滿受敵人列表
		public List<FighterCommander> AttackerList;
		//小遊戲列表
		public List<baseSkill> LittleGameList;
		//發動技能列表
		public List<FighterCommander> ActiveSkillList;
		//連鎖技列表
		public List<FighterCommander> ComboSkillList;
		//最後行動敵人
		public FighterCommander EndRoundFighter;
		//下次行動敵人
		private FighterCommander NextAttackFighter;
		//小遊戲UI
		public LittleGamePanel LittleGameUI;
		//End Battle
		private bool IsEnding;
		
		/// <summary>
		/// Set by the first enemy attack that completes, so the tutorial message is sent at most
		/// once for the lifetime of this component.
		/// </summary>
		private bool _isTutorialFirstAttackEnd = false;
		
		private void OnDestroy()
		{
			MyBattleMode = null;
			MyBattleView = null;
			NextAttackFighter = null;
		}

		private void Awake()
		{
			SystemStatus = eBattleStatus.WAITING;
			LastStatus = eBattleStatus.WAITING;
			MyBattleMode = GetComponent<GameBattleMode>();
			MyBattleView = GetComponent<BattleViewSystem>();
			//Init Player List
			PlayerList = new List<FighterCommander>();
			//Init Enemy List
			EnemyList = new List<FighterCommander>();
			//Init Attacker List
			AttackerList = new List<FighterCommander>();
			//Init LittleGame List
			LittleGameList = new List<baseSkill>();
			//Clear Last attack enemy
			EndRoundFighter = null;
			//Init ActiveSkill List
			ActiveSkillList = new List<FighterCommander>();
			//Init ComboSkill List
			ComboSkillList = new List<FighterCommander>();
		
			IsEnding = false;
		}

		private void Start()
		{
			// The counters start at 0 and STARTROUND increments them before they are shown, so the
			// first round appears as 1. The panel is shown once so that LittleGameUI receives an
			// instance, and is then hidden straight away.
			TotalRound = WaveRound = 0;
			//先打開
			LittleGameUI = UGui.CanvasControl.Instance.ShowPanel<LittleGamePanel>("UGuiPrefabs/LittleGameUI/LittleGamePanel");
			//再關閉
			UGui.CanvasControl.Instance.HidePanel<LittleGamePanel>();
			
			MyBattleView.SetHudSignSymbol(false);
			ClearSignSymbol();
		}
		
		private void Update()
		{
			// Returning here freezes everything, including charging and item progress, not only
			// the state switch.
			if( MyBattleMode.IsGameOver || MyBattleMode.IsPause ) return;
			
			// ----- Update Item buff
			if ( SystemStatus != eBattleStatus.WAITING ){
				MyBattleView.UpdateItemProgress();
			}
			
			switch(SystemStatus)
			{
			case eBattleStatus.STARTROUND:
				//Add round
				TotalRound++;
				WaveRound++;
				MyBattleView.SetRoundText(WaveRound);
				MyBattleView.PlaySettingButton(true);
				// The last-round fighter is chosen from speeds alone, before any charging in this
				// round, and stays fixed unless that fighter dies.
				PickLastRoundFighter();
				PickNextAttackFighter();
				//notify
				NotifyStartRound();
				MyBattleView.SetHudInteractive(true);
				MyBattleView.TrySupportItem();
				//next status
				SetSystemStatus(eBattleStatus.PROGRESS);
				break;
			//---------------------
			case eBattleStatus.PROGRESS:
				// Charging only happens while all three queues are empty, so bars stop filling
				// while any action is waiting to be performed.
				if (AttackerList.Count > 0 || LittleGameList.Count > 0 || ActiveSkillList.Count > 0)
					SetSystemStatus(eBattleStatus.PICKTARGET);
				else
					UpdateProgress();
				break;
			//---------------------
			case eBattleStatus.PICKTARGET:
				// The order of these checks sets the priority: a pending little game beats a
				// launched skill, and a launched skill beats a normal attacker. Each branch
				// consumes at most one entry.
				if ( PickLittleGame() )
				{
					SetSystemStatus(eBattleStatus.PERFORM);
				}
				else
				if ( PickActiveSkill() )
				{
					SetSystemStatus(eBattleStatus.PERFORM);
				}
				else
				if( PickAttacker() )
				{
					SetSystemStatus(eBattleStatus.PERFORM);
				}
				else
				{
					SetSystemStatus(eBattleStatus.PROGRESS);
				}
				break;
			//---------------------
			case eBattleStatus.PERFORM:
				// Nothing happens here. The machine leaves PERFORM only through
				// OnCompleteAttackPerform or ReceiveLittleGameReturn.
				break;
			//---------------------
			case eBattleStatus.ENDROUND:
				NotifyEndRound();
				MyBattleView.SetHudInteractive(false);
				// When the game is ending, the status stays ENDROUND, so this case runs again on
				// every following frame.
				if(MyBattleMode.IsGameEnding()) return;
				SetSystemStatus(eBattleStatus.STARTROUND);
				break;
			case eBattleStatus.WAITING:
			default:
				break;
			}
		}
		
		//---------------------玩家與敵人比較，先滿的先攻
		private void UpdateProgress()
		{
			// Players are charged before enemies, so when both fill in the same frame, the players
			// are queued ahead of the enemies.
			UpdateProgress(PlayerList, BattleHelper.GetNowSpeed);
			UpdateProgress(EnemyList, BattleHelper.GetNowSpeed);
		}

		//---------------------
		private void UpdateProgress(List<FighterCommander> inList, float fRate = 1f)
		{
			for(int i = 0; i < inList.Count; i++)
			{
				// ChargeBattleTime reports true when this call fills the fighter's bar, and that
				// fighter is then queued for PICKTARGET.
				if( inList[i].ChargeBattleTime(fRate) )
				{
					AddAttackerList( inList[i] );
				}
			}
		}

		//---------------------
		private bool PickAttacker()
		{
			// Only the head of the queue acts. A player attacker aims at the fighter currently
			// selected on the HUD, and an enemy passes null. The next-attacker marker is
			// recomputed because the acting fighter has been removed from the queue.
			if( AttackerList.Count > 0 )
			{
				MyBattleView.ShowFighterInfoUI(AttackerList[0], false);
				//攻擊
				AttackerList[0].OnAttack( AttackerList[0].IsPlayer ? FighterHUD.GetSelectFighter() : null );
				ShowHighlight(false, AttackerList[0]);
				Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.ComboAtkBySameCreature, AttackerList[0]);
				Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.ComboAtkByTeammate, AttackerList[0]);
				//移除
				RemoveAttackerList( AttackerList[0] );
				//Update next attacker
				PickNextAttackFighter();
				
				return true;
			}
			else
			{
				return false;
			}
		}
		
		//---------------------
		private void PickLastRoundFighter()
		{
			//最後一回合討伐判斷
			EndRoundFighter = null;
			//Picker List Data
			int AtkPoint = int.MaxValue;
			int NowAtkPoint;
			for(int i = 0; i < PlayerList.Count; i++)
			{
				// This picks the lowest MySpeedPlusBuff, and with >= a later fighter wins ties.
				// Enemies are scanned after players, so an enemy wins a tie with a player.
				// Example: player speeds 8 and 9 and an enemy speed of 8 give the enemy.
				NowAtkPoint = PlayerList[i].MySpeedPlusBuff;
				
				//Pick [>]變[>=]，讓最後一回合討伐判斷為右邊玩家，像Team X比試
				if( AtkPoint >= NowAtkPoint )
				{
					AtkPoint = NowAtkPoint;
					EndRoundFighter = PlayerList[i];
				}
			}
			
			for(int i = 0; i < EnemyList.Count; i++)
			{
				NowAtkPoint = EnemyList[i].MySpeedPlusBuff;
				
				//Pick [>]變[>=]，讓最後一回合討伐判斷為右邊玩家，像Team X比試
				if( AtkPoint >= NowAtkPoint )
				{
					AtkPoint = NowAtkPoint;
					EndRoundFighter = EnemyList[i];
				}
			}
			
			//Debug
			if( EndRoundFighter == null )
			{
				Debug.LogWarning("PickLastRoundFighter failed !!(All fighter dead)");
			}
		}
		
		//---------------------
		private void PickNextAttackFighter()
		{
			//Clear Last Next Attack fighter
			NextAttackFighter = null;
			
			//Picker List Data
			int AtkPoint = 0;
			int NowAtkPoint;
			for(int i = 0; i < PlayerList.Count; i++)
			{
				// The score is speed plus the charge truncated to an int. The strict < keeps the
				// first fighter on a tie, so players win ties. Example: player 10 + 5.7 = 15 and
				// enemy 12 + 3.2 = 15 keep the player.
				NowAtkPoint = PlayerList[i].MySpeedPlusBuff + (int)PlayerList[i].NowChargeTime;
				
				if( AtkPoint < NowAtkPoint )
				{
					AtkPoint = NowAtkPoint;
					NextAttackFighter = PlayerList[i];
				}
			}
			
			for(int i = 0; i < EnemyList.Count; i++)
			{
				NowAtkPoint = EnemyList[i].MySpeedPlusBuff + (int)EnemyList[i].NowChargeTime;
				
				if( AtkPoint < NowAtkPoint )
				{
					AtkPoint = NowAtkPoint;
					NextAttackFighter = EnemyList[i];
				}
			}
			
			// AtkPoint starts at 0, so if every score is 0 or below, or both lists are empty, no
			// fighter is marked and no charge animation plays.
			if( NextAttackFighter != null )
			{
				NextAttackFighter.PlayChargeAction();
			}
		}

		//---------------------- Event for perform complete
		private void OnCompleteAttackPerform(FighterCommander inFighter)
		{
			// Tutorial
			if (!_isTutorialFirstAttackEnd && !inFighter.IsPlayer)
			{
				_isTutorialFirstAttackEnd = true;
				Util.FrameworkManager.Instance.SendMessage("TutorialEnemyFirstAttack");
			}
			// Ret camera
			BattleCameraHelper.PlayMovement(eCameraMovementType.Original);
			// The info UI is refreshed after every completed action while both sides still have
			// fighters, even when the state is not advanced below.
			if( EnemyList.Count != 0 && PlayerList.Count != 0 )
			{
				MyBattleView.ShowFighterInfoUI(inFighter);
			}
			// While any fighter is still attacking, or the system is in WAITING, the state is left
			// alone. A later completion event then decides the next step.
			if( IsSomeOneAttacking() || SystemStatus == eBattleStatus.WAITING ){
				return;
			}
			if( EnemyList.Count == 0 || PlayerList.Count == 0 )
			{
				SetSystemStatus(eBattleStatus.ENDROUND);
			}
			else
			{
				//被攻擊的敵人
				ShowHighlight( true, inFighter );
				Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.MemberRevive, inFighter);
				if( inFighter.IsPlayer )
				{
					MyBattleView.TrySupportItem();
				}
				
				//最後一個怪(如果為終結技、連擊時不做此結束)
				if( inFighter == EndRoundFighter && !inFighter.IsLastAtkSkill && !inFighter.IsComboAtk )
				{
					// Reached only when the fighter that just acted is the slowest one picked at
					// round start and its action was neither a last-attack skill nor a combo.
					// Every other completion goes back to PICKTARGET to serve the next queued
					// actor.
					SetSystemStatus(eBattleStatus.ENDROUND);
				}
				else
				{
					SetSystemStatus(eBattleStatus.PICKTARGET);
				}
			}
		}

		/// <summary>
		/// Survivors are notified before the fighter is removed from the lists. Removal also drops
		/// it from the attacker and skill queues, so a dead fighter cannot be picked to act later.
		/// </summary>
		private void OnReceiveDeadEvent(FighterCommander inFighter)
		{
			//Notify
			NotifyFighterDead(inFighter);
			//移除角色
			RemoveFighter(inFighter);
			//發放掉落物
			MyBattleMode.PerformDropItem( inFighter );

			//確認主角人數
			if( PlayerList.Count == 0 )
			{
				//變黑
				MyBattleMode.MyBattleCam.PunchCamera(new Vector2(1.5f, 0.8f), 1.5f, 10, 1f);
				MyBattleMode.MyBattleCam.GrayScale(true);
			}
			
			//最後一波時最後一隻敵人被討伐時遊戲結束演出
			if( EnemyList.Count == 0 && MyBattleMode.IsFinalWave() )
			{
				// Set FPS
				MyBattleMode.SetTimeScale(MyBattleMode.TimeScale * 0.3f, true);
				// Time runs at 30% of the current scale, and RewindSlowMotion restores it to 1
				// after the Invoke delay.
				Invoke("RewindSlowMotion", 0.5f);
				
				if( !IsSomeOneAttacking() )
				{
					//改變相機位置
					MyBattleMode.MyBattleCam.PlayMovement(eCameraMovementType.FollowCharacter, inFighter.GetSkeletonTransform());
				}
				
				//收起角色資訊
				MyBattleView.SetFighterInfoVisable(false);
				MyBattleView.ShowBattleUI(false);
				
				// Once set, this flag makes NotifyEndRound return without doing anything, so no
				// end-of-round effects fire during the ending sequence.
				IsEnding = true;
			}

			//閃爍紅燈
			if( inFighter.IsPlayer )
			{
				MyBattleView.Flash(E_Flash.Red);
			}
			
			// These are checked after removal, so the re-picks scan only the remaining fighters.
			// That keeps both markers from pointing at a fighter who is no longer in the lists.
			if( inFighter == EndRoundFighter )
			{
				PickLastRoundFighter();
			}
			if( inFighter == NextAttackFighter )
			{
				PickNextAttackFighter();
			}
			
			MyBattleView.SetHudInteractive(inFighter, false);
			
			ClearSignSymbol(inFighter);
		}
		
		private void RewindSlowMotion()
		{
			//Time scale
			MyBattleMode.SetTimeScale(1f, true);
		}
		//---------------------
		private void NotifyStartRound()
		{
			for(int i = 0; i < PlayerList.Count; i++)
			{
				if( PlayerList[i].IsDead ) continue;
				// Fighters flagged IsDead are skipped, but they are still counted in the list
				// until they are removed.
				PlayerList[i].OnStartRound(TotalRound);
			}
			
			for(int i = 0; i < EnemyList.Count; i++)
			{
				if( EnemyList[i].IsDead ) continue;
				EnemyList[i].OnStartRound(TotalRound);
			}
			Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.Savior);
		}
		
		//---------------------
		private void NotifyEndRound()
		{
			//遊戲結束時不檢查
			if(IsEnding) return;
			
			for(int i = 0; i < PlayerList.Count; i++)
			{
				if( PlayerList[i].IsDead ) continue;
				PlayerList[i].OnEndRound();
			}
			
			for(int i = 0; i < EnemyList.Count; i++)
			{
				if( EnemyList[i].IsDead ) continue;
				EnemyList[i].OnEndRound();
			}
			// This runs after every living fighter has received OnEndRound, so the last-attack
			// record is cleared only once the round's hooks have completed.
			FighterCommander.ClearLastAttackFighter();
		}

		//---------------------
		private void NotifyFighterDead(FighterCommander inFighter)
		{
			//Player
			for(int i = 0; i < PlayerList.Count; i++)
			{
				if( PlayerList[i].IsDead ) continue;
				PlayerList[i].OnFighterDown( inFighter );
			}
			
			//Enemy
			for(int i = 0; i < EnemyList.Count; i++)
			{
				if( EnemyList[i].IsDead ) continue;
				EnemyList[i].OnFighterDown( inFighter );
			}
		}
		
		//---------------
		public void SetSystemStatus(eBattleStatus inStatus)
		{
			// The old value is copied first. Calling this twice in one frame therefore leaves
			// LastStatus at the intermediate status.
			LastStatus = SystemStatus;
			SystemStatus = inStatus;
		}
		
		public void ResetRoundCount()
		{
			// Exactly one round display is active: the PVP one for PVP battles, and the normal one
			// for every other battle type.
			MyBattleView.SettingRoundActive (MyBattleMode.BattleType != eBattleType.PVP);
			MyBattleView.PvpRoundActive (MyBattleMode.BattleType == eBattleType.PVP);
		}

		#region AttackerList Method
		private void AddAttackerList(FighterCommander inFighter)
		{
			// Duplicates are allowed. Remove takes out only the first match, so a fighter added
			// twice stays queued once.
			AttackerList.Add(inFighter);
		}

		private void RemoveAttackerList(FighterCommander inFighter)
		{
			AttackerList.Remove(inFighter);
		}
		
		public void ClearAttacker()
		{
			AttackerList.Clear();
		}
		
		public void ClearEnemyList(List<FighterCommander> inList)
		{
			// This goes through RemoveEnemy, so each fighter in the list is also taken out of the
			// attacker and skill queues.
			for(int i = 0; i < inList.Count; i++)
			{
				RemoveEnemy(inList[i]);
			}
		}
		#endregion
		
		#region Register && UnRegister
		//---------------------
		public void RegisterOnAttackEvent(FighterCommander inFighter)
		{
			// Register and unregister have to be called in pairs with the same fighter, or the
			// callbacks keep firing into this system.
			inFighter.AddOnAttackEvent( OnCompleteAttackPerform );
		}
		//---------------------
		public void UnRegisterOnAttackEvent(FighterCommander inFighter)
		{
			inFighter.RemoveOnAttackEvent( OnCompleteAttackPerform );
		}

		//---------------------
		public void RegisterOnDeadEvent(FighterCommander inFighter)
		{
			inFighter.AddOnDeadEvent( OnReceiveDeadEvent );
		}
		//---------------------
		public void UnRegisterOnDeadEvent(FighterCommander inFighter)
		{
			inFighter.RemoveOnDeadEvent( OnReceiveDeadEvent );
		}
		
		//---------------------
		public void RegisterOnLaunchSkillEvent(FighterCommander inFighter)
		{
			inFighter.AddLaunchSkillEvent( OnReceiveLaunchSkill );
		}
		//---------------------
		public void UnRegisterOnLaunchSkillEvent(FighterCommander inFighter)
		{
			inFighter.RemoveLaunchSkillEvent( OnReceiveLaunchSkill );
		}
		#endregion

		#region PlayerList Method
		//---------------------
		public void AddPlayer( FighterCommander inFighter )
		{
			PlayerList.Add( inFighter );
		}
		//---------------------
		public void RemovePlayer( FighterCommander inFighter )
		{
			PlayerList.Remove( inFighter );
			RemoveAttackerList( inFighter );
			RemoveActiveSkillList( inFighter );
		}
		#endregion
		
		#region EnemyList Method
		//---------------------
		public void AddEnemy( FighterCommander inFighter )
		{
			EnemyList.Add( inFighter );
			
			MyBattleView.UpdateFighterInfoHUD( inFighter );
		}
		//---------------------
		public void RemoveEnemy( FighterCommander inFighter )
		{
			EnemyList.Remove( inFighter );
			RemoveAttackerList( inFighter );
			RemoveActiveSkillList( inFighter );
		}
		#endregion
		
		//---------------------
		private void RemoveFighter(FighterCommander inFighter)
		{
			if( inFighter.IsPlayer ){
				RemovePlayer(inFighter);
			}else{
				RemoveEnemy(inFighter);
			}
		}
		
		#region Sign symbol
		//---------------------
		public void ClearSignSymbol()
		{
			FighterHUD.ClearSignTarget();
		}
		//---------------------
		public void ClearSignSymbol (FighterCommander inFighter)
		{
			FighterHUD.ClearSignTarget(inFighter);
		}
		//---------------------
		public void ShowHighlight(bool bShow)
		{
			FighterHUD.ShowSignSymbol (bShow);
		}
		//---------------------
		public void ReceiveEmptyInput()
		{
			ClearSignSymbol ();
		}
		//---------------------
		public void ShowHighlight(bool bShow, FighterCommander inFighter)
		{
			// The sign is toggled only when the given fighter is the one currently selected on the
			// HUD. For any other fighter this does nothing.
			if(GetSelectFighter() == inFighter)
			{
				FighterHUD.ShowSignSymbol (bShow);
			}
		}
		//---------------------
		public FighterCommander GetSelectFighter()
		{
			return FighterHUD.GetSelectFighter();
		}
		#endregion
		
		public void ExitSystem()
		{
			MyBattleView.SetHudInteractive(false);
			// Moving to WAITING stops the state machine and item progress, and makes
			// OnCompleteAttackPerform return early.
			SetSystemStatus(eBattleStatus.WAITING);
		}
		
		#region 小遊戲相關
		private bool PickLittleGame()
		{
			// The panel is fetched again on every pick, so LittleGameUI follows whatever instance
			// the canvas returns. If the panel is null, the state still moves to PERFORM.
			if(LittleGameList.Count > 0)
			{
				//先打開
				LittleGameUI = UGui.CanvasControl.Instance.ShowPanel<LittleGamePanel>("UGuiPrefabs/LittleGameUI/LittleGamePanel");
				//開始小遊戲
				if(LittleGameUI != null)
				{					
					// The three callbacks arrive in order (start, end, return), and each one
					// refers to LittleGameList[0]. The head entry is removed only in the return
					// callback.
					LittleGameUI.PlayGame(
						LittleGameList[0],
						ReceiveLittleGameStart,
						ReceiveLittleGameEnd,
						ReceiveLittleGameReturn
					);
				}
				
				//收起UI
				MyBattleView.ShowBattleUITween(false);
				MyBattleView.SetFighterInfoVisable(false);
				MyBattleView.ShowFighterInfoUI(false);
				
				if ( LittleGameList.Count > 0 ){
					MyBattleMode.ProcessLittleGameReady( LittleGameList[0].LittleGameType );
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}
		
		private void ReceiveLittleGameStart()
		{
			MyBattleMode.ProcessLittleGameStart( LittleGameList[0].LittleGameType );
		}
		
		private void ReceiveLittleGameEnd(eLittleGameResult inResult, int inValue)
		{
			MyBattleMode.ProcessLittleGameEnd( LittleGameList[0].LittleGameType, inResult, inValue );
		}
		
		private void ReceiveLittleGameReturn()
		{
			if(LittleGameList.Count > 0)
			{
				LittleGameList.RemoveAt(0);
			}
			
			// If either side emptied during the little game, the round ends without restoring the
			// battle UI.
			if( EnemyList.Count == 0 || PlayerList.Count == 0 )
			{
				SetSystemStatus(eBattleStatus.ENDROUND);
				return;
			}

			//回到戰鬥UI
			MyBattleView.ShowBattleUITween(true);
			MyBattleView.SetFighterInfoVisable(true);
			MyBattleView.ShowFighterInfoUI(true);
			SetSystemStatus(eBattleStatus.PICKTARGET);
		}
		
		public void AddLittleGame(baseSkill inGame)
		{
			LittleGameList.Add(inGame);
		}
		
		public void ClearLittleGame()
		{
			LittleGameList.Clear();
		}
		#endregion
		
		#region ActiveSkill 相關
		public void OnReceiveLaunchSkill(FighterCommander inFighter)
		{
			AddActiveSkillList(inFighter);
		}
		
		private void AddActiveSkillList(FighterCommander inFighter)
		{
			ActiveSkillList.Add(inFighter);
		}
		
		private void RemoveActiveSkillList(FighterCommander inFighter)
		{
			ActiveSkillList.Remove(inFighter);
		}
		
		public void ClearLaunchSkill()
		{
			ActiveSkillList.Clear();
		}
		#endregion
		
		private bool PickActiveSkill()
		{
			// Unlike PickAttacker, this does not recompute NextAttackFighter after removing the
			// head of the queue.
			if( ActiveSkillList.Count > 0 )
			{
				MyBattleView.ShowFighterInfoUI(ActiveSkillList[0], false);
				//開始終結 By fighter phase 
				ActiveSkillList[0].OnAttack( ActiveSkillList[0].IsPlayer ? FighterHUD.GetSelectFighter() : null );
				
				ShowHighlight(false, ActiveSkillList[0]);
				//移除
				RemoveActiveSkillList( ActiveSkillList[0] );
				
				return true;
			}
			
			return false;
		}

		//Check have One is attaking
		private bool IsSomeOneAttacking()
		{
			bool isAnyAttacking = false;
			
			for(int i = 0; i < PlayerList.Count; i++)
			{
				// The |= operator visits every fighter. The result is true if at least one fighter
				// on either side reports IsAttacking.
				isAnyAttacking |= PlayerList[i].IsAttacking;
			}
			
			for(int i = 0; i < EnemyList.Count; i++)
			{
				isAnyAttacking |= EnemyList[i].IsAttacking;
			}
			
			return isAnyAttacking;
		}

		//Pvp判斷結束時使用
		public bool IsNoPlayer()
		{
			// A side whose last fighter has died and been removed counts as empty here.
			return PlayerList.Count == 0;
		}

		public bool IsNoEnemy()
		{
			return EnemyList.Count == 0;
		}
	}
}
