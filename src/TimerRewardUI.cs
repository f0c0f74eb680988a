/*
 * Shows a timer-reward button while the current time falls inside an activity window that the
 * player has not yet claimed. Activities are loaded once in Awake. While the component is enabled,
 * OnSecondUpdate runs every second, and Refresh shows or hides the button through HasReward, which
 * also writes the window into TextTime. A click checks HasReward again and requests the reward
 * from the server. On success it shows RewardPanel and passes the activities to
 * NotificationHelper.
 */
using System.Collections.Generic;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

/// <summary>
/// 時間獎勵
/// </summary>
public class TimerRewardUI : MonoBehaviour
{
	public List<unitActivity> Activities { get; protected set; }

	private void Awake()
	{
		Activities = ManagerData.GetAllTimerReward();
	}

	#region Button

	public Button ButtonTimerReward;

	public Text TextTime;

	#endregion

	protected unitActivity CurrentActivity;

	private void Start()
	{
		UIHelper.SetActive(ButtonTimerReward, false);
	}

	private void OnEnable()
	{
		if (!IsInvoking())
		{
			InvokeRepeating("OnSecondUpdate", 1.0f, 1.0f);
		}
	}

	private void OnDisable()
	{
		if (IsInvoking())
		{
			CancelInvoke("OnSecondUpdate");
		}
	}

	private void OnSecondUpdate()
	{
		Refresh();
	}

	public void Refresh()
	{
		UIHelper.SetActive(ButtonTimerReward, HasReward(out CurrentActivity));
	}

	public void OnButtonTimerRewardClicked()
	{
		UIAudioHelper.Play(eAudioType.Enter, 0.0f, 1.0f);
		unitActivity currentActivity;
		if (!HasReward(out currentActivity))
		{
			return;
		}

		ManagerConnect.Info.RequestTimerReward(currentActivity, (inResult, inResponse) =>
		{
			if (!inResult)
			{
				return;
			}
			RewardPanel rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
			if (rewardPanel != null)
			{
				rewardPanel.Refresh(inResponse.reward);
			}
			NotificationHelper.SendAllTimerReward(Activities);
		});
	}

	public bool HasReward(out unitActivity outActivity)
	{
		var now = Util.DateTimeHelper.DateTimeNow;

		var size = Activities.Count;
		for (var i = 0; i < size; i++)
		{
			var activity = Activities[i];
			var startTime = activity.GetStartTime();
			var endTime = activity.GetEndDateTime();

			if (now < startTime || now > endTime)
			{
				continue;
			}

			// A last claim at or after this window's start means it was already taken. For a
			// 12:00–13:00 window, a claim at 12:05 skips it.
			if (ManagerSave.Player.LastTimerReward >= startTime)
			{
				continue;
			}

			UIHelper.SetText(TextTime, startTime.ToString("HH:mm") + "~" + endTime.ToString("HH:mm"));
			outActivity = activity;
			return true;
		}

		outActivity = new unitActivity();
		return false;
	}
}
