/*
 * Shows one guild row from network data: name, leader, member count coloured by fullness, and
 * flag. A grey background appears when the guild is full or the player has already applied to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

namespace ZalviMex
{
	public class GuildUnit : MonoBehaviour
	{
		public GameObject FocusVfx;
		public GameObject GreyBackground;
		public GuildFlagIcon FlagIcon;
		public EnumColor GuildNumberColor;
		public Text GuildNumberText;
		public Text GuildNameText;
		public Text GuildLeaderName;
		public Text GuildCreateTime;

		protected GuildNetworkData Data;
		/// <summary>
		/// These read Data directly, so they need a prior Refresh with non-null data.
		/// </summary>
		public int Uuid {  get { return Data.Uuid; } }
		public bool IsFull { get { return Data.IsFull; } }
		public string GuidName { get { return Data.CuteName; } }

		void OnDestroy()
		{
			Data = null;
		}

		public void Refresh(GuildNetworkData inData)
		{
			Data = inData;
			OnRefresh();
		}

		public void OnRefresh()
		{
			// Null data hides the whole row instead of clearing its texts.
			if (Data == null)
			{
				UIHelper.SetActive(gameObject, false);
				return;
			}
			bool bIsFull = Data.IsFull;
			UIHelper.SetActive(GreyBackground, bIsFull || ManagerSave.Player.GuildInfo.IsAlreadyApply(Data.Uuid));

			UIHelper.SetText(GuildNameText, Data.CuteName);
			UIHelper.SetText(GuildNumberText, Data.DisplayCount);
			UIHelper.SetText(GuildNameText, Data.CuteName);
			UIHelper.SetText(GuildLeaderName, Data.LeaderName);
			// Colour mode is Full when the guild is full, Almost from 10 members upward, and
			// otherwise Normal; for example, 12 members in a guild that is not full gives Almost.
			UIHelper.SetEnum(GuildNumberColor, (int)(bIsFull ? EGuildNumberMode.Full : (Data.MemberCount >= 10) ? EGuildNumberMode.Almost : EGuildNumberMode.Normal));
			if (FlagIcon != null)
				FlagIcon.Refresh(Data.FlagType, Data.FlagColor);
		}

		public void SetFocus(bool bActive)
		{
			UIHelper.SetActive(FocusVfx, bActive);
		}
	}
}
