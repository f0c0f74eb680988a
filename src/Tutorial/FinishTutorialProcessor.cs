/*
 * Final tutorial step. It sets the row's flag in the player's saved tutorial data and asks the
 * tutorial manager to save it. On success it records the save, hides the tutorial panel and
 * finishes. Whatever the result, the EditTeam flag then checks the daily reward and announcement
 * panels, and the Main flag starts MainPart2.
 */
using UnityEngine;
using System;
using UGui;
using Util;

namespace Tutorial
{
	public class FinishTutorialProcessor : BaseTutorialProcessor
	{
		public FinishTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}


		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			TutorialManager tutoralManager = FrameworkManager.GetFramework<TutorialManager>();
			ManagerSave.Player.TutorialData.SetFlag( _data.Flag, true );
			tutoralManager.RequestSaveTutorial( delegate( bool inSuccess ) {
				if ( inSuccess == true )
				{
					tutoralManager.SaveFinsihed( Flag );

					CanvasControl.Instance.HidePanel<TutorialPanel>();

					Finished();
				}

				if( Flag == E_TutorialFlag.EditTeam )
				{
					ManagerInfo.CheckOpenDailyRewardPanel();
					ManagerInfo.CheckAnnouncePanel();
				}

				if ( Flag == E_TutorialFlag.Main )
				{
					tutoralManager.StartTutorial( E_TutorialFlag.MainPart2 );
				}

			} );
		}
	}
}
