/*
 * Tutorial step that shows tip IntParam on the tutorial panel and keeps the panel button disabled
 * for 1.5 seconds. On Finished it hides the tip and waits 0.5 seconds before the base completion
 * runs.
 */
using UnityEngine;
using System;
using UGui;
using Util;

namespace Tutorial
{
public class TipTutorialProcessor : BaseTutorialProcessor
	{
		public TipTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}
		
		
		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );
			
			TutorialPanel panel = CanvasControl.Instance.ShowPanel<TutorialPanel>( "UGuiPrefabs/TutorialPanel" );
			if ( panel != null )
			{
				panel.Refresh( _data, Finished, false  );
				panel.ShowTip( _data.IntParam, 0.5f );
				// The button is re-enabled by the 1.5-second timer below, so the tip cannot be
				// dismissed during that time.
				panel.PanelButton.interactable = false;
				FrameworkManager.GetFramework<TutorialManager>().WaitTime( 1.5f, delegate () {
					panel.PanelButton.interactable = true;
				} );
			}
		}
		
		protected override void Finished ()
		{
			TutorialPanel panel = CanvasControl.Instance.FindPanel<TutorialPanel>();
			if ( panel != null )
				panel.HideTip( 0.5f );

			// The base Finished still applies WaitSec after this delay. For example, WaitSec 2
			// means the callback fires 2.5 seconds after Finished.
			FrameworkManager.GetFramework<TutorialManager>().WaitTime( 0.5f, delegate () {
				base.Finished ();
			} );
		}
	}
}
