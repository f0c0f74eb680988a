/*
 * Tutorial step that applies the default panel behavior, unpauses the active battle mode if one is
 * found, and finishes at once without waiting for input.
 */
using UnityEngine;
using System;
using ZalviMex;


namespace Tutorial
{
	public class BattleResumeTutorialProcessor : BaseTutorialProcessor
	{
		public BattleResumeTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}
		
		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			DefaultTutorialPanel();
			
			GameBattleMode gameMode = UnityEngine.Object.FindObjectOfType<GameBattleMode>();
			if ( gameMode != null )
				gameMode.IsPause = false;
			
			Finished();	
		}
	}
}
