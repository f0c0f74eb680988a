/*
 * Shows one table's daily login gifts a page of ShowCount days at a time. Refresh(table, start)
 * loads and caches the baseDaily and snaps start to a page boundary. It caps the end at the last
 * gift and sets the next/previous buttons and reminder. It then builds a DailyRewardData per day,
 * marked got, today or tomorrow relative to the player's DailyIndex minus one. All entries except
 * the last go to grid cells, and the last goes to the big reward slot. Next and previous shift
 * CurIndex by a page, and confirm closes the panel and then requests the praise prompt.
 */
using System;
using ZalviMex;
using ZalviMex.NetworkData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    /// <summary>
    /// One day's gift with its state flags; at most one flag is set per entry.
    /// </summary>
    public class DailyRewardData
    {
        public baseGift rewarddata;

        /// <summary>
        /// Index into the table's GiftList.
        /// </summary>
        public int DailyIndex;

        public bool bToday;

        public bool bTomorrowday;

        public bool bGot;
    }



    public class DailyLoginRewardPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/DailyLoginRewardPanel";

        public GridLayoutGroup DailyRewardContainer;
        public GeneralDailyRewardInfo DailyRewardInfoPrefab;
        public List<GeneralDailyRewardInfo> DailyRewardInfos;
        public GeneralDailyRewardInfo DailyBigRewardInfo;

        public Button ConfirmDailyRewardButton;
        public Button ButtonNext;
        public Button ButtonPrev;
        public Text DailyLoginRewardRemindText;

        public GeneralIcon TodayDailyRewardIcon;
        public Text TodayDailyRewardCountText;

        /// <summary>
        /// Page size in days.
        /// </summary>
        private int ShowCount = 7;
        /// <summary>
        /// Limits how many pages past the current day the next button can reach.
        /// </summary>
        private int ShowWeek = 3;
        /// <summary>
        /// Starts at -1 so the first Refresh never hits the same-index early return.
        /// </summary>
        private int CurIndex = -1;
        /// <summary>
        /// Caches each table by id; a failed Find is cached as null too.
        /// </summary>
        private Dictionary<int, baseDaily> DailyRewardMothData = new Dictionary<int, baseDaily>();

        // ---------------------------------------- 進度

        private void GetRewardShowIndex(ref int inStart, out int inEnd)
        {
            // inStart / ShowCount is integer division before the conversion to double, so Floor
            // changes nothing. For example, 10 gives page 1, start 7 and end 13. A negative start
            // such as -3 truncates to 0, giving start 0.
            double start = inStart / ShowCount;
            inStart = Convert.ToInt16(Math.Floor(start)) * ShowCount;
            inEnd = inStart + ShowCount - 1;
        }

        // ---------------------------------------- 領取獎勵

        public void Refresh(int inTableId, int inStartIndex)
        {
            //檢測是否是同一個起始值
            if (inStartIndex == CurIndex)
                return;

            baseDaily daily;
            // Reuses a cached table when present.
            if (DailyRewardMothData.ContainsKey(inTableId))
            {
                daily = DailyRewardMothData[inTableId];
            }
            else
            {
                baseDaily tmpdaily = ManagerData.GameData.AllDaily.Find(x => x.ID == inTableId);
                daily = tmpdaily;
                DailyRewardMothData.Add(inTableId, tmpdaily);
            }
             
            // 取得當前索引。
            int current = Math.Max(0, ManagerSave.Player.DailyIndex - 1);
            int end;
            // Number of gifts; the page end is clamped to the last one.
            int TotalCount = daily.GiftList.Count;
            // 重新定位開始。
            GetRewardShowIndex(ref inStartIndex, out end);
            // For example, with 30 gifts and start 28, the end of 34 becomes 29.
            if (end >= TotalCount)
                end = TotalCount - 1;

            // Next opens only if gifts remain past this page and the page end is within ShowWeek *
            // ShowCount (21) days of today. For example, current 3 and end 6 gives true when there
            // are more than 7 gifts.
            bool openNext = end < TotalCount - 1 && end < current + ShowWeek * ShowCount;

            UIHelper.SetActive(ButtonNext, openNext);
            // Previous appears only on pages starting after today. Otherwise the reminder shows
            // end - current - 1; e.g. current 3 and end 6 shows 2.
            if (inStartIndex > 0 && inStartIndex > current)
            {
                UIHelper.SetActive(ButtonPrev, true);
                UIHelper.SetActive(DailyLoginRewardRemindText, false);
            }
            else
            {
                UIHelper.SetActive(ButtonPrev, false);
                UIHelper.SetActive(DailyLoginRewardRemindText, true);
                DailyLoginRewardRemindText.text = string.Format(LocalizeManager.Instance.GetMessage("DailyRewardPanel_GetBest"), end - current - 1);
            }

            // Stored after snapping, so CurIndex is always a page start.
            CurIndex = inStartIndex;

            List<DailyRewardData> list = new List<DailyRewardData>();
            for (int i = inStartIndex; i <= end; i++)
            {
                DailyRewardData drinfo = new DailyRewardData();
                drinfo.rewarddata = daily.GiftList[i];
                drinfo.DailyIndex = i;
                // 在當前索引後的是明天。
                if (i == current + 1)
                {
                    // The day after the current index is tomorrow.
                    drinfo.bTomorrowday = true;
                }
                // 上一次之後的是今天。
                else if (i == current)
                {
                    drinfo.bToday = true;
                    // Also fills the top "today" icon and count from this entry.
                    RefreshTodayReward(drinfo);
                }
                else if (i < current)
                {
                    // Earlier days are already claimed.
                    drinfo.bGot = true;
                }
                list.Add(drinfo);
            }

            if (list.Count > 0)
            {
                if (list.Count > 1)
                {
                    // Creates cells for all but the last entry; with a single entry the grid is
                    // not refreshed.
                    DailyRewardInfos = DailyRewardContainer.gameObject.GetComponentsInChildren<GeneralDailyRewardInfo>(DailyRewardInfoPrefab, list.Count - 1);
                    for (int i = 0; i < DailyRewardInfos.Count; i++)
                    {
                        DailyRewardInfos[i].RefreshGeneralDailyRewardInfo(list[i], i);
                    }
                }

                // The page's last day always goes to the big slot, with list.Count + 1 as its
                // second argument.
                DailyBigRewardInfo.RefreshGeneralDailyRewardInfo(list[list.Count - 1], list.Count + 1);
            }
        }

        public void Refresh(int inStartIndex)
        {
            // Uses the player's own daily table.
            Refresh(ManagerSave.Player.DailyTableID, inStartIndex);
        }

        public void Refresh()
        {
            // Opens on the page containing today, at index DailyIndex - 1 floored at 0.
            int inStart = Math.Max(0, ManagerSave.Player.DailyIndex - 1);
            Refresh(inStart);
        }

        public void OnButtonNextClicked()
        {
            // ---------- 播放聲音 ----------
            UIAudioHelper.Play(eAudioType.Enter);
            // ---------- 播放聲音 ----------

            int newIndex = CurIndex + ShowCount;
            // Refresh snaps the new index to a page start.
            Refresh(newIndex);
        }

        public void OnButtonPreviouClicked()
        {
            // ---------- 播放聲音 ----------
            UIAudioHelper.Play(eAudioType.Enter);
            // ---------- 播放聲音 ----------

            int newIndex = CurIndex - ShowCount;
            // Never goes before today. For example, DailyIndex 11 and CurIndex 14 gives 7, which
            // is raised to 10 and snapped back to 7 in Refresh.
            if (newIndex < ManagerSave.Player.DailyIndex - 1)
            {
                newIndex = Math.Max(0, ManagerSave.Player.DailyIndex - 1);
            }
            Refresh(newIndex);
        }


        // ---------------------------------------- 畫面結束

        private void OnClosePanel()
        {
            // The panel closes before the praise request is sent, so the prompt opens
            // independently.
            ClosePanel();
            // 請求評價。
            ManagerConnect.Info.RequestPraise(delegate(bool inResult, ResponsePraise inResponse)
            {
                // A failed request shows nothing.
                if (inResult == false)
                    return;
                // In the Windows editor the Allow flag is ignored, so the prompt always shows.
                if (Application.platform != RuntimePlatform.WindowsEditor)
                {
                    if (inResponse.pipigood.Allow == false)
                        return;
                }

                // The response data is passed to the praise panel.
                PraisePanel panel = CanvasControl.Instance.ShowPanel<PraisePanel>("UGuiPrefabs/PraisePanel");

                if (panel != null)
                    panel.Refresh(inResponse.pipigood);
            });
        }

        public void OnButtonConfirmedClicked()
        {
            // ---------- 播放聲音 ----------
            UIAudioHelper.Play(eAudioType.Enter);
            // ---------- 播放聲音 ----------

            OnClosePanel();
        }

        public void RefreshTodayReward(DailyRewardData rewarddata)
        {
            // Shows the gift icon and its count prefixed with "X".
            TodayDailyRewardIcon.Refresh(new OwnerKindData(rewarddata.rewarddata));
            UIHelper.SetText(TodayDailyRewardCountText, "X" + rewarddata.rewarddata.GiftCount);
        }
    }
}
