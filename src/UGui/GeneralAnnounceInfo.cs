/*
 * Shows one announcement row and remembers on the device which announcements were opened. The
 * opened IDs are kept as a JSON array string in PlayerPrefs under "AnnounceOpen". The static check
 * reports an ID as new when it is not in that array, and this drives the "new" marker. Saving an
 * ID adds it to the array once, hides the marker, and lowers the player's unread announcement
 * count by one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using Util;

namespace UGui
{
    public class GeneralAnnounceInfo : BaseChildComponent
    {
        public enum AnnounceType
        {
            None = 0,
            Url = 1,
            Image = 2,
            Text = 3,
            Input = 4,
            Revision = 5
        }

        public Text AnnounceTime;
        public Text AnnounceDesc;
        public Text AnnounceTitle;
        public EnumIcon AnnounceTitleIcon;
        public Button AnnounceDetailButton;
        public Image ImageAnnounceNew;
        public GameObject RectFocus;

        public AnnounceTableData AnnounceData;

        public void RefreshGeneralAnnounceInfo(AnnounceTableData announceTableData)
        {
            AnnounceData = announceTableData;

            UIHelper.SetText(AnnounceTitle, LocalizeManager.Instance.GetMessage(AnnounceData.AnnounceTitle));
            UIHelper.SetText(AnnounceDesc, LocalizeManager.Instance.GetMessage(AnnounceData.AnnounceDesc));
            // The start time is stored as year, month, day, hour and minute digits and is shown as
            // month/day hour:minute.
            UIHelper.SetText(AnnounceTime, DateTime.ParseExact(AnnounceData.DateStart, "yyyyMMddHHmm", new CultureInfo("zh-TW", true)).ToString("MM/dd HH:mm"));
            UIHelper.SetEnum(AnnounceTitleIcon, AnnounceData.AnnounceTitleColor);
            UIHelper.SetActive(ImageAnnounceNew, CheckAnnounceOpen(announceTableData.Id));            
        }

        public void Focus(bool bActive)
        {
            UIHelper.SetActive(RectFocus, bActive);
        }

        /// <summary>
        /// Rewrites the whole stored array. Stored ["a","b"] plus "c" becomes ["a","b","c"] and the
        /// count drops by 1. Saving "b" again returns early at index 1, leaving the storage, the
        /// marker and the count unchanged.
        /// </summary>
        public void SaveAnnounceOpen(string inAnnounceID)
        {
            List<string> AnnounceOpenedList = new List<string>();

            if (PlayerPrefs.HasKey("AnnounceOpen"))
            {
                string getFlags = PlayerPrefs.GetString("AnnounceOpen");
                JSONObject SaveAnnounceOpen = new JSONObject(getFlags);

                for (int fi = 0; fi < SaveAnnounceOpen.Count; fi++)
                {
                    if (SaveAnnounceOpen[fi].str.Equals(inAnnounceID))
                    {
                        return;
                    }
                    AnnounceOpenedList.Add(SaveAnnounceOpen[fi].str);
                }

            }

            AnnounceOpenedList.Add(inAnnounceID);
            var newOpen = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var nnewOpen in AnnounceOpenedList)
            {
                newOpen.Add(nnewOpen);
            }

            PlayerPrefs.SetString("AnnounceOpen", newOpen.ToString());
            PlayerPrefs.Save();
            UIHelper.SetActive(ImageAnnounceNew, false);
            ManagerSave.Player.AnnounceCount -= 1;
        }

        /// <summary>
        /// Returns true for IDs that are not yet stored, meaning the announcement is unopened. It
        /// also returns true when the key has never been saved.
        /// </summary>
        public static bool CheckAnnounceOpen(string inAnnounceID)
        {
            if (PlayerPrefs.HasKey("AnnounceOpen"))
            {
                string getFlags = PlayerPrefs.GetString("AnnounceOpen");
                JSONObject SaveAnnounceOpen = new JSONObject(getFlags);

                for (int fi = 0; fi < SaveAnnounceOpen.Count; fi++)
                {
                    if (SaveAnnounceOpen[fi].str.Equals(inAnnounceID))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
