/*
 * Fills an activity chapter banner from an event entry. It loads the background and icon sprites
 * asynchronously, builds the name from the chapter title and name, and shows the rank button by
 * the event's flag. A countdown shows only when the event passes its precondition check and its
 * first prerequisite has an end time. The event is kept so the info button can later show its
 * activity description.
 */
using UnityEngine;
using enums;
using ZalviMex.NetworkData;
using UnityEngine.UI;
using System;
using System.Globalization;
using Util;

namespace UGui
{
    public class GeneralActivityChapterBar : MonoBehaviour
    {
        public Image ChapterBgImage;
        public Image ChapterIcon;
        public Button ChapterButton;
        public Text ChapterName;
        public Text ChapterTitle;
        public baseEvent ChapterFirstStage;

        public Button RankButton;
        public Button ActivityInfoButton;

        public Image DateTimeImage;
        public Text DateTimeText;
        public int OpenDailyEventID;

        public Image ImageDisable;

        public void RefreshChapterBar(baseEvent inEvent)
        {
            ManagerBundle.GameBundle.GetSpriteAsync(inEvent.ChapterBackGround, E_BundleKind.Chapters, ChapterBgImage);
            ManagerBundle.GameBundle.GetSpriteAsync(inEvent.ChapterIcon, E_BundleKind.Icon_Event, ChapterIcon);

            if (inEvent.CharterIndex == "1")
            {
                ChapterName.text = EventHelper.GetChapterTitle(inEvent) + "-" + EventHelper.GetChapterName(inEvent);
            }
            else
            {
                ChapterName.text = EventHelper.GetChapterTitle(inEvent) + "-" + EventHelper.GetChapterName(inEvent);
            }

            // ShowActivityInfo reads this field, so it needs RefreshChapterBar to have run first.
            ChapterFirstStage = inEvent;

            UIHelper.SetActive(RankButton, inEvent.bActivityRank);

            //倒數時間
            UIHelper.SetActive(DateTimeImage, false);

            // The end time is parsed as a 12-digit year, month, day, hour and minute string. The
            // remaining time is the end time minus the server clock, not the device clock.
            System.IFormatProvider theCultureInfo = new System.Globalization.CultureInfo("zh-TW", true);
            // The precondition check runs first and guards the read of Prerequisites[0]. The
            // short-circuit also keeps ParseExact away from an empty or null end time.
            if (Util.EventHelper.CheckEventPreCondition(inEvent) && !string.IsNullOrEmpty(inEvent.Prerequisites[0].DateEnd))
            {
                var dtInEvent = DateTime.ParseExact(inEvent.Prerequisites[0].DateEnd, "yyyyMMddHHmm", theCultureInfo);
                UIHelper.SetText(DateTimeText, Util.DateTimeHelper.TimeSpanToDateTimeString(dtInEvent - Util.DateTimeHelper.ServerTime, true));
                UIHelper.SetActive(DateTimeImage, true);
            }
        }

        public void ShowActivityInfo()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            string title = LocalizeManager.Instance.GetMessage("BattleMenuPanel_ActivityInfo");
            MessageBox.ShowMessage(title, EventHelper.GetActivityInfo(ChapterFirstStage));
        }
    }
}
