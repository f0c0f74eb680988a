/*
 * Shows the PvP leaderboard page by page. Refresh clears the loaded pages and icons and forces a
 * request for page 0. Each response adds icons after the existing ones, re-sorts all icons by rank
 * and shows the no-ranking hint when the page came back empty. Overscrolling past the bottom asks
 * for the page after the highest loaded one, and past the top the page before the lowest. These
 * requests are limited by the page cap, the server's total size, a single request in flight and a
 * cooldown between requests.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui {

    public class PvpRankboardPanel : BaseUiPanel {

        public const string Name = "UGuiPrefabs/PvpRankboardPanel";
        /// <summary>
        /// Starting cap on icon count; the first response replaces it with the server's top_size.
        /// </summary>
        public const int MaxSize = 100;
        public const int RequestSize = 10;

        public ScrollRect ScrollObject;
        public GameObject NoRankingHintObject;
        public GameObject RequestingObject;
        public GameObject Container;
        public PvpRankIcon RankIcon;

        private List<PvpRankIcon> Icons;
        private int CurrentMaxCount = MaxSize;
        private List<int> PageKey = new List<int>();
        /// <summary>
        /// Defaults to DateTime's minimum, so the first non-forced request is never held back by
        /// the cooldown.
        /// </summary>
        private System.DateTime LastRequestTime = new System.DateTime();
        private bool IsRequesting = false;
        /// <summary>
        /// Seconds that must pass after a response before the next non-forced request.
        /// </summary>
        public double NextMayRequestSec = 5;


        public void Refresh(int inPlayerRank)
        {
            this.PageKey.Clear();
            UIHelper.SetActive(RequestingObject, true);
            UIHelper.SetActive(NoRankingHintObject, false);
            // The icon list is reset with a count of 0 before the first page arrives.
            Icons = Container.GetComponentsInChildren<PvpRankIcon>(RankIcon, 0);
            int firstPage = 0; //0가 top 10
            SendTopRequestToServer(firstPage, true);
        }
        /// <summary>
        /// New icons are filled from oldCount on: with 10 loaded and a page of 10, indices 10 to 19
        /// take entries 0 to 9. The sort then puts a lower-numbered page fetched later, after
        /// scrolling up, above the rest.
        /// </summary>
        private void Refresh(ResponseTopData inData)
        {
            int oldCount = Icons.Count;
            List<PvpRankData> datas = inData.TopList;
            Icons = Container.GetComponentsInChildren<PvpRankIcon>(RankIcon, Icons.Count + datas.Count);
            for (int i=oldCount, j=0; i < Icons.Count; ++i, ++j)
            {
                Icons[i].Refresh(datas[j]);
            }
            if (datas.Count != 0)
            {
                Icons = Icons.OrderBy(x => x.IconRank).ToList();
                for (int i = 0; i < Icons.Count; ++i)
                {
                    Icons[i].transform.SetSiblingIndex(i);
                }
                UIHelper.SetActive(Container, false);
                UIHelper.SetActive(Container, true); //sorting right
            }
            // The hint follows only the latest page, so an empty page shows it even when earlier
            // pages are loaded.
            UIHelper.SetActive(NoRankingHintObject, datas.Count == 0);
        }

        public override void OnBackButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            base.OnBackButtonClicked();
        }

        public void OnScrollValueChanged(UnityEngine.Vector2 inVec)
        {
            float y = inVec.y;
            // Values outside 0 to 1 come from elastic overscroll: below 0 is past the bottom,
            // above 1 is past the top.
            if (y >= 0 && y <= 1) return; //기본 스크롤
            // Loading stops once the icon count reaches the total size reported by the server.
            if (Icons.Count >= CurrentMaxCount) return;

            if (y < 0)
            {
                int curMax = CurrentMaxPage;
                if (curMax >= MaxPageSize) return; //최대 수준까지만 로딩
                SendTopRequestToServer(curMax + 1);
            }
            else if (y > 1)
            {
                var curMin = CurrentMinPage;
                if (curMin <= 0) return;
                SendTopRequestToServer(curMin - 1);
            }
        }

        /// <summary>
        /// bForce skips only the cooldown; a request already in flight still blocks it. The
        /// callback clears the flag and stamps the time even on failure, and a failure closes the
        /// panel.
        /// </summary>
        private void SendTopRequestToServer(int inPage, bool bForce = false)
        {
            if (IsRequesting)
                return;
            if (bForce == false && LastRequestTime.AddSeconds(NextMayRequestSec) > Util.DateTimeHelper.DateTimeNow)
                return;
            IsRequesting = true;
            ManagerConnect.PvpConnect.RequestRankboard(inPage, (ret, callback) =>
            {
                IsRequesting = false;
                LastRequestTime = Util.DateTimeHelper.DateTimeNow;
                UIHelper.SetActive(RequestingObject, false);
                if (ret == false)
                {
                    ClosePanel();
                    return;
                }
                CurrentMaxCount = callback.top_size;
                // The page is recorded only after success, so CurrentMaxPage and CurrentMinPage
                // reflect loaded pages.
                PageKey.Add(inPage);
                Refresh(callback);
            });
        }

        /// <summary>
        /// Highest loaded page, or 0 when none is loaded; pages {0, 1} give 1.
        /// </summary>
        private int CurrentMaxPage
        {
            get
            {
                var max = 0;
                for (int i = 0; i < PageKey.Count; ++i)
                {
                    if (max < PageKey[i]) max = PageKey[i];
                }
                return max;
            }
        }
        /// <summary>
        /// Lowest loaded page, starting from MaxPageSize, so it is 9 when none is loaded; pages {2,
        /// 3} give 2.
        /// </summary>
        private int CurrentMinPage
        {
            get
            {
                var max = MaxPageSize;
                for (int i = 0; i < PageKey.Count; ++i)
                {
                    if (max > PageKey[i]) max = PageKey[i];
                }
                return max;
            }
        }
        /// <summary>
        /// Highest page index that overscrolling will request.
        /// </summary>
        private int MaxPageSize
        {
            get
            {
                return 9;
            }
        }
    }
}
