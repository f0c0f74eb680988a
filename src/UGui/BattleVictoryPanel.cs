/*
 * Runs the step-by-step sequence shown after a won battle. Show stores the server's reward JSON,
 * resets CurStep to Victory, shows the victory page and credits points and rewards at once. After
 * that, each step ends by calling ShowNext, which advances CurStep and either opens that step's UI
 * with a callback back into ShowNext or skips straight on. The steps run through drawing, the
 * reward list, asking supporting friends for help with a gift item and offering to befriend a
 * stranger, then finish in LeaveBattle, which saves character data from the same JSON and changes
 * scene. rewardJson, supFriends and tempFocusIcon carry state between the steps, so Show must run
 * before ShowNext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace UGui
{
    /// <summary>
    /// 戦闘勝利まわり
    /// </summary>
    public class BattleVictoryPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattleVictoryPanel";

        /// <summary>
        /// 勝利画面での進捗状態
        /// </summary>
        public enum eVictoryStep
        {
            /// ビクトリー＄アセプト項目
            Victory = 0,

            /// 才能自動付加
            Talent,

            /// 抽獎ｕｉ
            Drawing,

            /// 報酬
            Reward,

            /// 請友人幫忙顯示
            SuportFriend,

            /// 友人追加
            Friend,

            /// おわり
            End,

            /// タチ一応
            Max,
        };

        //====================================================
        // VictoryUI

        public VictoryPage VictoryUI;
        public DrawingGiftPage DrawingUI;
        public RewardPage RewardUI;
        public GeneralIconListUI PlayerPackagePage;
        public GameObject PlayerPackageObject;
        public SortUI PlayerPackageSort;

        // BG
        public Image BackGround;
        public DOTweenAnimation BgTween;

        //====================================================

        public eVictoryStep CurStep = eVictoryStep.Victory;
        /// <summary>
        /// Maps player ID to name for the friends picked for the current support request; it is
        /// rebuilt by ShowSuportFriendUI and read again by OnSelectItem to name them and send their
        /// IDs.
        /// </summary>
        private Dictionary<string, string> supFriends = new Dictionary<string, string>();

        /// <summary>
        /// Holds the battle-end response from Show until LeaveBattle; the reward page and the
        /// character update both read it.
        /// </summary>
        private JSONObject rewardJson = null;
        /// <summary>
        /// The single bag icon currently focused; its DataId is the gift sent to friends.
        /// </summary>
        private GeneralIcon tempFocusIcon;

        private void Start()
        {
            // Sorting for the bag list is wired once here; OnItemSortClicked then reorders the
            // icons in place.
            PlayerPackageSort.Initial(ESortType.SortItem);
            PlayerPackageSort.OnSortCallback = OnItemSortClicked;
        }

        private void OnDestroy()
        {
            rewardJson = null;
        }

        public void OnPanelClose()
        {
            ClosePanel();
        }

        public override void OnBackButtonClicked()
        {
            //Disable back button
        }

        /// <summary>
        /// 勝利画面を表示する
        /// 勝利画面のトリプルアサイン対応
        /// </summary>
        /// <param name="inFighter"></param>
        /// <param name="inJson"></param>
        /// <param name="inStar"></param>
        public void Show(List<FighterCommander> inFighter, JSONObject inJson, bool[] inStar)
        {
            // Stored first because AddPoints and later steps read this field rather than the
            // parameter.
            rewardJson = inJson;

            SetStep(eVictoryStep.Victory);

            UIHelper.SetActive(VictoryUI, true);
            UIHelper.SetActive(DrawingUI, false);
            UIHelper.SetActive(RewardUI, false);
            UIHelper.SetActive(BackGround, false);

            if (VictoryUI != null)
            {
                VictoryUI.Show(inFighter, inJson, inStar);
            }

            // Points and rewards are credited as soon as the panel opens, before the player steps
            // through the pages.
            AddPoints();
        }

        /// <summary>
        /// 次の表示へと移動
        /// </summary>
        public void ShowNext()
        {
            // Increments, then dispatches. Talent passes straight on, so the first ShowNext after
            // Show lands on Drawing. Any value after Friend, including End and Max, leaves the
            // battle.
            CurStep++;

            switch (CurStep)
            {
                case eVictoryStep.Victory: ShowNext(); break;
                case eVictoryStep.Talent: ShowNext(); break;
                case eVictoryStep.Drawing: ShowDarwingUI(); break;
                case eVictoryStep.Reward: ShowRewardUI(); break;
                case eVictoryStep.SuportFriend: ShowSuportFriendUI(); break;
                case eVictoryStep.Friend: ShowAddFriendUI(); break;
                default:
                case eVictoryStep.End:
                    LeaveBattle();
                    break;
            }
        }

        /// <summary>
        /// ステップを強制的に進める
        /// </summary>
        /// <param name="inStep"></param>
        public void SetStep(eVictoryStep inStep)
        {
            CurStep = inStep;
        }

        public void ShowBackGround(bool bShow)
        {
            UIHelper.SetActive(BackGround, bShow);

            // The tween restarts when the background is hidden and plays backwards when it is
            // shown.
            if( BgTween != null)
            {
                if (bShow == false)
                    BgTween.DORestart();
                else
                    BgTween.DOPlayBackwards();
            }
        }

        private void ShowTalentUI()
        {
            var lTalentUnlockList = VictoryUI.GetTalentUnlockList();
            if (lTalentUnlockList.Count > 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
                   LocalizeManager.Instance.GetMessage("VictoryPanel_UnlockTalent"), ShowNext);
            }
            else
            {
                ShowNext();
            }
        }

        private void ShowDarwingUI()
        {
            // The drawing page appears only when the battle cache holds lottery entries, and it
            // calls ShowNext when done.
            if (ManagerTempInfo.Temp.NewBattleCache.LotteryCache.Count > 0)
            {
                UIHelper.SetActive(DrawingUI, true);

                DrawingUI.Show(() =>
                {
                    ShowNext();
                });
            }
            else
            {
                ShowNext();
            }
        }

        private void ShowRewardUI()
        {
            UIHelper.SetActive(VictoryUI, false);
            UIHelper.SetActive(DrawingUI, false);

            // The reward page shows when the drawing step opened any boxes or the cache counts
            // rewards; the "reward" field is optional, and without it an empty list is passed.
            bool haveReward = DrawingUI.OpenBoxList.Count > 0 || ManagerTempInfo.Temp.NewBattleCache.RewardCount > 0;            
            if (haveReward)
            {
                UIHelper.SetActive(RewardUI, true);

                var rewardInfoList = new List<RewardInfo>();
                if (rewardJson.HasField("reward"))
                {
                    rewardInfoList = RewardData.GetRewardInfos(rewardJson["reward"]);
                }

                RewardUI.Show(rewardInfoList, DrawingUI.OpenBoxList, () =>
                {
                    ShowNext();
                });
            }
            else
            {
                ShowNext();
            }
        }

        /// <summary>
        /// 戰鬪結束顯示請求友人提示訊息
        /// </summary>
        private void ShowSuportFriendUI()
        {

            // With no support entries the step is skipped entirely.
            if (ManagerTempInfo.Temp.NewBattleCache.SupportList.Count == 0)
            {
                ShowNext();
            }
            else
            {
                supFriends.Clear();

                string lSupFriendName = string.Empty;

                // 找第一個友人資料。
                int lIndex = 0;
                List<SupportItem> lSupportList = ManagerTempInfo.Temp.NewBattleCache.SupportList;
                // The first entry is handled apart from the rest: it is added only if the friend
                // still exists and has Supped 0, and only then is lIndex moved past it.
                GeneralFriendInfo.FriendInfoData lData = ManagerSave.Player.GetFriend(lSupportList[lIndex].player_id);

                // 第一個友人
                if (lData != null)
                {
                    if (lData.Supped == 0)
                    {
                        supFriends.Add(lData.PlayerID, lData.PlayerName);
                        lSupFriendName = lData.PlayerName;
                        lIndex++;
                    }
                }

                // A later entry is considered only when the entry before it has IsUsed true; while
                // lIndex is still 0 the first pass does nothing. Example: with entries A, B and C,
                // A unsupported, A.IsUsed true and B.IsUsed false, A and B are collected and C is
                // skipped.
                for (; lIndex < lSupportList.Count; lIndex++)
                {
                    // 抓出可以幫助的友人
                    if (lIndex > 0)
                    {
                        if (lSupportList[lIndex - 1].IsUsed == true)
                        {
                            lData = ManagerSave.Player.GetFriend(lSupportList[lIndex].player_id);

                            // 友人id已過期
                            if (lData == null)
                            {
                                continue;
                            }

                            // 被支援過
                            if (lData.Supped == 1)
                            {
                                continue;
                            }

                            // 伺服器有時間差，現在的友人表，有時不會更新到最新資訊，因此可能會造成重複，這裡再檢查一次
                            if (supFriends.ContainsKey(lData.PlayerID) == false)
                            {
                                if (string.IsNullOrEmpty(lSupFriendName) == false)
                                {
                                    lSupFriendName += "、";
                                }

                                supFriends.Add(lData.PlayerID, lData.PlayerName);
                                lSupFriendName += lData.PlayerName;
                            }
                        }
                    }
                }

                // 要支援的對像大於0叫阿
                if (supFriends.Count > 0)
                {
                    // 如果自己有友情禮物，確認是否要送出友情禮物
                    MessageBox.ShowConfirmMessage(
                        LocalizeManager.Instance.GetMessage("Button_SupperFriendOne")
                        , string.Format(LocalizeManager.Instance.GetMessage("BattleVictoryPanel_Support"), lSupFriendName)
                        , delegate (bool _result)
                        {
                            // Yes opens the bag and focuses its first icon; an empty bag leaves
                            // nothing newly focused. No moves on to the next step.
                            if (_result)
                            {
                                UIHelper.SetActive(PlayerPackagePage, true);
                                var lItems =ManagerSave.Player.Items;

                                PlayerPackagePage.Refresh(lItems);

                                if (PlayerPackagePage.Icons.Count > 0)
                                {
                                    tempFocusIcon = PlayerPackagePage.Icons[0];
                                    tempFocusIcon.Focus = true;
                                }
                            }
                            else
                            {
                                ShowNext();
                            }
                        }, null
                    );
                }
                else //就下一個啊
                {
                    ShowNext();
                }
            }
        }

        /// <summary>
        /// 顯示加友人的提示
        /// </summary>
        private void ShowAddFriendUI()
        {
            // The offer appears only for a stranger while the player has a free slot; with 20
            // slots and 20 friends, for example, it is skipped.
            if (ManagerTempInfo.Temp.NewBattleCache.FriendCache.FriendType != eFriendType.STRANGER)
            {
                ShowNext();
            }
            else if (ManagerSave.Player.FriendSlot <= ManagerSave.Player.PlayerFriendsAmount)
            {
                ShowNext();
            }
            else
            {
                string lMessage = string.Format(LocalizeManager.Instance.GetMessage("VictoryPanel_AddFriend")
                    , ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerName);

                // Either answer ends the battle: yes after the friend request replies, no at once.
                // ShowNext is not called again from here.
                MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), lMessage
                   , delegate (bool ret)
                   {
                       if (ret)
                       {
                           //Post to connet to friend player.
                           AddFriend();
                       }
                       else
                       {
                           LeaveBattle();
                       }
                   }
                   , null);
            }
        }

        /// <summary>
        /// 加友人
        /// </summary>
        private void AddFriend()
        {
            // LeaveBattle runs on the reply whatever it contains.
            ManagerConnect.Friend.AskFriend(ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID
                , delegate (JSONObject _value)
                {
                    LeaveBattle();
                });
        }

        /// <summary>
        /// 直接跳出戰鬥
        /// </summary>
        private void LeaveBattle()
        {
            // Character data is updated from the stored response first; if no GameBattleMode is
            // found, nothing further happens and the panel stays.
            ManagerSave.GameSave.UpdateCharacter(rewardJson);
            GameBattleMode battleMode = GameObject.FindObjectOfType<GameBattleMode>();

            if (battleMode != null)
            {
                battleMode.BattleEndChangeScene();
            }
        }

        private void AddPoints()
        {
            if (rewardJson == null)
                return;

            // Each counter is increased by the integer read from its field of the response.
            ManagerSave.Player.PlayerCreative += rewardJson.GetIntValue("player_creative_point");
            ManagerSave.Player.PlayerCrystal += rewardJson.GetIntValue("starreward");
            ManagerSave.Player.PlayerCoin += rewardJson.GetIntValue("coin");

            //receive reward，装備物品是先送的

            if (rewardJson.HasField("reward"))
            {
                var lRewardJson = rewardJson["reward"];
                var lData = ManagerSave.Player.UpdateReward
                        (lRewardJson, new LogParam { Event = string.Empty, Action = "BattleEnd Drop", Label = string.Empty, Value = 0 });
            }
        }

        public void OnBagItemClick(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            // Moves focus: the previous icon loses it and the clicked one gains it; a null click
            // just clears focus.
            if (tempFocusIcon != null)
                tempFocusIcon.Focus = false;
            tempFocusIcon = inIcon;
            if (tempFocusIcon != null)
                tempFocusIcon.Focus = true;
        }

        public void OnSelectItem(bool isSupport)
        {
            // Declining, or having no support entries, hides the bag and continues.
            if (isSupport == false || ManagerTempInfo.Temp.NewBattleCache.SupportList.Count == 0)
            {
                UIHelper.SetActive(PlayerPackagePage, false);
                ShowNext();
            }
            else//選中物品向友人送出請求
            {
                // Without a focused item only a message shows, and the bag stays open for another
                // pick.
                if (tempFocusIcon == null)
                {
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_SupperFriendOne"),
                                                   LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoChooseItem"), null);
                }
                else
                {
                    string lSupFriendName = string.Empty;
                    // Names are joined with "," for the confirmation; declining it leaves the bag
                    // open and the step unchanged.
                    foreach (var item in supFriends.Values)
                    {
                        if (!string.IsNullOrEmpty(lSupFriendName))
                        {
                            lSupFriendName += ",";
                        }
                        lSupFriendName += item;
                    }

                    MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("Button_SupperFriendOne"),
                        string.Format(LocalizeManager.Instance.GetMessage("FriendPanel_Message_SupperOne"), lSupFriendName),
                        delegate (bool _result)
                        {
                            if (_result == true)
                            {
                                // Sends the IDs in the dictionary's key order.
                                SendSupperRequestToServer(supFriends.Keys.ToList());
                            }
                        }, null);
                }
            }
        }

        private void SendSupperRequestToServer(List<string> inSupportIds)
        {
            // An empty ID list skips the request and continues.
            if (inSupportIds.Count == 0)
            {
                ShowNext();
                return;
            }

            ManagerConnect.Friend.FriendGift(tempFocusIcon.DataId, inSupportIds
                , delegate (JSONObject _value)
                {
                    string lTitle = LocalizeManager.Instance.GetMessage("EventObj_Error");

                    // A response that fails the check still moves on, so the sequence keeps going.
                    if (ManagerInfo.ServerCallbackCheck(lTitle, _value, null))
                    {
                        // "list" holds the IDs of friends that got the request; an empty list
                        // continues with no local change.
                        if (_value["list"].Count == 0)
                        {
                            ShowNext();
                        }
                        else
                        {

                            for (int i = 0; i < _value["list"].Count; i++)
                            {
                                JSONObject lJson = _value["list"][i];
                                GeneralFriendInfo.FriendInfoData lFriend = ManagerSave.Player.GetFriend(lJson.str);
                                if (lFriend != null)
                                {
                                    // Marking Supped 1 makes a later ShowSuportFriendUI skip this
                                    // friend.
                                    lFriend.Supped = 1;
                                }
                            }

                            if (_value.HasField("item"))
                            {
                                JSONObject lJson = _value["item"];

                                // surplusNum is the count left: above zero updates the item count,
                                // while zero or less removes the item.
                                if (lJson["surplusNum"].IntNum > 0)
                                {
                                    ManagerSave.GameSave.UpdateItem(lJson["id"].IntNum, lJson["surplusNum"].IntNum);
                                }
                                else
                                {
                                    ManagerSave.GameSave.DecItemByDataID(lJson["id"].IntNum);
                                }
                            }

                            UIHelper.SetActive(PlayerPackagePage, false);

                            // A gift reward is applied and shown in RewardPanel, and ShowNext
                            // waits for that panel's callback.
                            if (_value.HasField("reward") && _value["reward"].Count > 0)
                            {
                                JSONObject lRewardJson = _value["reward"];

                                var lData = ManagerSave.Player.UpdateReward(lRewardJson,
                                    new LogParam { Event = eTrackerEvent.Friend.ToString(), Action = "FriendGift", Label = string.Empty, Value = 0 });

                                var lPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");

                                lPanel.Refresh(lData, delegate ()
                                {
                                    ShowNext();
                                });
                            }
                            else
                            {
                                ShowNext();
                            }
                        }
                    }
                    else
                    {
                        ShowNext();
                    }
                }
            );
        }

        /// <summary>
        //道具按指定属性排序
        /// </summary>
        /// <param name="inSortOption"></param>
        /// <param name="inSortDir"></param>
        public void OnItemSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // Reorders the icon children under PlayerPackageObject by the chosen option and
            // direction.
            GameObjectExtensions.SortChilds<GeneralIcon, unitItem>(PlayerPackageObject, inSortOption, inSortDir, false);
        }

        /// <summary>
        /// Empty override: this panel does no particle renderer re-sorting.
        /// </summary>
        protected override void ParticleRendererResort()
        {
        }
    }
}
