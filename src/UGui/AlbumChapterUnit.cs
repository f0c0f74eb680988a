/*
 * Album chapter block. Refresh fills one story row per story id in the data, shows the next marker
 * on every row but the last, and clears focus. It sets the chapter number, title and background
 * from the first story's event. The block is shown only if ManagerSave.Flags.ChcekEvent passes for
 * that first id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UGui
{
	public class AlbumChapterUnit : MonoBehaviour
	{
		public GameObject Container;
		public AlbumStoryUnit StoryUnit;

		public Text ChpaterNum;
		public Text ChapterTitle;
		public Image ChapterBg;

		protected List<AlbumStoryUnit> DataList;

		public void Refresh( AlbumStoryTableData inData )
		{
			List<int> idList = inData.StoryIdList;
			DataList = Container.GetComponentsInChildren<AlbumStoryUnit>( StoryUnit, idList.Count );
			for ( int i = 0; i < DataList.Count; ++i )
			{
				DataList[i].Refresh( idList[i] );
				// For example, with three ids the first two rows show the next marker and the
				// third does not.
				DataList[i].ShowNext( !(i == DataList.Count - 1) );
				DataList[i].SetFocus( false );
			}

			if ( idList.Count > 0 )
			{
				baseEvent data = ManagerData.GameData.GetEvent( idList[0] );
				UIHelper.SetText( ChpaterNum, Util.EventHelper.GetChapterTitle(data) );
				UIHelper.SetText( ChapterTitle, Util.EventHelper.GetChapterName(data) );
				ManagerBundle.GameBundle.GetSpriteAsync( data.ChapterBackGround, E_BundleKind.Chapters, ChapterBg, true );
				UIHelper.SetActive( this, ManagerSave.Flags.ChcekEvent( idList[0] ) );
			}
			else
			{
				UIHelper.SetText( ChpaterNum, string.Empty );
				UIHelper.SetText( ChapterTitle, string.Empty ); 
				UIHelper.SetActive( gameObject, false);
			}
		}
	}
}
