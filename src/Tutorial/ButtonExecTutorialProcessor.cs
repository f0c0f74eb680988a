/*
 * Tutorial step that clicks a scene button for the player. It finds the GameObject named by
 * TagName and invokes the onClick of a Button on that object or, failing that, in its children.
 * Execute and Finished both log the row id and IntParam.
 */
using UnityEngine;
using System;
using UGui;

namespace Tutorial
{
	public class ButtonExecTutorialProcessor : BaseTutorialProcessor
	{
		// constructor
		public ButtonExecTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			Debug.Log( "Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Execute" );
			
			base.Execute( inFinishedCallback );

			GameObject targetGo = GameObject.Find( _data.TagName );
			if ( targetGo != null )
			{
				UnityEngine.UI.Button buttonBase = targetGo.GetComponent<UnityEngine.UI.Button>();
				if ( buttonBase == null )
					buttonBase = targetGo.GetComponentInChildren<UnityEngine.UI.Button>();
				if ( buttonBase != null )
					buttonBase.onClick.Invoke();
			}

			// Finishes even when no object or button was found, so the step never blocks.
			Finished();
		}
		
		protected override void Finished ()
		{
			Debug.Log( "Tutorial(" + _data.Id + ") Talk(" + _data.IntParam + ") Finished" );

			base.Finished ();
		}
	}
}
