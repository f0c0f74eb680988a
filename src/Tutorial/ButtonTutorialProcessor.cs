/*
 * Tutorial step that shows the tutorial panel for the row and hands it Finished, so the step
 * completes only when the panel invokes that callback.
 */
using UnityEngine;
using System;
using UGui;
using UnityEngine.UI;

namespace Tutorial
{
	public class ButtonTutorialProcessor : BaseTutorialProcessor
	{
		public ButtonTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );


			TutorialPanel panel = CanvasControl.Instance.ShowPanel<TutorialPanel>( "UGuiPrefabs/TutorialPanel" );
			if ( panel != null )
			{
				panel.Refresh( _data, Finished, false );
			}
		}
	}
}
