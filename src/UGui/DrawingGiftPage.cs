/*
 * Runs a chest-picking lottery after a battle. Show lays out one GiftBox per cached lottery
 * reward, plays the boxes' into-box animation and waits for a pick. A pick comes back through each
 * box's callback into OnGiftBoxClick, which checks the crystal balance and asks for confirmation
 * on every draw after the first. ActualProcessLottery then sends the request and reveals the
 * server's reward in the chosen box. The bCanOpen and IsSendingToServer flags stop a second pick
 * or request from starting while one is in progress, and iDrawingCount and iNextCrystal carry the
 * price of the next draw from one pick to the next.
 */
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class DrawingGiftPage : MonoBehaviour
    {
        public int AvatarIDLeft = 11011;
        public int AvatarIDRight = 13009;
        public Image AvatarImageLeft;
        public Image AvatarImageRight;
        public Button OkButton;

        public GameObject GiftContainer;
        public GiftBox GiftBoxObject;
        public List<GiftBox> GiftList;

        public RectTransform MiddleBoxTran;
        public Animator MyAnimator;

        private Action Callback;
        private bool IsSendingToServer;
        /// <summary>
        /// Number of successful draws so far; while it is zero the next draw skips the confirmation
        /// prompt and is not logged as a paid draw.
        /// </summary>
        private int iDrawingCount;
        /// <summary>
        /// Crystal cost of the next draw; it starts at zero and is reloaded from the game
        /// parameters after each successful draw.
        /// </summary>
        private int iNextCrystal;

        /// <summary>
        /// Rewards actually won, in draw order; cleared on each Show.
        /// </summary>
        public List<RewardInfo> OpenBoxList = new List<RewardInfo>();
        private string giftBoxName = "";
        /// <summary>
        /// False while a pick waits on confirmation or on the server, so further box clicks are
        /// ignored.
        /// </summary>
        private bool bCanOpen = true;

        private void OnDestroy()
        {
            Callback = null;
        }

        private void Awake()
        {
            ManagerBundle.GameBundle.GetSpriteAsync(AvatarIDLeft.ToString(), E_BundleKind.Characters, AvatarImageLeft);
            ManagerBundle.GameBundle.GetSpriteAsync(AvatarIDRight.ToString(), E_BundleKind.Characters, AvatarImageRight);
            // The template's name is captured so SetGiftReward can name the cloned boxes from it
            // with an index suffix.
            giftBoxName = GiftBoxObject.name;
        }

        public void Show(Action inCallback = null)
        {
            Callback = inCallback;
            // The OK button stays hidden until the first draw result comes back.
            SetButtonInteractive(false);

            SetGiftReward();

            if (MyAnimator != null)
            {
                MyAnimator.Play("ShowDrawingOpen");
            }
        }

        private void SetGiftReward()
        {
            List<RewardInfo> rewardInfos = ManagerTempInfo.Temp.NewBattleCache.LotteryCache;
            OpenBoxList.Clear();
            // Gets one box per cached reward from the container, with GiftBoxObject as the
            // template; the loop below reads rewardInfos by the same index.
            GiftList = GiftContainer.GetComponentsInChildren<GiftBox>(GiftBoxObject, rewardInfos.Count);
            // Forces a layout pass so MiddleBoxTran.position and the boxes' positions are current
            // before the boxes record their origin and move to the middle.
            Canvas.ForceUpdateCanvases();
            for (int i = 0; i < GiftList.Count; ++i)
            {
                GiftList[i].name = giftBoxName + "_" + i;
                // Reset must come before SetBoxPosition, because it records the position that
                // PlayIntoBox later slides the closed box back to.
                GiftList[i].Reset();
                GiftList[i].SetBoxPosition(MiddleBoxTran.position);
                GiftList[i].SetGift(rewardInfos[i]);
                GiftList[i].SetCallback(OnGiftBoxClick);
                GiftList[i].PlayIntoBox();
            }
        }

        public void OnOkClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            if (Callback != null)
                Callback();
        }

        private void OnGiftBoxClick(GiftBox inBox)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            if (!bCanOpen)
                return; //先選再抽

            // While iNextCrystal is still zero, as before the first draw, this check passes for
            // any balance of zero or more.
            if (ManagerSave.Player.PlayerCrystal < iNextCrystal)//判斷水晶夠不夠
            {
                MessageBoxHelper.CrystalNotEnougth(null);
                return;
            }

            SetButtonInteractive(false);

            // Cleared before the prompt so clicks on other boxes are ignored while it is open; a
            // declined prompt restores both this flag and the OK button.
            bCanOpen = false;
            //不是第一次抽則跳提示
            if (iDrawingCount > 0)
            {
                string msg = string.Format(LocalizeManager.Instance.GetMessage("VictoryPanel_DrawAgain"), iNextCrystal, ManagerSave.Player.PlayerCrystal);
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, msg, (ret) =>
                {
                    if (ret)
                    {
                        ActualProcessLottery(inBox);
                    }
                    else
                    {
                        SetButtonInteractive(true);
                        bCanOpen = true;
                    }
                }, new PlayerHaveUI.OwnerKindParam(E_CostKind.Crystal));
            }
            else
            {
                ActualProcessLottery(inBox);
            }
        }

        private void ActualProcessLottery(GiftBox inBox)
        {
            // Blocks a second request while one is pending; the server callback clears the flag.
            if (IsSendingToServer)
                return;

            IsSendingToServer = true;
            ManagerConnect.Battle.BattleLottery((_callback) =>
            {
                // Flags and the OK button are restored before the result check, so a failed
                // request still leaves the page open for another pick.
                bCanOpen = true;
                IsSendingToServer = false;
                SetButtonInteractive(true);

                string tempMsg = LocalizeManager.Instance.GetMessage("VictoryPanel_LotteryFail");
                if (!ManagerInfo.ServerCallbackCheck(tempMsg, _callback))
                    return;

                iDrawingCount++;

                RewardInfo drawInfo = RewardTransferToLotteryData(_callback["reward"]);
                OpenBoxList.Add(drawInfo);
                inBox.SetGift(drawInfo);
                inBox.ShowOpen();

                // Deducts the price just paid from the player's crystal count so the price labels
                // show the new balance.
                ManagerSave.Player.PlayerCrystal -= iNextCrystal;//當前抽獎消耗紀錄(顯示用)

                // The first draw is not logged; each later draw logs its ordinal, such as "No.2",
                // with the price paid.
                if (iDrawingCount > 1)
                    BattlePrepareHelper.GALogBattle(eBattleAction.CostLottery, "No." + iDrawingCount, iNextCrystal);

                // After the first to third draws the next price comes from parameters
                // BattleLotteryCrystal1 to BattleLotteryCrystal3; from the fourth draw on, the
                // last price is kept. Example: after the first draw iDrawingCount is 1, so the key
                // is BattleLotteryCrystal1.
                if (iDrawingCount < 4) { iNextCrystal = Mathf.FloorToInt(ManagerData.GameData.Parameter[string.Format("BattleLotteryCrystal{0}", iDrawingCount)]); }

                // Every box gets the new price, opened ones included; ShowOpen has already hidden
                // the price label on opened boxes.
                for (int i = 0; i < GiftList.Count; i++) { GiftList[i].SetCrystal(iNextCrystal); }//設定所有水晶價格
            });
        }

        private void SetButtonInteractive(bool bActive)
        {
            // Toggles whether the OK button is shown at all, not whether it can be clicked.
            UIHelper.SetActive(OkButton, bActive);
        }

        //轉換Server物件來做抽獎格式
        protected RewardInfo RewardTransferToLotteryData(JSONObject inRewardJson)
        {
            RewardData rewardData = Util.JsonHelper.JSONObjectToObject<RewardData>(inRewardJson);
            // A reward that cannot be converted yields an empty RewardInfo, which the caller still
            // stores and shows in the box.
            if (rewardData == null)
            {
                return new RewardInfo();
            }

            // The whole reward is applied to the player's save, but only its first entry is
            // returned for display.
            ManagerSave.Player.UpdateReward(rewardData, new LogParam() { Event = "", Action = "RewardTansferToLottery", Label = "" });
            return rewardData.GetInfo(0);
        }
    }
}
