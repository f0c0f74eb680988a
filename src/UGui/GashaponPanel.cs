/*
 * Lists the gacha machines currently open and runs draws from them. Refresh fills one GashaponUI
 * per lottery that passes its time check, in SortOrder order. The single and multi buttons check
 * the chosen cost, ask for confirmation unless the draw is free in the tutorial, and send the draw
 * request with action 0 for single or 1 for multi. A successful draw refreshes every cost display
 * and opens the result panel with the draw's source, so its again button can repeat the same draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class GashaponPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GashaponPanel";

        public GashaponUI GashaponPrefab;
        public ScrollRect Scroll;
        public GridLayoutGroup Container;

        public List<baseLottery> DataList { get; protected set; }
        public List<GashaponUI> GashaponUiList { get; protected set; }

        public override void AfterOpen()
        {
            FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.Gacha);
        }

        public void Refresh()
        {
            DataList = GetActiveGashapon();

            GashaponUiList = Container.gameObject.GetComponentsInChildren(GashaponPrefab, DataList.Count);
            for (int i = 0; i < DataList.Count; ++i)
            {
                var data = DataList[i];
                var ui = GashaponUiList[i];
                ui.Refresh(data, i);
            }
        }

        /// <summary>
        /// Drops lotteries outside their valid time, then sorts ascending by SortOrder, so a
        /// lottery with order 1 is listed before one with order 2.
        /// </summary>
        public static List<baseLottery> GetActiveGashapon()
        {
            var datalist = ManagerData.GameData.GetRealGacha();
            datalist.RemoveAll(x => !x.IsTimeValid());
            datalist.Sort((x, y) => { return x.SortOrder.CompareTo(y.SortOrder); });
            return datalist;
        }

        public void OnButtonSingleShotClicked(GashaponUI inUi)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CheckDoGacha(inUi, true);
        }

        public void OnButtonMultiShotClicked(GashaponUI inUi)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CheckDoGacha(inUi, false);
        }


        public void OnButtonDetailClicked(GashaponUI inUi)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            var panel = CanvasControl.Instance.ShowPanel<GachaDetailPanel>("UGuiPrefabs/GachaDetailPanel");
            if (panel != null)
            {
                panel.Refresh(inUi.Data);
            }
        }

        public void OnButtonCloseClicked()
        {
            ClosePanel();
        }

        /// <summary>
        /// Single draws use the single-shot cost UI and action 0. Multi draws use the multi-shot
        /// one and action 1.
        /// </summary>
        protected void CheckDoGacha(GashaponUI inUi, bool inSingle)
        {
            if (inUi == null || inUi.Data==null)
            {
                return;
            }

            var ui = inSingle ? inUi.SingleShotCostUi : inUi.MultiShotCostUi;
            if (ui == null)
            {
                return;
            }        

            if (!ui.IsEnough)
            {
                SystemSwitchHelper.ShowNotEnough(ui.FinalKind);
                return;
            }

            var message = LocalizeManager.Instance.GetMessage("GachaPanel_AskDoGachaStart");
            // The trade check is given 1 for a single shot, or the lottery's MutiShotCount for a
            // multi shot. It may change the confirmation text through message.
            if (!ui.CheckAllowTrade(ref message, inSingle ? 1 : inUi.Data.MutiShotCount))
            {
                return;
            }

            // 如果是花錢 ,但是免費時無跳詢問alert (for 教程)
            if (ui.FreeOnTutorial)
            {
                DoGacha(inUi.Data, inSingle ? 0 : 1);
                return;
            }

            // Passed to the confirmation box so it can show what the player holds of the cost kind
            // and ticket.
            var playerparams = new PlayerHaveUI.OwnerKindParam
            {
                Kind = ui.FinalKind,
                Id = ui.Param.TicketId,
            };
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("GachaPanel_Title"), message, (result) =>
            {
                if (result)
                {
                    DoGacha(inUi.Data, inSingle ? 0 : 1);
                }

            }, playerparams
            );
        }

        public void DoGacha(baseLottery inData, int inActionType=0)
        {
            ManagerConnect.Gacha.RequestDoGacha(inData.ID, inActionType, (result, response) =>
            {
                if (!result)
                {
                    return;
                }
                // Costs are refreshed once now and again through CloseCallback when the result
                // panel closes, since draws repeated from that panel spend more.
                RefreshAllCost();            

                GachaSourceParam gachaparams = new GachaSourceParam
                {
                    Type = GachaSourceParam.EGachaSourceType.Lottery,
                    Id = inData.ID,
                    Action = inActionType,
                };

                var panel = CanvasControl.Instance.ShowPanel<GachaResultPanel>(GachaResultPanel.Name);
                panel.Refresh(response.reward, gachaparams);
                panel.CloseCallback = RefreshAllCost;
            });
        }

        /// <summary>
        /// Relies on Refresh having filled GashaponUiList.
        /// </summary>
        public void RefreshAllCost()
        {
            foreach(var ui in GashaponUiList)
            {
                ui.RefreshCost();
            }
        }
    }
}
