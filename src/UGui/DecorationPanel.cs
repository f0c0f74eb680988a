/*
 * Drives the decoration screen: tab pages map to EDecoration values, each page fills the item grid
 * from game data, and clicks move focus, preview the decoration in the scene through the
 * DecorationManager, and update the action buttons. TempIds remembers, per category, the
 * decoration last focused, starting from the player's current decorations, so switching tabs
 * returns to the last choice. Apply, buy and unlock go through server requests or message boxes,
 * and apply and buy callbacks rebuild the grid. Opening hides the dock and moves the inspect
 * panel, closing reverses that, and pull/push play animations behind a mask.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using ZalviMex;
using ZalviMex.NetworkData;

using Util;

namespace UGui
{
    /// <summary>
    /// 玩家可以進行裝飾品操作的介面
    /// </summary>
    public class DecorationPanel : BaseZalviMexPanel
    {
        /// <summary>
        /// Prefab path for the panel; the two state names are passed to PanelAnimator.Play, so they
        /// must match states in that animator.
        /// </summary>
        public const string Name = "UGuiPrefabs/DecorationPanel";
        public const string AniStateOpen = "Open";
        public const string AniStateClose = "Close";

        [Header("DecorationPanel")]
        public GameObject MainPanel;
        public GridLayoutGroup ItemContainer;
        public DecorationItem ItemPrefab;
        public Button ButtonPull;
        public Button ButtonPush;
        public Button ButtonPreviewClose;
        public DecorationButtons Buttons;

        // 存取方法
        public EDecoration Type { get; protected set; }
        public List<DecorationMenu> Menus { get; protected set; }
        public List<DecorationItem> Items { get; protected set; }
        /// <summary>
        /// FocusData is what apply and buy act on; it changes on clicks and when a page refresh
        /// finds the remembered id.
        /// </summary>
        public baseDecoration FocusData { get; protected set; }
        public DecorationItem FocusItem { get; protected set; }
        public int CurrentPage { get; protected set; }
        /// <summary>
        /// Resolved through the MainGameBasePanel singleton on every access, so that instance must
        /// exist whenever the panel uses Manager.
        /// </summary>
        public DecorationManager Manager
        {
            get { return MainGameBasePanel.Instance.DecorationManager; }
        }

        /// <summary>
        /// 紀錄剛剛選擇的飾品編號
        /// </summary>
        public int[] TempIds { get; protected set; }

        public override void BeforeOpen()
        {
            InspectPanel p = CanvasControl.Instance.FindPanel<InspectPanel>();
            if (p != null)
                p.PlayMove(true); // 關閉時不會經過開啟的離場動畫功能, 需手動先開面板才會過

            // 檢視面板不可被使用
            DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
            UIHelper.SetActive(dock, false);
        }
        /// <summary>
        /// Calls Manager.Reset first, as Refresh does, then moves the inspect panel back and makes
        /// the dock usable again.
        /// </summary>
        public override void BeforeClose()
        {
            Manager.Reset();

            InspectPanel p = CanvasControl.Instance.FindPanel<InspectPanel>();
            if (p != null)
                p.PlayMove(false);

            // 檢視面板又可以被玩家操作了
            DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
            UIHelper.SetActive(dock, true);
        }

        /// <summary>
        /// 更新內容
        /// </summary>
        public void Refresh()
        {
            // 重置飾品管理系統
            Manager.Reset();

            // 先設定玩家目前的飾品是什麼
            TempIds = new int[2];
            // Two slots, read by page index in RefreshItems and written by the data's Type in
            // OnDecorationItemClicked, so page indexes and EDecoration values share one numbering.
            for (int i = 0; i < TempIds.Length; i++)
            {
                TempIds[i] = Manager.PlayerDecorationId(i);
            }

            // 更新表面內容
            // 如果本次沒有呼叫 ForceShowPage 強制跳轉
            // 表示需要手動更新內容
            if (!NeedShowPage)
            {
                RefreshItems((int)CurrentPage);
            }

            // The preview-close button starts hidden on every refresh; OnButtonPreviewClicked and
            // the end of the close animation show it.
            UIHelper.SetActive(ButtonPreviewClose, false);
        }

        /// <summary>
        /// 顯示上方分頁的內容
        /// </summary>
        /// <param name="inPageIndex"></param>
        protected override void OnPageShow(int inPageIndex)
        {
            // The page is stored before filling so later apply and buy callbacks rebuild this same
            // page.
            CurrentPage = inPageIndex;
            RefreshItems(CurrentPage);
        }

        /// <summary>
        /// 更新下面容器中會出現的項目
        /// </summary>
        /// <param name="inPageIndex"></param>
        public void RefreshItems(int inPageIndex)
        {
            // 原始資料取出庫存
            List<baseDecoration> temp = ManagerData.GameData.GetDecorations((EDecoration)inPageIndex);

            // 取得元件
            Items = ItemContainer.gameObject.GetComponentsInChildren<DecorationItem>(ItemPrefab, temp.Count);

            // 更新資料
            for (int i = 0; i < Items.Count; i++)
            {
                // Items[i] pairs with temp[i], so this relies on the container returning no more
                // items than the page has records.
                DecorationItem uiItem = Items[i];
                baseDecoration unitInfo = temp[i];
                uiItem.Refresh(unitInfo);

                // 判斷此項目是否為玩家現在選擇的飾品
                if (uiItem.Data.Id == TempIds[inPageIndex])
                {
                    // If no item matches the remembered id, FocusItem, FocusData and the button
                    // bar keep their previous values.
                    uiItem.Focus = true;
                    FocusItem = uiItem;
                    FocusData = uiItem.Data;

                    // 將原本選取項目換成現在選取項目
                    Buttons.Refresh(uiItem);
                }
                else
                {
                    uiItem.Focus = false;
                }
            }
        }

        /// <summary>
        /// 尋找對應的容器畫面項目
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        protected DecorationItem FindFocusItem(baseDecoration inData)
        {
            // Matches by Id and returns null for null input or when no item on the current page
            // has that Id.
            return inData == null ? null : Items.Find(x => x.Data.Id == inData.Id);
        }

        /// <summary>
        /// 指定目前焦點使用物件, 預設使用資料排序中的第一位
        /// </summary>
        /// <param name="inItem"></param>
        protected void SetFocusItem(DecorationItem inItem = null)
        {
            // With no items, focus stays as it was.
            if (Items == null || Items.Count == 0) return;

            // A null argument focuses the first item; with three items, passing null focuses
            // Items[0] and clears Focus on the other two unless they share its Id.
            FocusData = inItem != null ? inItem.Data : Items[0].Data;
            FocusItem = inItem ?? Items[0];

            foreach (DecorationItem x in Items)
            {
                // Comparing by Id marks every item with the focused Id, not only FocusItem.
                x.Focus = x.Data.Id == FocusData.Id;
            }
        }

        /// <summary>
        /// 當物件被玩家點擊後要做動作
        /// </summary>
        /// <param name="inItem"></param>
        public void OnDecorationItemClicked(DecorationItem inItem)
        {
            // A click only previews and records the choice; nothing is sent to the server until
            // apply or buy acts on FocusData.
            if (inItem == null || inItem.Data == null) return;

            // 指定新的目前焦點
            SetFocusItem(inItem);

            // 在場景中更換物體為玩家點擊選擇的裝飾物
            Manager.Show(inItem.Data.Id);

            // 紀錄此時狀態為何 (玩家有可能會按幾種不同的裝飾類別玩玩看)
            // 可以快速將位置換到玩家剛剛看的類別
            TempIds[(int)inItem.Data.Type] = inItem.Data.Id;

            // 根據目前狀態更換 會顯示的按鈕 跟內容
            Buttons.Refresh(inItem);
        }
        /// <summary>
        /// Requests apply only for a focused decoration not yet in ApplyDecorations; the callback
        /// rebuilds the page and buttons whatever inResult is.
        /// </summary>
        public void OnButtonApplyClicked()
        {
            if (FocusData == null)
                return;

            // 已經穿戴了就不需要再次進行穿戴請求
            if (ManagerSave.Player.ApplyDecorations.Contains(FocusData.Id))
                return;

            // 穿戴飾品
            ManagerConnect.Shop.RequestDecorationApply(FocusData, delegate(bool inResult, ResponseDecorationApply inResponse)
            {
                // 強制更新畫面
                RefreshItems(CurrentPage);
                // RefreshItems may just have reassigned FocusItem to the rebuilt entry with the
                // remembered id, so the buttons use fresh ownership and applied state.
                Buttons.Refresh(FocusItem);
            });
        }
        public void OnButtonBuyClicked()
        {
            if (FocusData == null)
                return;

            // 已經購買了就不需要再次進行購買請求
            if (ManagerSave.Player.Decorations.Contains(FocusData.Id))
                return;

            // 發出確認購買的訊息
            string message = string.Format(LocalizeManager.Instance.GetMessage("Message_Decoration_Buy_Question")
                , FocusData.Price, OwnerKindHelper.GetCostKindName(FocusData.PriceType), FocusData.Name);
            // Only a Yes answer sends the buy request; a successful buy chains into
            // OnButtonApplyClicked, which skips if the decoration is already applied.
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, message, delegate (bool inYesNo)
            {
                if (!inYesNo) return;

                // 購買請求
                ManagerConnect.Shop.RequestDecorationBuy(FocusData, delegate (bool inResult, ResponseDecorationBuy inResponse)
                {
                    // 強制更新畫面
                    RefreshItems(CurrentPage);
                    Buttons.Refresh(FocusItem);

                    // 購買後一併進行穿戴動作
                    if (inResult) OnButtonApplyClicked();
                });

            }, new PlayerHaveUI.OwnerKindParam(FocusData.PriceType));
        }
        /// <summary>
        /// Works only for decorations with a positive EventId; the message names the battle linked
        /// to that event, and confirming goes to the main story map.
        /// </summary>
        public void OnButtonUnlockClicked()
        {
            if (FocusData == null || FocusData.EventId <= 0)
                return;

            // 找出關卡名稱
            baseEvent evt = ManagerData.GameData.GetEvent(FocusData.EventId);
            unitBattle btl = ManagerData.GameData.GetNewBattleData(evt.BattleID);

            // 讓玩家知道他需要完成這關才可以買
            string message = string.Format(LocalizeManager.Instance.GetMessage("MessageBox_Need_Event"), btl.Name);
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Notice, message, delegate (bool inResult)
            {
                if (!inResult) return;

                // 前往主線關卡
                EventHelper.GotoMainStoryMap(false);

            }, null);
        }
        /// <summary>
        /// Hides the main panel and shows the preview-close button, then hands the whole record to
        /// the manager, whereas item clicks pass only its Id.
        /// </summary>
        public void OnButtonPreviewClicked(DecorationItem inItem)
        {
            UIHelper.SetActive(MainPanel, false);
            UIHelper.SetActive(ButtonPreviewClose, true);
            MainGameBasePanel.Instance.DecorationManager.Show(inItem.Data);
        }

        /// <summary>
        /// 開啟飾品介面
        /// </summary>
        public void OnButtonPullClicked()
        {
            // 按鈕暫時不可用
            UIHelper.SetActive(ButtonPull, false);
            UIHelper.SetActive(ButtonPush, false);

            // Hiding both buttons first keeps another click from starting a second animation
            // coroutine while this one plays.
            StartCoroutine(ProcessPanelPlay(AniStateOpen));
        }

        /// <summary>
        /// 關閉飾品介面
        /// </summary>
        public void OnButtonPushClicked()
        {
            // 按鈕暫時不可用
            UIHelper.SetActive(ButtonPull, false);
            UIHelper.SetActive(ButtonPush, false);

            StartCoroutine(ProcessPanelPlay(AniStateClose));
        }

        /// <summary>
        /// 控制面板動畫播放
        /// </summary>
        /// <param name="inAniState"></param>
        /// <returns></returns>
        protected IEnumerator ProcessPanelPlay(string inAniState)
        {
            // 出入場前會遮罩 避免落差
            UIHelper.SetActive(FrontMask, true);

            // 開關元件
            PanelAnimator.enabled = true;

            // 播放動畫
            PanelAnimator.Play(inAniState);

            // 一開始就隱藏退出預覽 (關閉時會隱藏放在此元件下的怪物)
            if (inAniState == AniStateOpen)
                UIHelper.SetActive(ButtonPreviewClose, false);

            // 等待開關動畫結束
            yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(PanelAnimator));

            // 關閉元件
            PanelAnimator.enabled = false;

            // 防止怪物遮住按鈕 所以等播放完關閉後才顯示關閉預覽和怪物
            if (inAniState == AniStateClose)
                UIHelper.SetActive(ButtonPreviewClose, true);

            // FrontMask blocks input from the start of the animation until WaitAnimationEnd
            // finishes, and the animator is enabled only for that span.
            UIHelper.SetActive(FrontMask, false);
        }
    }
}
