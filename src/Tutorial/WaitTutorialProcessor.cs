/*
 * Tutorial step that applies the default panel behavior and finishes at once, so only the row's
 * WaitSec delays the next step.
 */
using UnityEngine;
using System;

namespace Tutorial
{
	public class WaitTutorialProcessor : BaseTutorialProcessor
	{
		public WaitTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{
			base.Execute( inFinishedCallback );

			DefaultTutorialPanel();
			Finished();
		}
	}
}
