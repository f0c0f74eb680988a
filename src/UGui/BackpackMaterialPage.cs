/*
 * Lists the player's materials and sells a chosen quantity of the focused one for coins, in the
 * same way as the item page. Refresh passes the saved material list to the base Refresh<T>,
 * configures SortUi for materials and runs an initial sort. OnButtonSellClicked asks for a count,
 * and DoSell confirms and sends the request. The response handler writes remaining counts and the
 * new coin total into the save, then shows a summary whose close reruns Refresh.
 */
using System;
using System.Collections.Generic;

namespace UGui
{
    public class BackpackMaterialPage : BaseBackpackPage
    {
        public List<unitMaterial> Materials;

        #region implemented abstract members of BaseBackpackPage

        public override void Refresh()
        {
            // The saved material list is used directly and unfiltered, so each material the player
            // holds gets an icon.
            Materials = ManagerSave.Player.Materials;
            Refresh(Materials);

            SortUi.Initial(ESortType.SortMaterial);
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.gameObject.SetActive(true);
            SortUi.DoSort();
        }

        #endregion

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // Replacing Icons with the result of SortChilds keeps the list in the same order as
            // the reordered children.
            Icons = IconContainer.gameObject.SortChilds<GeneralIcon, unitMaterial>(inSortOption, inSortDir);
        }

        protected override void OnIconFocused(GeneralIcon inIcon)
        {
            RefreshButton(inIcon);
        }

        protected void RefreshButton(GeneralIcon inIcon)
        {
            if (inIcon == null)
            {
                ButtonFunc.interactable = false;
                return;
            }

            ButtonFunc.interactable = true;
        }

        #region implemented abstract members of BaseBackpackPage

        public override void OnButtonSellClicked()
        {
            // Unlike items, materials have no favourite check. The count dialog is capped by the
            // material's Count.
            unitMaterial data = FocusIcon.MaterialData;
            MessageBox.ShowCountMessage(MessageBox.E_MessageBoxTitle.Question
                , LocalizeManager.Instance.GetMessage("MessageBox_Count")
                , 1
                , data.Count
                , 1
                , (bool inResult, int inCount) => { if (inResult) DoSell(inCount); });
        }

        #endregion

        #region Request

        private void DoSell(int inCount)
        {
            // Runs from the count dialog's callback, so focus is checked again before FocusIcon's
            // data is read.
            if (FocusIcon == null)
                return;

            unitMaterial data = FocusIcon.MaterialData;
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question
                , string.Format(LocalizeManager.Instance.GetMessage("Sell_Item"), data.Name, inCount)
                , (bool inResult) =>
                {
                    if (inResult)
                    {
                        JSONObject rootObj = new JSONObject();
                        // The body has the same shape as for items, but kind is 4. Each list entry
                        // is a [DataID, count] pair, and only one is sent.
                        rootObj.AddField("kind", 4);
                        rootObj.AddField("list", new JSONObject(JSONObject.Type.ARRAY));
                        JSONObject sellObj = new JSONObject(JSONObject.Type.ARRAY);
                        sellObj.Add(data.DataID);
                        sellObj.Add(inCount);
                        rootObj["list"].Add(sellObj);

                        ManagerConnect.Revision.DoSell(rootObj, (JSONObject _callback) =>
                        {
                            int currentCoin = 0;
                            string resultTitle = LocalizeManager.Instance.GetMessage("BackpackPanel_SellTitle");
                            // A failed server check returns before the save or coin total are
                            // changed.
                            if (ManagerInfo.ServerCallbackCheck(resultTitle, _callback) == false)
                                return;

                            // 背包道具回應
                            if (_callback.HasField("list"))
                            {
                                // For each entry, a positive surplusNum becomes the new saved
                                // count for that id. Otherwise the material is removed by its id
                                // as a string.
                                for (int i = 0; i < _callback["list"].Count; i++)
                                {
                                    // 還有剩餘
                                    if (_callback["list"][i]["surplusNum"].IntNum > 0)
                                    {
                                        ManagerSave.GameSave.UpdateMaterial(_callback["list"][i]["id"].IntNum, _callback["list"][i]["surplusNum"].IntNum);
                                    }
                                    else
                                    {
                                        ManagerSave.GameSave.DecMaterialByDataID(_callback["list"][i]["id"].IntNum.ToString());
                                    }
                                }

                                // 玩家金幣
                                currentCoin = _callback["coin"].IntNum - ManagerSave.Player.PlayerCoin;
                                // The gain was computed from the old PlayerCoin before this
                                // overwrite. For example, 1200 held and 1350 returned gives 150.
                                // If the response has no list field, the gain stays 0.
                                ManagerSave.Player.PlayerCoin = _callback["coin"].IntNum;
                            }

							SystemSwitchHelper.RefreshInspectCount();
                            MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("BackpackPanel_SellTitle")
                                , LocalizeManager.Instance.GetMessage("BackpackPanel_AlreadySell")
                                    + "，" + string.Format(LocalizeManager.Instance.GetMessage("OwnerKind_Get_2"), currentCoin)
                                + LocalizeManager.Instance.GetMessage("OwnerKind_5")
                                , this.Refresh);
                        });
                    }
                }
                , new PlayerHaveUI.OwnerKindParam()
                {
                    Kind = E_OwnerKind.Coin
                });
        }

        #endregion
    }
}
