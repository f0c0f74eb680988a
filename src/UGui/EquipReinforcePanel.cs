/*
 * Lets the player feed spare equipment into one target item to raise its level, and previews the
 * result before asking the server. Refresh(uuid, callback) loads the target from the save, clones
 * it for stat previews, and lists every other item no character is wearing. OnIconClicked toggles
 * items in MaterialEquips and calls RefreshReinforceInfo, which totals exp, count, coin cost and
 * rarity and then moves the exp bar through RefreshRecoverExp. OnButtonConfirmClicked checks those
 * totals before DoReinforce sends the request; the server reply updates the save and the panel is
 * rebuilt. BeforeOpen and BeforeClose hide and restore the description of an open
 * EquipReformPanel.
 */
using DG.Tweening;
using ZalviMex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipReinforcePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EquipReinforcePanel";
        public GeneralIconListUI GeneralIconListUi;
        public Image ImageInfoBg;
        public GlowClassBar ExpBar;
        public Text TextMaterialCount;
        public Text TextMaterialExp;
        public Text TextCoin;
        public Text TextCoinCost;
        public ParticleSystem SuccessParticle;
        public SortUI SortUi;
        public Text TextHpDiff;
        public Text TextAtkDiff;
        public Text TextDefDiff;
        public Button ButtonConfirm;
        public Button ButtonCancel;

        #region properity
        public string EquipUUID { get; protected set; }
        public unitEquip Equip { get; protected set; }
        /// <summary>
        /// Copy of Equip whose Level is overwritten during preview, so stat gains can be read
        /// without changing the stored equipment.
        /// </summary>
        public unitEquip EquipTemp { get; protected set; }
        /// <summary>
        /// Items chosen to be consumed. It is replaced by an empty list on every Refresh.
        /// </summary>
        public List<unitEquip> MaterialEquips { get; protected set; }
        public List<unitEquip> Equips { get; protected set; }
        public Action CloseCallback { get; protected set; }

        /// <summary>
        /// Set in RefreshRecoverExp when the projected level is above MaxLevel, and in
        /// OnIconClicked when it is at or above MaxLevel. After a successful reinforce it also
        /// decides whether Confirm stays enabled.
        /// </summary>
        public bool IsReinforceLevelMax { get; protected set; }
        public int CoinCost { get; protected set; }
        public int MaterialCount { get; protected set; }
        public int RecoverExp { get; protected set; }
        public bool ContainRareEquip { get; protected set; }
        #endregion

        #region framework implement

        public override void BeforeOpen()
        {
            EquipReformPanel panel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
            if (panel != null)
            {
                panel.ShowDesc(false);
            }

            UIHelper.SetActive(ImageInfoBg, true);
        }

        public override void BeforeClose()
        {
            EquipReformPanel panel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
            if (panel != null)
            {
                panel.ShowDesc(true);
            }

            UIHelper.SetActive(ImageInfoBg, false);
        }

        /// <summary>
        /// Entry point for the panel. The callback is stored and runs once, in AfterClose.
        /// </summary>
        public void Refresh(string inEquipUUID, Action inCloseCallback)
        {
            UIHelper.SetActive(SuccessParticle, false);

            CloseCallback = inCloseCallback;
            EquipUUID = inEquipUUID;

            Refresh();
        }

        protected void Refresh()
        {
            // A fresh list drops any selections from an earlier run, for example after a
            // successful reinforce.
            MaterialEquips = new List<unitEquip>();

            // Body装备数据
            Equip = ManagerSave.Player.FindEquip(EquipUUID);
            // A clone, so later writes to EquipTemp.Level never reach the saved equipment.
            EquipTemp = Equip.Clone();

            // 要吃的素材
            Equips = new List<unitEquip>(ManagerSave.Player.Equips);
            // Removes items worn by any character and the target itself, so the target cannot
            // consume itself.
            Equips.RemoveAll(x => x.IsEquiped || x.UUID == EquipUUID);

            SortUi.Initial(ESortType.SortUpgradeEquips, -1);
            SortUi.OnSortCallback = OnButtonSortClicked;

            GeneralIconListUi.Refresh(Equips);
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);
            GeneralIconListUi.ScrollToHead();

            // Passing true rebuilds the exp bar at the item's current exp instead of animating it.
            RefreshReinforceInfo(true);

            UIHelper.SetInteractable(ButtonConfirm, true);
        }

        protected void OnButtonSortClicked(SortOption inOption, ESortDirection inDir)
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            // Uses SortUi's current option and direction; the callback arguments are not read.
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);
        }

        /// <summary>
        /// Recomputes every total from MaterialEquips on each call, so adding and removing need no
        /// running bookkeeping. Example: materials with stars 1 and 3 and exp 100 and 250 give
        /// RecoverExp 350, MaterialCount 2, ContainRareEquip true (3 ≥ 2), and CoinCost equal to
        /// the star price of 1 plus the star price of 3.
        /// </summary>
        protected void RefreshReinforceInfo(bool inReset)
        {
            RecoverExp = 0;
            MaterialCount = 0;
            ContainRareEquip = false;
            CoinCost = 0;

            foreach (unitEquip equip in MaterialEquips)
            {
                RecoverExp += equip.RecoverExp;
                MaterialCount++;

                ContainRareEquip |= equip.Star >= 2;
                CoinCost += ManagerData.GameData.GetStarPrice(equip.Star);
            }

            #region 教程判定

            // Until the EquipReform tutorial is finished, the cost is forced to 0, so the price
            // never shows red.
            if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(
                    E_TutorialFlag.EquipReform))
            {
                CoinCost = 0;
            }

            #endregion


            UIHelper.SetText(TextMaterialCount, MaterialCount.ToString());

            RefreshCoin();
            UIHelper.SetText(TextCoinCost, string.Format("{0:N0}", CoinCost));
            // The price turns red when it is above the player's coins, the same test Confirm uses.
            UIHelper.SetColor(TextCoinCost, ColorSetting.Instance.GetTextColor(CoinCost > ManagerSave.Player.PlayerCoin ? "TextRed" : "TextPrice"));

            RefreshRecoverExp(inReset);
        }

        public void RefreshCoin()
        {
            UIHelper.SetText(TextCoin, string.Format("{0:N0}", ManagerSave.Player.PlayerCoin));
        }

        /// <summary>
        /// With inReset it builds the bar from the growth class's exp table and places it at the
        /// item's current exp with no animation. Otherwise it animates toward current exp plus
        /// RecoverExp. It then compares the target level with the origin level.
        /// </summary>
        protected void RefreshRecoverExp(bool inReset)
        {
            UIHelper.SetText(TextMaterialExp, RecoverExp.ToString());
            if (inReset)
            {
                List<int> expList = ManagerData.GameData.GetGlowClass(Equip.Info.BaseGrow).MakeExpList();
                ExpBar.Init(expList);
                ExpBar.SetAllExp(Equip.AllExp, false);
            }
            else
            {
                ExpBar.UpdateAllExp(Equip.AllExp + RecoverExp, true);
            }

            // Example: origin level 5 and materials that reach level 7 give levelDiff 2.
            // EquipTemp.Level becomes 7, and its final stats minus Equip's become the "+" texts.
            int levelDiff = ExpBar.TargetInfo.Level - ExpBar.OriginInfo.Level;
            if (levelDiff <= 0)
            {
                UIHelper.SetText(TextHpDiff, string.Empty);
                UIHelper.SetText(TextAtkDiff, string.Empty);
                UIHelper.SetText(TextDefDiff, string.Empty);
            }
            else
            {
                EquipTemp.Level = ExpBar.TargetInfo.Level;
                int hpDiff = EquipTemp.FinalHP - Equip.FinalHP;
                int atkDiff = EquipTemp.FinalAtk - Equip.FinalAtk;
                int defDiff = EquipTemp.FinalDef - Equip.FinalDef;
                // Only gains are shown; a zero or negative difference leaves the text blank.
                UIHelper.SetText(TextHpDiff, hpDiff > 0 ? "+" + hpDiff : string.Empty);
                UIHelper.SetText(TextAtkDiff, atkDiff > 0 ? "+" + atkDiff : string.Empty);
                UIHelper.SetText(TextDefDiff, defDiff > 0 ? "+" + defDiff : string.Empty);
            }

            IsReinforceLevelMax = ExpBar.TargetInfo.Level > Equip.MaxLevel;
        }

        #endregion

        #region event handle

        /// <summary>
        /// Selecting adds the item and deselecting removes it. The favorite and level checks apply
        /// only when selecting, so a selected item can always be taken back.
        /// </summary>
        public void OnIconClicked(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            if (inIcon == null)
            {
                return;
            }

            if (!inIcon.Selected)
            {
                if (inIcon.Favorite)
                {
                    MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                        LocalizeManager.Instance.GetMessage("Equip_Reinforce_Warning_Favorite"));
                    return;
                }

                // Uses >=, so once the projected level reaches MaxLevel no more material can be
                // added. Example: MaxLevel 10 with target level 10 is refused.
                IsReinforceLevelMax = ExpBar.TargetInfo.Level >= Equip.MaxLevel;
                if (IsReinforceLevelMax)
                {
                    MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                        LocalizeManager.Instance.GetMessage("Equip_Reinforce_Failed_Level"));
                    return;
                }

                if (!MaterialEquips.Contains(inIcon.EquipData))
                {
                    MaterialEquips.Add(inIcon.EquipData);
                }
            }
            else
            {
                MaterialEquips.Remove(inIcon.EquipData);
            }

            // The icon flips only after the list is updated. Refused clicks return before this
            // line, so the icon stays unselected.
            inIcon.Selected = !inIcon.Selected;
            RefreshReinforceInfo(false);
        }

        /// <summary>
        /// isTutorial is true once the EquipReform tutorial is finished. While it is unfinished,
        /// every check below is skipped and DoReinforce runs directly. Otherwise the checks run in
        /// order: coins, then materials, then rare materials.
        /// </summary>
        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            Debug.Log("EquipReinforcePanel OnButtonConfirm Clciked");

            #region 教程判定

            var isTutorial = Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(
                E_TutorialFlag.EquipReform);

            #endregion


            if (CoinCost > ManagerSave.Player.PlayerCoin && isTutorial)
            {
                SystemSwitchHelper.AskShowShopPanel("Message_Coin_Not_Enough_Recharge", ShopPanel.EShopPage.CrystalPackage, null);
                return;
            }

            if (MaterialCount <= 0 && isTutorial)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Equip_Reinforce_Need_Material"));
                return;
            }

            if (ContainRareEquip && isTutorial)
            {
                // Materials of 2 stars or more need the player's confirmation; answering no sends
                // nothing.
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("Equip_Reinforce_Question_Star"),
                    inResult =>
                    {
                        if (inResult)
                        {
                            DoReinforce();
                        }
                    });
                return;
            }

            DoReinforce();
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);
            ClosePanel();
        }

        /// <summary>
        /// Runs the callback once and clears it, so a later close without a new Refresh does not
        /// repeat it.
        /// </summary>
        public override void AfterClose()
        {
            if (CloseCallback != null)
            {
                CloseCallback();
            }
            CloseCallback = null;
        }
        #endregion

        #region action
        /// <summary>
        /// Sends {"equipuuid": target uuid, "equips": [material uuids]}.
        /// </summary>
        protected void DoReinforce()
        {
            var sendParam = new JSONObject();
            sendParam.AddField("equipuuid", Equip.UUID);
            sendParam.AddField("equips", new JSONObject(JSONObject.Type.ARRAY));
            foreach (var equip in MaterialEquips)
            {
                sendParam["equips"].Add(equip.UUID);
            }

            ManagerConnect.Item.DoReinforce(sendParam, _callback =>
            {
                var proccessName = LocalizeManager.Instance.GetMessage("Button_EquipReinforce");
                // If the check fails, the panel closes and the save is left as it was.
                if (!ManagerInfo.ServerCallbackCheck(proccessName, _callback))
                {
                    ClosePanel();
                    return;
                }

                UIAudioHelper.Play(eAudioType.Equip, 0f, 1f);
                // Applies the server's version of the target, removes each consumed uuid the reply
                // lists, and takes the coin total from the reply.
                ManagerSave.GameSave.UpdateEquip(_callback["equip"]);
                for (int i = 0; i < _callback["equips"].Count; ++i)
                {
                    ManagerSave.GameSave.DecEquip(_callback["equips"][i].str);
                }
                ManagerSave.Player.PlayerCoin = _callback["coin"].IntNum;

                var equipReformPanel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
                if (equipReformPanel != null)
                {
                    equipReformPanel.RefreshEquipInfo();
                }

                // Rebuilds from the updated save: clears the selections, reloads candidates
                // without the consumed items, and resets the bar.
                Refresh();

                // After Refresh there are no materials, so IsReinforceLevelMax means the new level
                // is already above MaxLevel; in that case Confirm stays disabled.
                UIHelper.SetInteractable(ButtonConfirm, !IsReinforceLevelMax);

                StartCoroutine(ProcessShowSuccess());
            });
        }

        /// <summary>
        /// Shows FrontMask and the particle for two seconds, then hides both.
        /// </summary>
        protected IEnumerator ProcessShowSuccess()
        {
            UIHelper.SetActive(FrontMask, true);
            UIHelper.SetActive(SuccessParticle, true);
            SuccessParticle.Play();

            yield return new WaitForSeconds(2f);

            SuccessParticle.Stop();
            UIHelper.SetActive(SuccessParticle, false);
            UIHelper.SetActive(FrontMask, false);
        }

        public void OnButtonAddClicked()
        {
            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage, null);
        }

        #endregion
    }
}
