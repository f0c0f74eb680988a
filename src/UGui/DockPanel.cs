/*
 * Drives the main dock: three animators slide the left, right and bottom docks in or out depending
 * on which room, Left or Right, is shown. Counters, countdown timers and notification badges are
 * refreshed from ManagerSave data. AfterOpen resets the animations, shows the Left dock, refreshes
 * the achievement badges, fetches friend invitations when none are cached and counts open
 * announcements. Update polls every frame, and every SyncTimeGap seconds it asks the game main for
 * notify tips and recounts achievements. Button handlers play a click sound and open other panels
 * through CanvasControl.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
	public class DockPanel : BaseUiPanel
	{
		/// <summary>
		/// Prefab path used to show this panel.
		/// </summary>
		public const string Name = "UGuiPrefabs/DockPanel";

		#region Control

		[Header("Animator")] public Animator AnimatorRight;
		public Animator AnimatorBottom;
		public Animator AnimatorLeft;

		[Header("Control")] public TimerRewardUI TimerRewardUi;

		#endregion

		#region Button

		[Header("Button")] public Button ButtonBg;
		public Button ButtonOption;
		public Button ButtonFBShare;

		#endregion

		#region Other

		[Header("Other")] public EnumIcon OptionEnum;

		public Image ImageBaseOption;
		public Image ImageAwardCount;
		public Image ImageFeedCount;
		public Image ImageWalkCount;

		public Text TextAwardCount;
		public Text TextFeedCount;
		public Text TextWalkCount;

		public CountNumberUI CountAwardUi;
		public CountNumberUI CountFeedUi;
		public CountNumberUI CountWalkUi;

		public FocusEffectUI FocusEffectAward;
		public FocusEffectUI FocusEffectFeed;
		public FocusEffectUI FocusEffectWalk;

		public TimerUI FeedTimerUi;
		public TimerUI WalkTimerUi;
		public TimerUI AwardTimerUi;

		/// <summary>
		/// These values index NotifyImages and NotifyTextCounts: slot 0 is the achievement badge
		/// and slot 1 is mail. The daily achievement badge uses slot 2 (Mail + 1), and invitations
		/// use slot 3.
		/// </summary>
		public enum E_DockNotify
		{
			Achievement = 0,
			Mail = 1,
		}

		public List<Image> NotifyImages;
		public List<Text> NotifyTextCounts;

		public Image RightNotifyImage;
		public Text RightNotifyText;
		public Image DespatchNotifyImage;
		public Text DespatchNotifyText;

		/// <summary>
		/// Last shown counts; RefreshRightNotifyImage changes its widgets only when a new sum
		/// differs from these.
		/// </summary>
		private int RightNotifyCount = 0;
		private int DespatchNotifyCount = 0;

		#endregion

		#region DOTween

		public DOTweenAnimation MailboxDOTween;
		public DOTweenAnimation LivingRoomDOTween;

		#endregion

		/// <summary>
		/// Seconds between notify checks in Update.
		/// </summary>
		public float SyncTimeGap = 30f;
		/// <summary>
		/// Starting at 29 with the default gap of 30, the first check runs about one second after
		/// updates begin instead of after 30.
		/// </summary>
		private float ftimestamp = 29f;

		private bool _optionOn;

		public bool IsShow { get; protected set; }

		/// <summary>
		/// Setting this also passes index 1 (on) or 0 (off) to OptionEnum, and shows ButtonBg only
		/// while the options are open.
		/// </summary>
		public bool OptionOn
		{
			get { return _optionOn; }
			set
			{
				_optionOn = value;
				UIHelper.SetEnum(OptionEnum, _optionOn ? 1 : 0);
				UIHelper.SetActive(ButtonBg, _optionOn);
			}
		}

		/// <summary>
		/// The ToString() of each value is passed to Animator.Play, so the animator state names
		/// must match these names exactly.
		/// </summary>
		public enum EDockPanelState
		{
			GoToOn,
			GoToOff,
			On,
			Off
		}

		private MainGameBasePanel.EBaseRoom _dockRoom;

		public MainGameBasePanel.EBaseRoom DockRoom
		{
			get { return _dockRoom; }
			set { _dockRoom = value; }
		}

		/// <summary>
		/// The back button does nothing for this panel.
		/// </summary>
		public override void OnBackButtonClicked()
		{
			// Do nothing.
		}

		public override void AfterOpen()
		{
			// The docks are snapped to Off here before ShowDock starts the transitions for the
			// Left room.
			if (AnimatorRight.gameObject.activeSelf)
			{
				AnimatorRight.Play(EDockPanelState.Off.ToString());
			}

			AnimatorLeft.Play(EDockPanelState.Off.ToString());

			UIHelper.SetActive(ButtonFBShare, false);

			ShowDock();

			HideAllNotifyTipImage();
			// The callback recounts the daily achievement badge once the flags are refreshed.
			ManagerSave.Flags.RefreshAchiFlags(() => { RefreshDailyAchiTips(); });

			// Invitations are fetched here only when none are cached; a friend_ask tip in
			// RefreshNotifyTipsImage also triggers a fetch.
			if (ManagerSave.Player.InviteFriendsAmount == 0)
			{
				GetInviteFriend();
			}

			DespatchPanel.GetDespatchData();

			// 跑馬燈數量
			var inTimeAnno = AnnounceTableData.GetAnnounceDataInTime();
			// Counts the in-time announcements that CheckAnnounceOpen accepts and stores the total
			// in AnnounceCount.
			var amount = 0;
			foreach (var item in inTimeAnno)
			{
				if (GeneralAnnounceInfo.CheckAnnounceOpen(item.Id))
				{
					amount++;
				}
			}
			ManagerSave.Player.AnnounceCount = amount;
		}

		public override void OnTop(bool inIsFirstTime)
		{
			base.OnTop(inIsFirstTime);
			SystemSwitchHelper.RefreshInspectCount();
		}

		#region Dock

		/// <summary>
		/// Plays GoToOff for the docks the current room shows; IsShow stops this from replaying
		/// when the docks are already hidden.
		/// </summary>
		public void HideDock()
		{
			if (!IsShow)
			{
				return;
			}

			if (DockRoom == MainGameBasePanel.EBaseRoom.Left)
			{
				AnimatorRight.Play(EDockPanelState.GoToOff.ToString());
				AnimatorBottom.Play(EDockPanelState.GoToOff.ToString());
			}
			else
			{
				AnimatorLeft.Play(EDockPanelState.GoToOff.ToString());
			}

			IsShow = false;
		}

		/// <summary>
		/// The Left room brings in the bottom and right docks and snaps the left dock off; the
		/// Right room does the reverse. Both close the options menu. Any other room value plays no
		/// animation but still sets IsShow.
		/// </summary>
		public void ShowDock(MainGameBasePanel.EBaseRoom inDockRoom = MainGameBasePanel.EBaseRoom.Left)
		{
			if (inDockRoom == MainGameBasePanel.EBaseRoom.Left)
			{
				AnimatorBottom.Play(EDockPanelState.GoToOn.ToString());
				AnimatorRight.Play(EDockPanelState.GoToOn.ToString());
				AnimatorLeft.Play(EDockPanelState.Off.ToString());

				OptionOn = false;
				DockRoom = MainGameBasePanel.EBaseRoom.Left;
				HideAllNotifyTipImage();
				RefreshAchievementTips();

				UIHelper.SetActive(ButtonFBShare, false);
			}
			else if (inDockRoom == MainGameBasePanel.EBaseRoom.Right)
			{
				AnimatorBottom.Play(EDockPanelState.Off.ToString());
				AnimatorRight.Play(EDockPanelState.Off.ToString());
				AnimatorLeft.Play(EDockPanelState.GoToOn.ToString());

				OptionOn = false;
				DockRoom = MainGameBasePanel.EBaseRoom.Right;
				RefreshInteractive(false);

				// The share button appears only when the Facebook share system is not locked and a
				// Facebook login exists.
				UIHelper.SetActive(ButtonFBShare, !SystemSwitchHelper.IsLock(eSystemSwitchType.FacebookShare) && FaceBookHelpe.Instance.IsFaceBookLogin());
			}

			IsShow = true;
		}

		#endregion

		#region Interactive Refresh

		/// <summary>
		/// Refreshes the counters. When walking is unavailable, it also starts the walk countdown,
		/// whose expiry refreshes the counters again.
		/// </summary>
		public void RefreshInteractive(bool inUpdateCount = true)
		{
			var data = ManagerSave.Player.InteractiveData;
			RefreshInteractiveCount(inUpdateCount);
			if (!data.Walkable)
			{
				WalkTimerUi.SetCountdownDateTime(data.WalkCount > 0 && data.LeftWalkCd > 0
					? data.WalkCdTime
					: data.ResetTime, () =>
					{
						RefreshInteractiveCount(inUpdateCount);
					});
			}
		}

		/// <summary>
		/// Walk, Feed, Award 共用
		/// </summary>
		/// <param name="inUpdateCount"></param>
		public void RefreshInteractiveCount(bool inUpdateCount = true)
		{
			var data = ManagerSave.Player.InteractiveData;

			// Outside the Right room, the walk and feed timers are hidden and the counts are set
			// without UpdateNumber. AwardTimerUi is left as it is.
			if (DockRoom != MainGameBasePanel.EBaseRoom.Right)
			{
				UIHelper.SetActive(WalkTimerUi, false);
				UIHelper.SetActive(FeedTimerUi, false);

				CountAwardUi.SetNumber(data.AwardCount);
				CountFeedUi.SetNumber(data.FeedCount);
				CountWalkUi.SetNumber(data.WalkCount);
				return;
			}

			UIHelper.SetActive(WalkTimerUi, !data.Walkable);
			UIHelper.SetActive(FeedTimerUi, !data.Feedable);
			// The award timer shows only when an award is unavailable yet awards remain.
			UIHelper.SetActive(AwardTimerUi, !data.Awardable && data.AwardCount > 0);

			if (!data.Feedable)
			{
				FeedTimerUi.SetCountdownDateTime(data.ResetTime, RefreshFeedCount);
			}
			if (!data.Walkable)
			{
				// The countdown targets WalkCdTime while walks remain and a cooldown runs, and
				// targets ResetTime otherwise. With WalkCount 2 and LeftWalkCd 30 it uses
				// WalkCdTime; with WalkCount 0 it uses ResetTime.
				WalkTimerUi.SetCountdownDateTime(data.WalkCount > 0 && data.LeftWalkCd > 0
						? data.WalkCdTime
						: data.ResetTime,
					RefreshWalkCount);
			}

			// ShowDock's Right branch reaches this with false, so entering the room sets the
			// numbers directly.
			if (inUpdateCount)
			{
				CountAwardUi.UpdateNumber(data.AwardCount);
				CountFeedUi.UpdateNumber(data.FeedCount);
				CountWalkUi.UpdateNumber(data.WalkCount);
			}
			else
			{
				CountAwardUi.SetNumber(data.AwardCount);
				CountFeedUi.SetNumber(data.FeedCount);
				CountWalkUi.SetNumber(data.WalkCount);
			}
		}

		/// <summary>
		/// Timer callback: writes the feed count and hides the timer once feeding is available
		/// again.
		/// </summary>
		private void RefreshFeedCount()
		{
			var data = ManagerSave.Player.InteractiveData;
			TextFeedCount.text = data.FeedCount.ToString();
			FeedTimerUi.gameObject.SetActive(!data.Feedable);
		}

		private void RefreshWalkCount()
		{
			var data = ManagerSave.Player.InteractiveData;
			TextWalkCount.text = data.WalkCount.ToString();
			WalkTimerUi.gameObject.SetActive(!data.Walkable);
		}

		#endregion

		#region Button.Clicked

		public void OnButtonOptionClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			// The animation is picked from the state before the toggle, so an open menu plays
			// GoToOff.
			AnimatorRight.Play(OptionOn ? EDockPanelState.GoToOff.ToString() : EDockPanelState.GoToOn.ToString());
			OptionOn = !OptionOn;
		}

		public void OnButtonMailboxClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			var json = new JSONObject();
			// Requests mails starting from the last known mail ID. Only a reply that passes
			// ServerCallbackCheck is added to the save, and then the mailbox opens.
			json.AddField("id", ManagerSave.Player.LastMailID);
			ManagerConnect.Info.DoGetMails(json, (_value) =>
			{
				var title = LocalizeManager.Instance.GetMessage("PageTitle_Mail");
				if (!ManagerInfo.ServerCallbackCheck(title, _value))
				{
					return;
				}

				ManagerSave.GameSave.AddMail(_value);

				var panel = CanvasControl.Instance.ShowPanel<MailBoxPanel>("UGuiPrefabs/MailboxPanel");
				panel.Refresh();
			});
		}

		public void OnButtonAchievemntClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			// The first click clears bCanSyncServer and opens the panel after the flags refresh.
			// Later clicks open it at once with the current flags until something sets the flag
			// again.
			if (MainGameBasePanel.Instance.bCanSyncServer)
			{
				MainGameBasePanel.Instance.bCanSyncServer = false;
				ManagerSave.Flags.RefreshAchiFlags(() =>
				{
					var panel = CanvasControl.Instance.ShowPanel<AchievementInfoPanel>("UGuiPrefabs/AchievementInfoPanel");
					if (panel)
					{
						panel.Refresh();
					}
				});
			}
			else
			{
				var panel = CanvasControl.Instance.ShowPanel<AchievementInfoPanel>("UGuiPrefabs/AchievementInfoPanel");
				if (panel != null)
				{
					panel.Refresh();
				}
			}
		}

		public void OnButtonDailyAchievemntClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			// Same gating as the achievement button, but it opens the daily panel.
			if (MainGameBasePanel.Instance.bCanSyncServer)
			{
				MainGameBasePanel.Instance.bCanSyncServer = false;
				ManagerSave.Flags.RefreshAchiFlags(() =>
				{
					var panel = CanvasControl.Instance.ShowPanel<DailyInfoPanel>("UGuiPrefabs/DailyInfoPanel");
					if (panel)
					{
						panel.Refresh();
					}
				});
			}
			else
			{
				var panel = CanvasControl.Instance.ShowPanel<DailyInfoPanel>("UGuiPrefabs/DailyInfoPanel");
				if (panel != null)
				{
					panel.Refresh();
				}
			}
		}

		public void OnButtonBackpackClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			SystemSwitchHelper.ShowBackpackPanel(BackpackPanel.eBackpackPage.Equip);
		}

		public void OnButtonPvpClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			CanvasControl.Instance.ShowPanel<PvpPreparePanel>("UGuiPrefabs/PvpPreparePanel");
		}

		public void OnButtonGuildClcked()
		{
			ZalviMex.GuildHelper.OnGuildButtonClcked();
		}

		public void OnButtonSnExchangeClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			MessageBoxHelper.ShowWorking();
		}

		public void OnButtonAccountBindClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			MessageBoxHelper.ShowWorking();
		}

		public void OnButtonLoginRewardClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			var panel = CanvasControl.Instance.ShowPanel<DailyLoginRewardPanel>("UGuiPrefabs/DailyLoginRewardPanel");
			panel.Refresh();
		}

		public void OnButtonFriendsClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);

			var panel = CanvasControl.Instance.ShowPanel<FriendInfoPanel>("UGuiPrefabs/FriendInfoPanel");
			panel.SetDefaultPage(2);
		}

		public void OnButtonAnnouncementClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			var panel = CanvasControl.Instance.ShowPanel<AnnouncePanel>("UGuiPrefabs/AnnouncePanel");
			panel.Refresh();
		}

		public void OnButtonOptionSettingClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			CanvasControl.Instance.ShowPanel<SystemPanel>("UGuiPrefabs/SystemPanel");
		}

		public void OnButtonClueClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);

			var gqhp = CanvasControl.Instance.ShowPanel<GameQuestHintPanel>("UGuiPrefabs/GameQuestHintPanel");
			gqhp.SetDefaultPage(3);
		}

		public void OnButtonToRightRoomClicked()
		{
			if (MainGameBasePanel.Instance != null)
			{
				MainGameBasePanel.Instance.OnButtonToRightRoomClicked();
			}
		}

		public void OnButtonToLeftRoomClicked()
		{
			if (MainGameBasePanel.Instance != null)
			{
				MainGameBasePanel.Instance.OnButtonToLeftRoomClicked();
			}
		}

		public void OnButtonPetRoomClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			var panel = CanvasControl.Instance.ShowPanel<DecorationPanel>("UGuiPrefabs/DecorationPanel");
			panel.Refresh();
		}

		public void OnButtonGoFriendRoomClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			CanvasControl.Instance.ShowPanel<FriendInteractivePanel>("UGuiPrefabs/FriendInteractivePanel");
		}

		public void OnButtonFBShareClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			// Sharing needs a Facebook login and a finished main tutorial. Without a login, a
			// confirm box appears, and accepting it only shows the working message.
			if (FaceBookHelpe.Instance.IsFaceBookLogin())
			{
				if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Main))
				{
					FaceBookHelpe.Instance.FaceBookShare(FaceBookHelpe.ShareType.PetRoom, this);
				}
			}
			else
			{
				MessageBox.ShowConfirmMessage(
					LocalizeManager.Instance.GetMessage("FaceBook_ShareTitle"),
					LocalizeManager.Instance.GetMessage("FaceBook_NoBind"),
					(result) =>
					{
						if (result)
						{
							MessageBoxHelper.ShowWorking();
						}
					});
			}
		}

		public void OnButtonBackRoomClicked()
		{
			Debug.Log("Back room");
			// The loading panel is shown before the scene switches to the Right room and the dock
			// is set to match.
			var loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
			loadingPanel.Refresh(LoadingParam.LeaveSceneParam);

			MainGameBasePanel.Instance.ShowInteractiveRoom(MainGameBasePanel.EBaseRoom.Right);
			ShowDock(MainGameBasePanel.EBaseRoom.Right);
		}

		public void OnButtonDespatchClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
			var despatchPanel = CanvasControl.Instance.ShowPanel<DespatchPanel>("UGuiPrefabs/DespatchPanel");
			despatchPanel.Show();
		}

		#endregion

		#region Notify Fun

		private void HideAllNotifyTipImage()
		{
			// The loop runs to NotifyImages.Count, so NotifyTextCounts needs at least as many
			// entries.
			for (var i = 0; i < NotifyImages.Count; i++)
			{
				NotifyImages[i].gameObject.SetActive(false);
				NotifyTextCounts[i].gameObject.SetActive(false);
			}
		}

		void Update()
		{
			// Frame time accumulates until the gap is reached; the check then resets the timer and
			// recounts the achievement badges. The mail, invite and right-side badges are
			// refreshed every frame regardless.
			if (ftimestamp < SyncTimeGap)
			{
				ftimestamp += Time.deltaTime;
			}
			else
			{
				ManagerMain.GameMain.CheckNotifyTips(RefreshNotifyTipsImage);
				ftimestamp = 0f;
				RefreshAchievementTips();
			}

			RefreshNotifyTipsImage();
			RefreshRightNotifyImage();
		}

		public void RefreshAchievementTips()
		{
			RefreshDailyAchiTips();
			RefreshGeneralAchiTips();
		}

		public void RefreshDailyAchiTips()
		{
			int count = 0;
			List<baseAchievement> achievements = ManagerData.GameData.GetDailyAchievement();
			foreach (var item in achievements)
			{
				var isOn = true;
				unitAchievement data = ManagerSave.Flags.GetAchievement(item.ID);
				// A daily achievement counts as pending when it has no saved record or its status
				// is not Finish.
				if (data == null || data.Status != (int)E_MissionStatus.Finish)
				{
					count++;
				}

				// 如果沒有打開，就要從計算中移除。
				if (!isOn)
				{
					count--;
				}
			}
			// 超過99就固定顯示。
			if (count > 99)
			{
				count = 99;
			}
			// With a count of 0, the slot 2 badge and its text are hidden.
			UIHelper.SetActive(NotifyImages[(int)E_DockNotify.Mail + 1], (count > 0));
			UIHelper.SetActive(NotifyTextCounts[(int)E_DockNotify.Mail + 1], (count > 0));
			UIHelper.SetText(NotifyTextCounts[(int)E_DockNotify.Mail + 1], count.ToString());
		}

		public void RefreshGeneralAchiTips()
		{
			int count = 0;
			List<unitAchievement> data = ManagerSave.Flags.AllAchievement();
			foreach (var item in data)
			{
				// 如果不是「成就」類型則不計算。
				if (item.DataID != 0 && item.Status == (int)E_MissionStatus.Achieved)
				{
					count++;
				}
			}
			// 超過99就固定顯示。
			if (count > 99)
			{
				count = 99;
			}
			UIHelper.SetActive(NotifyImages[(int)E_DockNotify.Achievement], (count > 0));
			UIHelper.SetActive(NotifyTextCounts[(int)E_DockNotify.Achievement], (count > 0));
			UIHelper.SetText(NotifyTextCounts[(int)E_DockNotify.Achievement], count.ToString());
		}

		private void RefreshNotifyTipsImage()
		{
			var notifyTips = ManagerSave.Player.NotifyTips;
			var size = notifyTips.Count;
			for (var i = 0; i < size; i++)
			{
				// A pending friend_ask tip is consumed by zeroing its count, and it triggers an
				// invitation fetch.
				if (notifyTips[i].FunctionName.Equals("friend_ask") && notifyTips[i].Count > 0)
				{
					notifyTips[i].Count = 0;
					GetInviteFriend();
				}

				// The invite and mail badges are set inside the tip loop, so an empty NotifyTips
				// list leaves them as they were.
				if (ManagerSave.Player.InviteFriendsAmount > 0)
				{
					UIHelper.SetActive(NotifyImages[3], true);
					UIHelper.SetActive(NotifyTextCounts[3], true);

					UIHelper.SetText(NotifyTextCounts[3], ManagerSave.Player.InviteFriendsAmount.ToString());
				}
				else
				{
					UIHelper.SetActive(NotifyImages[3], false);
				}

				var mailSize = ManagerSave.Player.Mails.Count;
				if (mailSize > 0)
				{
					// The mail badge caps at 99 as well, so 150 mails show 99.
					if (mailSize > 99)
					{
						mailSize = 99;
					}
					UIHelper.SetActive(NotifyImages[(int)E_DockNotify.Mail], true);
					UIHelper.SetActive(NotifyTextCounts[(int)E_DockNotify.Mail], true);

					UIHelper.SetText(NotifyTextCounts[(int)E_DockNotify.Mail], mailSize.ToString());
				}
				else
				{
					UIHelper.SetActive(NotifyImages[(int)E_DockNotify.Mail], false);
				}
			}
		}

		private void RefreshRightNotifyImage()
		{
			// The right badge sums finished toys, new album entries and finished despatches; 1 + 2
			// + 3 gives 6, while the despatch badge shows 3.
			int origRightNotifyCount = RightNotifyCount;
			int origDespatchNotifyCount = DespatchNotifyCount;
			RightNotifyCount = 0;
			DespatchNotifyCount = 0;

			RightNotifyCount += ManagerSave.Player.Buffs.ToyFinishCount;
			RightNotifyCount += MainGameBasePanel.Instance.AlbumNewCount;
			DespatchNotifyCount = ManagerSave.Player.GetDespatchFinishCount();
			RightNotifyCount += DespatchNotifyCount;

			if (RightNotifyCount != origRightNotifyCount)
			{
				UIHelper.SetActive(RightNotifyImage, RightNotifyCount > 0);
				UIHelper.SetText(RightNotifyText, RightNotifyCount.ToString());
			}

			if (DespatchNotifyCount != origDespatchNotifyCount)
			{
				UIHelper.SetActive(DespatchNotifyImage, DespatchNotifyCount > 0);
				UIHelper.SetText(DespatchNotifyText, DespatchNotifyCount.ToString());
			}
		}

		private void GetInviteFriend()
		{
			// After the notice-friend list arrives, an open FriendInfoPanel gets its NoticeFriend
			// button hint updated. Its invite list is refreshed only while that page is enabled.
			ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.NoticeFriend, (_value) =>
			{
				var getPanel = CanvasControl.Instance.FindPanel<FriendInfoPanel>();
				if (getPanel != null)
				{
					getPanel.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.NoticeFriend,
						ManagerSave.Player.InviteFriendsAmount > 0);
					if (getPanel.NoticeFriendPage.enabled)
					{
						getPanel.NoticeFriendPage.RefreshInviteList();
					}
				}
			});
		}

		#endregion
	}
}
