/*
 * Tutorial step that shows the tutorial panel and turns on its finger-slide hint once the panel's
 * small UI appears. When the panel calls Finished, it snaps the main panel's scroll view to index
 * 1 before completing.
 */
using UnityEngine;
using System;
using UGui;

namespace Tutorial
{
	public class RightRoomTutorialProcessor : BaseTutorialProcessor
	{
		public RightRoomTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}
		
		
		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			// open tutorial panel
			TutorialPanel panel = CanvasControl.Instance.ShowPanel<TutorialPanel>( "UGuiPrefabs/TutorialPanel" );
			if ( panel != null )
			{
				panel.OnSamllUiShow = delegate() {

					panel.SetFingerSlideActive( true );
				};

				panel.Refresh( _data, Finished, false );
			}
		}

		protected override void Finished ()
		{
			MainGameBasePanel.Instance.Scorll.SnapToIndex( 1 );

			base.Finished();
		}
	}
}
