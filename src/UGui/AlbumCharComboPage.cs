/*
 * Album combo page. Refresh rebuilds the combo list and puts its first unit into the detail view,
 * and selecting a unit updates the detail and the focus. Claiming a prize reports the combo to the
 * server. When the callback check passes, it records the album flag, shows a reward panel if the
 * response holds rewards, refreshes list statuses, reselects the first unit and refreshes the
 * album markers.
 */
using UnityEngine;
using System;

namespace UGui
{
	public class AlbumCharComboPage : MonoBehaviour
	{
		public AlbumComboList ComboList;
		public AlbumComboDetail DetailPage;

		public void Refresh ()
		{
			ComboList.Refresh();
			AlbumComboUnit combo = ComboList.GetFistUnit();
			DetailPage.Refresh( combo.IconData );
			ComboList.SetFocus( combo );

		}

		public void OnSelectUnitClick( AlbumComboUnit inUnit )
		{
			UIAudioHelper.Play(eAudioType.Select);
			DetailPage.Refresh( inUnit.IconData );
			ComboList.SetFocus( inUnit );
		}

		public void OnGetPrizeClick( AlbumComboDetail inData )
		{
			UIAudioHelper.Play(eAudioType.Enter);
			SendReportToServer( inData.IconData );
		}

		private void SendReportToServer( baseAlbumTeam inData )
		{
			ManagerConnect.AlbumConnect.Report( eAlbumType.Combo, inData.ID, delegate ( JSONObject callback ) {
					
				// A failed check returns before any flag or reward is stored.
				if ( ManagerInfo.ServerCallbackCheck( "AlbumReport", callback ) == false )
					return;
				
				ManagerSave.Flags.AddAlbumFlag( eAlbumType.Combo, inData.ID );

				if ( callback[ "reward" ].Count > 0 )
				{
					ZalviMex.NetworkData.RewardData rewardResult = ManagerSave.Player.UpdateReward( callback[ "reward" ], new LogParam{ Event = string.Empty, Action = "AlbumCharCombo", Label = string.Empty, Value = 0 } );
					var panel = CanvasControl.Instance.ShowPanel<RewardPanel>( "UGuiPrefabs/RewardPanel" );
					panel.Refresh( rewardResult, null );
				}

				ComboList.RefreshStatus();
				OnSelectUnitClick( ComboList.GetFistUnit() );
				ZalviMex.AlbumHelper.RefreshAlbumNew();
			});
		}
	}
}
