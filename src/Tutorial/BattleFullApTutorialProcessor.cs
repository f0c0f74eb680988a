/*
 * Tutorial step that adds 100 to the angry value of the player team leader in the current battle,
 * when a battle mode object exists, and then finishes at once.
 */
using UnityEngine;
using System;
using ZalviMex;

namespace Tutorial
{
	public class BattleFullApTutorialProcessor : BaseTutorialProcessor
	{
		public BattleFullApTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
		    base.Execute( inFinishedCallback );

			GameBattleMode gameMode = UnityEngine.Object.FindObjectOfType<GameBattleMode>();
			if ( gameMode != null )
			{
				FighterCommander leader = BattleHelper.GetTeamLeader(gameMode.PlayerFighters);
				leader.AddAngryValue(100);
			}

			// Finishes whether or not a battle was found.
			Finished();
		}
	}
}
