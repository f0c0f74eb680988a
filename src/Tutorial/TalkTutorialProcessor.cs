/*
 * Tutorial step that opens the talk panel and plays the talk whose id is IntParam. It finishes
 * when the talk panel calls back, and it logs the row id and talk id on execute and on finish.
 */
using UnityEngine;
using System;
using UGui;

namespace Tutorial
{
	public class TalkTutorialProcessor : BaseTutorialProcessor
	{
		// constructor
		public TalkTutorialProcessor(  E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			Debug.Log( "Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Execute" );
			
			base.Execute( inFinishedCallback );

			UGui.TalkPanel talkPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>( "UGuiPrefabs/TalkPanel" );
			if ( talkPanel != null )
			{
				talkPanel.Play( _data.IntParam, Finished );
			}
		}

		protected override void Finished ()
		{
			Debug.Log( "Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Finished" );

			base.Finished ();
		}
	}
}
