/*
 * Tutorial step that applies the default panel behavior, pauses the active battle mode if one is
 * found, and finishes at once without waiting for input.
 */
using UnityEngine;
using System;
using ZalviMex;

namespace Tutorial
{
	public class BattlePauseTutorialProcessor : BaseTutorialProcessor
	{
		public BattlePauseTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}


		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );
			
			DefaultTutorialPanel();

			GameBattleMode gameMode = UnityEngine.Object.FindObjectOfType<GameBattleMode>();
			if ( gameMode != null )
				gameMode.IsPause = true;
			
			Finished();
		}
	}
}
