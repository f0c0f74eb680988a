/*
 * Tutorial step that applies the default panel behavior and then waits for the game event named in
 * GameEvent. It registers Finished with the tutorial manager under this flag. With a null or empty
 * GameEvent it finishes at once.
 */
using UnityEngine;
using System;
using Util;

namespace Tutorial
{
	public class WaitGameEventTutorialProcessor : BaseTutorialProcessor
	{
		public WaitGameEventTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			DefaultTutorialPanel();

			if ( string.IsNullOrEmpty( _data.GameEvent ) == false )
			{
				Debug.Log( "Wait Game Event:[" + _data.GameEvent + "]");
				FrameworkManager.GetFramework<TutorialManager>().RegisterGameEvent( Flag, _data.GameEvent, Finished );
			}
			else
			{
				Debug.Log( "Receive Event:[" + _data.GameEvent + "]");
				Finished();
			}
		}
	}
}
