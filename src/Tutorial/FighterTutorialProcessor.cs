/*
 * Battle tutorial step. It records the player team leader when a battle mode exists and shows the
 * tutorial panel. When the panel calls Finished, it launches that leader's active skill before
 * completing.
 */
using UnityEngine;
using System;
using ZalviMex;
using UGui;

namespace Tutorial
{
	public class FighterTutorialProcessor : BaseTutorialProcessor
	{
		int _oldLayerId = 0;
		int _oldSortLayerId = 0;
		int _oldSortOrder = 0;
		/// <summary>
		/// Stays null when no battle mode was found. Finished then completes without launching a
		/// skill.
		/// </summary>
		FighterCommander _fighter;

		public FighterTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			GameBattleMode gameMode = UnityEngine.Object.FindObjectOfType<GameBattleMode>();
			if ( gameMode != null )
				_fighter = BattleHelper.GetTeamLeader( gameMode.PlayerFighters );

			TutorialPanel panel = CanvasControl.Instance.ShowPanel<TutorialPanel>( "UGuiPrefabs/TutorialPanel" );
			if ( panel != null )
				panel.Refresh( _data, Finished, false );
		}

		protected override void Finished()
		{
			if ( _fighter != null )
				_fighter.LaunchActiveSkill();
			base.Finished();
		}
	}
}
