/*
 * Defines EventGroupData and MapObject, one clickable location on the map. In Awake, a location
 * whose numeric Id matches an entry in the game's map list loads its event groups through
 * EventGroupCache. Refresh updates the lottery reward badge, then CheckShowHint picks a hint icon
 * type from each group's current event; after that, the hint is shown or hidden and the title text
 * is set. The Active setter switches the button, sprite, text background, animated images and
 * child particle systems together, and a hint only shows while Active is true.
 */
using System;
using System.Collections.Generic;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class EventGroupData
	{
		public string Name;
		/// <summary>
		/// CurEventIndex indexes this list; CheckShowHint parses the selected entry as an integer
		/// event id.
		/// </summary>
		public List<string> EventIDs;
		public int CurEventIndex;
	}

	public class MapObject : MonoBehaviour
	{
		public const string LocalizeKey = "Map_Title_";
		public string Id;
		public Sprite SpriteActive;
		public Sprite SpriteDeactive;
		public Button ButtonObject;
		public Image ImageObject;
		public Image ImageTextBg;
		public Text TextObject;
		public GameObject Hint;
		public List<EventGroupData> EventGroup;
		public bool bHint;
		public EnumIcon HintTypeIcon;
		public Image RewardHintImage;
		public Text RewardHintText;
		private bool _active;
		private ParticleSystem[] _parlist;
		public List<Image> AniImageList;

		private void Awake()
		{
			this.EventGroup = new List<EventGroupData>();
			int num;
			// Only numeric ids listed in the map data load event groups. A non-numeric id such as
			// "Base" keeps the empty list.
			bool flag = int.TryParse(this.Id, out num);
			if (this.EventGroup.Count == 0 && flag && this.CheckMapEventData())
			{
				this.EventGroup = EventGroupCache.GetData(this.Id);
			}
			// Particle systems are collected once here so the Active setter can switch them
			// without searching the hierarchy again.
			this._parlist = base.GetComponentsInChildren<ParticleSystem>();
		}
		private bool CheckMapEventData()
		{
			foreach (baseMap current in ManagerData.GameData.dMap)
			{
				// Matches by the string form of each map Id, so an Id of "07" would not match map
				// 7.
				if (current.Id.ToString().Equals(this.Id))
				{
					return true;
				}
			}
			return false;
		}
		public void CheckShowHint()
		{
			// A missing or non-interactable button clears the hint without evaluating any events.
			if (this.ButtonObject == null || !this.ButtonObject.IsInteractable())
			{
				this.bHint = false;
				return;
			}
			int num = -1;
			foreach (EventGroupData current in this.EventGroup)
			{
				EventHelper.CheckPrerequisites(current);
				baseEvent @event = ManagerData.GameData.GetEvent(int.Parse(current.EventIDs[current.CurEventIndex]));
				// Events with ID 0, events already done and events whose precondition fails are
				// skipped.
				if (@event.ID != 0)
				{
					if (EventHelper.CheckEventHasDone(@event.ID))
					{
						continue;
					}
					if (!EventHelper.CheckEventPreCondition(@event))
					{
						continue;
					}
					// Hint codes: 2 (battle, or lock status "1") stops the scan at once. Codes 3
					// and 1 overwrite any earlier value, and 0 is set only while nothing else has
					// been found. So a later group can turn 3 into 1 or 1 into 3, but 2 always
					// wins.
					if (@event.Kind == E_EventKind.Battle || @event.LockEventStatus.Equals("1"))
					{
						num = 2;
						break;
					}
					// The precondition has already passed at this point, so any event with lock
					// status "2" ends up with code 3.
					if (@event.LockEventStatus.Equals("2") && (EventHelper.CheckMissionStep(@event.MarkFinishedMissionID, 2) || EventHelper.CheckEventPreCondition(@event)))
					{
						num = 3;
					}
					else if (@event.Kind == E_EventKind.MixMission || (@event.Kind == E_EventKind.Activity && !@event.bDailyEvent) || @event.Kind == E_EventKind.UpdateMissionStep)
					{
						if (num == -1)
						{
							num = 0;
						}
					}
					else if (@event.Kind == E_EventKind.Reciprocation)
					{
						num = 1;
					}
				}
			}
			// The chosen code is used as the enum index of HintTypeIcon, and the icon image is
			// resized to its sprite's native size.
			if (num != -1 && this._active)
			{
				this.bHint = true;
				UIHelper.SetEnum(this.HintTypeIcon, num);
				this.HintTypeIcon.MyImage.SetNativeSize();
			}
			else
			{
				this.bHint = false;
			}
		}
		public bool Active
		{
			get
			{
				return this._active;
			}
			set
			{
				this._active = value;
				UIHelper.SetInteractable(this.ButtonObject, this._active);
				UIHelper.SetSprite(this.ImageObject, this._active ? this.SpriteActive : this.SpriteDeactive);
				UIHelper.SetActive(this.ImageTextBg, this._active);
				foreach (Image current in this.AniImageList)
				{
					if (current != null)
					{
						UIHelper.SetActive(current, this._active);
					}
				}
				// The particle list is null before Awake has run, so the check lets Active be set
				// earlier.
				if (this._parlist != null)
				{
					ParticleSystem[] parlist = this._parlist;
					for (int i = 0; i < parlist.Length; i++)
					{
						ParticleSystem component = parlist[i];
						UIHelper.SetActive(component, this._active);
					}
				}
			}
		}
		public void RefreshLotteryHint()
		{
			if (this.ButtonObject == null || !this.ButtonObject.IsInteractable())
			{
				UIHelper.SetActive(this.RewardHintImage, false);
				return;
			}
			unitPlayer.MapEventLotteryInfo eventLotteryInfo = ManagerSave.Player.GetEventLotteryInfo(this.Id);
			if (eventLotteryInfo == null)
			{
				UIHelper.SetActive(this.RewardHintImage, false);
				return;
			}
			// The badge shows while the collected count differs from the maximum, with the
			// remainder as its text; for example, max 3 and got 1 shows "2".
			UIHelper.SetActive(this.RewardHintImage, eventLotteryInfo.CurrentGotEventLottery != eventLotteryInfo.MaxEventLottery);
			UIHelper.SetText(this.RewardHintText, (eventLotteryInfo.MaxEventLottery - eventLotteryInfo.CurrentGotEventLottery).ToString());
		}
		public void Refresh()
		{
			// Times the whole refresh and logs the elapsed milliseconds under this object's Id.
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
			stopwatch.Start();
			this.RefreshLotteryHint();
			this.CheckShowHint();
			UIHelper.SetActive(this.Hint, this.bHint);
			this.RefreshText();
			stopwatch.Stop();
			ManagerInfo.BuhoLog("MapObject[" + Id + "]", "CheckShowHint Spend: " + stopwatch.ElapsedMilliseconds + " ms", ManagerInfo.LogType.Normal);
		}
		public void RefreshText()
		{
			baseMap map = ManagerData.GameData.GetMap(this.Id);
			if (map == null)
			{
				// Without map data, the title comes from the localized key "Map_Title_" + Id, so
				// Id "Base" reads "Map_Title_Base".
				this.TextObject.text = LocalizeManager.Instance.GetMessage("Map_Title_" + this.Id);
				return;
			}
			this.TextObject.text = map.Location;
		}
	}
}
