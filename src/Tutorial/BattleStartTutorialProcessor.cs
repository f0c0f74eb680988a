/*
 * Tutorial step that starts a scripted battle for stage IntParam on Easy. It sets up and begins
 * the battle cache, plays the fight sound, sets a fixed five-slot item loadout with two empty
 * slots, and changes to the battle scene using that stage's scenery id.
 */
using UnityEngine;
using System;

namespace Tutorial
{
 public class BattleStartTutorialProcessor : BaseTutorialProcessor
	{
		public BattleStartTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}
		
		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			ManagerTempInfo.Temp.NewBattleCache.Setup(0, _data.IntParam, eBattleDifficulty.Easy, true);
			ManagerTempInfo.Temp.NewBattleCache.BattleBeginCache( new JSONObject() );
			Singleton<Obrivel.AudioSingleton>.Instance.Play("SFX_UI_Fight"); // 首次點擊戰鬥相關按鈕的聲音 & 音樂
			unitBattleInfo info = ManagerData.GameData.GetNewBattleInfo(_data.IntParam, eBattleDifficulty.Easy);
			ManagerSave.Player.UsingItems = new string[5] {"30001", "33008", "30005", string.Empty, string.Empty};
			ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, info.SceneryID);
			
			// Runs right after the scene change is requested, not after the new scene has loaded.
			Finished();	
		}
	}
}
