/*
 * Base for tutorial steps. A subclass is built from a flag and one table row, and Execute stores
 * the completion callback. The subclass later calls Finished, which passes the flag to that
 * callback. It does so at once, or after the row's WaitSec delay through the tutorial manager's
 * WaitTime. DefaultTutorialPanel hides the tutorial panel when the row has AutoHide set, and
 * otherwise shows the panel and refreshes it with no callback.
 */
using UnityEngine;
using UGui;
using Util;

namespace Tutorial
{
	public abstract class BaseTutorialProcessor
	{
		protected System.Action<E_TutorialFlag> _finishedCallback;
		protected TutorialTableData _data;

		// flag
		protected	E_TutorialFlag	Flag = E_TutorialFlag.Main;

		protected BaseTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData )
		{
			Flag = inFlag;

			Debug.Log( "Tutorial[" + inData.Event + "] Create." );
			_data = inData;
		}

		public virtual void Execute( System.Action<E_TutorialFlag> inFinishedCallback )
		{
			Debug.Log( "Tutorial(" + _data.Id + ") " + _data.Event + " execute." );
			_finishedCallback = inFinishedCallback;
		}

		/// <summary>
		/// base.Execute must run before this so that _finishedCallback is set. When WaitSec is 0 or
		/// negative, the callback runs synchronously inside Finished.
		/// </summary>
		protected virtual void Finished()
		{
			if ( _data.WaitSec > 0 )
			{
				Debug.Log( "Tutorial(" + _data.Id + ") " + _data.Event + " wait " + _data.WaitSec + " seconds." );
				FrameworkManager.GetFramework<TutorialManager>().WaitTime( _data.WaitSec, delegate() {
					Debug.Log( "Tutorial(" + _data.Id + ") " + _data.Event + " finished." );

					if ( _finishedCallback != null )
						_finishedCallback( Flag );
				} );
			}
			else
			{
				Debug.Log( "Tutorial(" + _data.Id + ") " + _data.Event + " finished." );

				if ( _finishedCallback != null )
					_finishedCallback( Flag );
			}
		}

		protected virtual void DefaultTutorialPanel()
		{
			if ( _data.AutoHide == true )
			{
				CanvasControl.Instance.HidePanel<TutorialPanel>();
			}
			else
			{
				TutorialPanel tutorialPanel = CanvasControl.Instance.ShowPanel<TutorialPanel>( "UGuiPrefabs/TutorialPanel" );
				tutorialPanel.Refresh( _data, null, false );
			}
		}
	}
}
