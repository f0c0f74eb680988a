/*
 * Tutorial step that shows the tutorial panel for the row and hands it Finished, so the message
 * step completes only when the panel invokes that callback.
 */
using UnityEngine;
using System;
using UGui;

namespace Tutorial
{
	public class MessageTutorialProcessor : BaseTutorialProcessor
	{
		public MessageTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}
		
		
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
