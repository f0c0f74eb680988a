/*
 * Tutorial step tied to the scene object named by TagName, which must carry EventObj and
 * SourceLoader components. It passes the object's mesh renderer, model data, skin name, position
 * and rotation to the tutorial panel. When the panel calls Finished, it runs the object's event
 * action, enables its mesh renderer and then completes.
 */
using UnityEngine;
using System;
using UGui;

namespace Tutorial
{
	public class EventObjectTutorialProcessor : BaseTutorialProcessor
	{
		protected GameObject TargetObject;		
		protected EventObj EventObject;
		protected SourceLoader LoaderObject;
		protected MeshRenderer RendererObject;

		public EventObjectTutorialProcessor( E_TutorialFlag inFlag, TutorialTableData inData ) : base( inFlag, inData ){}

		public override void Execute( Action<E_TutorialFlag> inFinishedCallback )
		{	
			base.Execute( inFinishedCallback );


			TargetObject = GameObject.Find( _data.TagName );
			// If the object or either required component is missing, Execute returns without
			// showing the panel or finishing the step.
			if ( TargetObject == null )
				return;

			EventObject = TargetObject.GetComponent<EventObj>();
			if ( EventObject == null )
				return;

			LoaderObject = TargetObject.GetComponent<SourceLoader>();
			if ( LoaderObject == null )
				return;

			RendererObject = TargetObject.GetComponent<MeshRenderer>();

			TutorialPanel panel = CanvasControl.Instance.ShowPanel<TutorialPanel>( "UGuiPrefabs/TutorialPanel" );
			panel.Refresh( _data, Finished, RendererObject, LoaderObject.MoudleData, LoaderObject.SkinName, TargetObject.transform.position, TargetObject.transform.eulerAngles, false  );
		}

		protected override void Finished()
		{
			if ( EventObject != null )
				EventObject.EventAction();

			if ( RendererObject != null )
				RendererObject.enabled = true;

			base.Finished();
		}
	}
}
