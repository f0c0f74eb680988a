/*
 * Shows the list of announcements that are currently in their time window, next to a detail view
 * of the focused one. Refresh builds one entry per announcement and focuses either the requested
 * one or the first. Each time the focus changes or the panel closes, the entry that was focused
 * before is recorded as opened through its SaveAnnounceOpen. The detail panel's web view margins
 * are set in Awake, before Refresh can show any content.
 */
namespace UGui
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class AnnouncePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/AnnouncePanel";

        public GridLayoutGroup AnnouncePageContainer;
        public GeneralAnnounceInfo AnnouncePrefab;

        public List<GeneralAnnounceInfo> AnnounceInfos;

        public AnnounceDetailPanel PanelAnnounceDetail;

        GeneralAnnounceInfo FocusData;

        public static bool IsShowAnnouncePanel = false;

        private void Awake()
        {
            PanelAnnounceDetail.WebViewTop = 145;
            PanelAnnounceDetail.WebViewBottom = 45;
            PanelAnnounceDetail.WebViewLeft = 65;
            PanelAnnounceDetail.WebViewRight = 470;
        }

        private void Start()
        {
            // 確保轉場期間Panel在前景
            PanelAnnounceDetail.PanelCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
        }

        /// <summary>
        /// inData picks which announcement to focus by Id. When it is null or not found among the
        /// current entries, the first entry is focused.
        /// </summary>
        public void Refresh(AnnounceTableData inData = null)
        {
            List<AnnounceTableData> announceInfos = AnnounceTableData.GetAnnounceDataInTime();

            // An empty list hides the whole panel instead of showing an empty one.
            if (announceInfos.Count <= 0)
            {
                UIHelper.SetActive(this, false);
                return;
            }

            // Builds the entries from AnnouncePrefab to match the data count, then fills them by
            // index in the same order as the data.
            AnnounceInfos = AnnouncePageContainer.gameObject.GetComponentsInChildren<GeneralAnnounceInfo>(AnnouncePrefab, announceInfos.Count);
            for (int i = 0; i < AnnounceInfos.Count; i++)
            {
                AnnounceInfos[i].RefreshGeneralAnnounceInfo(announceInfos[i]);
            }

            GeneralAnnounceInfo d = inData == null ? null : AnnounceInfos.Find(x => x.AnnounceData.Id == inData.Id);
            if (d == null)
            {
                if (AnnounceInfos.Count > 0)
                {
                    OnButtonAnnounceDetailClicked(AnnounceInfos[0]);
                }
                else
                {
                    PanelAnnounceDetail.OnClosePanel();
                }
            }
            else
            {
                OnButtonAnnounceDetailClicked(d);
            }
        }

        public void OnSelectUnitClick(GeneralAnnounceInfo inUnit)
        {
            UIAudioHelper.Play(eAudioType.Select);
            OnButtonAnnounceDetailClicked(inUnit);
        }

        public void OnButtonClosedClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            OnClosePanel();
        }

        void OnClosePanel()
        {
            // Saves before clearing FocusData, otherwise the announcement on screen would not be
            // recorded as opened.
            SaveAnnounceOpen();
            FocusData = null;
            PanelAnnounceDetail.OnClosePanel();
            ClosePanel();
        }

        public void OnButtonImageClicked(AnnounceDetailPanel inAnnounceData)
        {
            PanelAnnounceDetail.OnButtonImageClicked(inAnnounceData);
            // Lets the detail panel act on the image click first, then closes the panel through
            // the same save-and-close path as the close button.
            OnClosePanel();
        }

        public void OnButtonAnnounceDetailClicked(GeneralAnnounceInfo inAnnounceInfo)
        {
            if (inAnnounceInfo == null)
            {
                return;
            }

            // Clicking the entry that is already focused does nothing, so the detail is not
            // reloaded and nothing is saved again.
            if (FocusData == inAnnounceInfo)
            {
                return;
            }
            // 通知按鈕
            for (int i = 0; i < AnnounceInfos.Count; i++)
            {
                // Highlights the chosen entry and clears the highlight on all the others.
                AnnounceInfos[i].Focus(AnnounceInfos[i] == inAnnounceInfo);
            }
            // 儲存已開啟的通知
            SaveAnnounceOpen();
            // SaveAnnounceOpen above still sees the previous focus, so the announcement being left
            // is the one marked as opened.
            FocusData = inAnnounceInfo;

            // 通知介面
            PanelAnnounceDetail.OnRefresh(inAnnounceInfo.AnnounceData);
        }

        // 儲存已開啟的通知
        void SaveAnnounceOpen()
        {
            if (FocusData != null)
            {
                FocusData.SaveAnnounceOpen(FocusData.AnnounceData.Id);
            }
        }
    }
}
