/*
 * Runs the despatch screen: it fetches despatch slots from the server at most once per refresh
 * interval, lists them sorted by SortIndex, and for the focused slot lists the player's characters
 * not assigned to any slot, hinting those that match the slot's fit rules. Picking characters
 * edits the slot's Pets, and the start and finish buttons send setting or report requests; each
 * accepted reply replaces the slot's entry in DespatchDataList, saves the list to the player,
 * clears FocusData and rebuilds the view. Report replies also drive the show panel and a reward
 * panel, where experience rewards are matched to the returned pets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using ZalviMex.NetworkData;
using ZalviMex;

using Obrivel;

using Util;

namespace UGui
{
    /// <summary>
    /// 派遣介面
    /// </summary>
    public class DespatchPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/DespatchPanel";

        /// <summary>
        /// 多久后更新
        /// </summary>
        public static readonly float DespatchRefreshNextTime = 60f;

        /// <summary>
        /// 可以開始獲取派遣資料的時間
        /// </summary>
        public static System.DateTime DespatchRefreshTime;

        /// <summary>
        /// 獲取玩家的角色列表
        /// </summary>
        public CharacterListUI CharacterListUi;

        /// <summary>
        /// 伙伴派遣列表容器
        /// </summary>
        public GridLayoutGroup GeneralDespatchContainer;

        /// <summary>
        /// 伙伴派遣列表預制件
        /// </summary>
        public GeneralDespatchInfo GeneralDespatchPrefab;

        /// <summary>
        /// 實例化後的伙伴派遣列表
        /// </summary>
        public List<GeneralDespatchInfo> GeneralDespatchInfos;

        /// <summary>
        /// 開始派遣
        /// </summary>
        public Button StartDespatchButton;

        /// <summary>
        /// 結束派遣
        /// </summary>
        public Button FinishDespatchButton;

        /// <summary>
        /// 無角色提示
        /// </summary>
        public Text TextNoCharactor;

        /// <summary>
        /// 当前选着的伙伴派遣数据
        /// </summary>
        private GeneralDespatchInfo FocusData;

        /// <summary>
        /// The despatch data list.
        /// </summary>
        private List<unitDespatch> DespatchDataList;

        /// <summary>
        /// 派遣中的角色列表,不可以再次派遣
        /// </summary>
        private List<int> LockCharactors=new List<int>();

        /// <summary>
        /// 顯示型態.
        /// </summary>
        public void Show()
        {
            // 检测大厅背景音不正在在, 就播放大厅背景音
            if (!AudioSingleton.Instance.IsSameBgm(InfoSP.MusicLogin))
            {
                AudioSingleton.Instance.PlayBGM(InfoSP.MusicLogin);
            }
            
            // The fetch callback ignores the reply JSON, so the list is read from
            // ManagerSave.Player.DespatchInfo once the callback runs.
            GetDespatchData(() =>
            {
                DespatchDataList = ManagerSave.Player.DespatchInfo;

                Refresh();
            });
        }
        /// <summary>
        /// 更新顯示
        /// </summary>
        public void Refresh(GeneralDespatchInfo inUnit = null)
        {

            SortOption option = new SortOption
            {
                FieldNames = new string[] { "SortIndex"}
            };
            
            // SortHelper is given the field as a string, so SortIndex is looked up by name and a
            // rename would not be caught at compile time.
            DespatchDataList = SortHelper.Sort<unitDespatch>(this.DespatchDataList, option, ESortDirection.Asc);  
            
            GeneralDespatchInfos = GeneralDespatchContainer.gameObject.GetComponentsInChildren<GeneralDespatchInfo>(GeneralDespatchPrefab, DespatchDataList.Count);

            for (int i = 0; i < GeneralDespatchInfos.Count; i++)
            {
                GeneralDespatchInfos[i].Refresh(DespatchDataList[i]);
            }

            // Without an argument the first widget gets focus, so this needs at least one despatch
            // entry; Setting passes the widget of the slot just changed so focus stays there.
            OnSelectUnitClick(inUnit == null ? GeneralDespatchInfos[0] : inUnit);
        }

        /// <summary>
        /// 更新状态按钮的显示
        /// </summary>
        public void RefreshButtonState()
        {
            if (FocusData == null)
                return;

            // Status 0 means an idle slot: Start shows and is enabled only once the first pet slot
            // is non-zero.
            if (FocusData.DespatchData.Status == 0)
            {
                // 显示開始派遣按钮
                UIHelper.SetActive(StartDespatchButton, true);

                UIHelper.SetActive(FinishDespatchButton, false);

                UIHelper.SetInteractable(StartDespatchButton, !(FocusData.DespatchData.Pets[0] == 0));
            }
            else
            {
                // Finish is enabled only once the time is strictly past FinshTime; with FinshTime
                // at T, now T+1s gives 1 second and enables it, while exactly T gives 0 and keeps
                // it disabled.
                bool isFinished = DateTimeHelper.DateTimeNow.Subtract(FocusData.DespatchData.FinshTime).TotalSeconds > 0;

                UIHelper.SetActive(StartDespatchButton, false);

                UIHelper.SetActive(FinishDespatchButton, true);

                UIHelper.SetInteractable(FinishDespatchButton, isFinished);
            }
        }

        /// <summary>
        /// 獲取派遣資料
        /// </summary>
        public static void GetDespatchData(System.Action inCallback = null)
        {        
            // DespatchRefreshTime is static, so the throttle is shared by every panel instance and
            // survives reopening; its default DateTime.MinValue makes the first call always fetch.
            // A fetch at time T sets the next allowed time to T+60s, and reopening at T+30s runs
            // the callback at once with the saved list.
            if(System.DateTime.Now > DespatchRefreshTime)
            {
                // 重置时间
                DespatchRefreshTime = System.DateTime.Now.AddSeconds(DespatchRefreshNextTime);

                // The next allowed time is set before the request, so a failed request also waits
                // out the 60 seconds; the callback runs only once the server answers.
                ManagerConnect.DespatchConnect.GetDespatch(delegate (JSONObject inJson) {

                    if (inCallback != null)
                        inCallback();

                });
            }
            else
            {
                if (inCallback != null)
                    inCallback();
            }
        }
        /// <summary>
        /// 设置派遣
        /// </summary>
        private void Setting(int inId, List<int> inPets)
        {
            // Sends the slot id with its whole Pets list, zeros included; ServerCallbackCheck
            // gates everything after it, so an error reply changes no local state.
            ManagerConnect.DespatchConnect.SettingDespatch(inId, inPets, delegate (JSONObject inJson) {

                // 检测是否有错误
                string hasNoErrorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(hasNoErrorMessage, inJson))
                    return;

                // 打开派遣表演面板
                DespatchShowPanel showPanel = CanvasControl.Instance.ShowPanel<DespatchShowPanel>(
                   "UGuiPrefabs/DespatchShowPanel", null);

                // The show panel gets only the non-zero pet ids, and its close callback switches
                // back to lobby music from the mission-start music.
                if (showPanel != null)
                {
                    List<int> ids = inPets.FindAll(x => x != 0);

                    showPanel.Refresh(ids, DespatchShowPanel.DespatchType.Start, () =>
                    {
                        // 隊員派遣 背景音樂為怪物音樂, 需修正為大廳背景音樂
                        if (!AudioSingleton.Instance.IsSameBgm(InfoSP.MusicLogin))
                        {
                            AudioSingleton.Instance.PlayBGM(InfoSP.MusicLogin);
                        }
                    });
                }

                // 更新伺服器端的派遣数据
                int index = DespatchDataList.FindIndex(x => x.DataID == inId);
               
                // Only a slot still in the local list is replaced by the reply's "despatch"
                // object, saved to the player and followed by a notification.
                if (index >= 0)
                {
                    unitDespatch newdata;

                    newdata = new unitDespatch();

                    newdata.SetData(inJson["despatch"]);

                    DespatchDataList[index] = newdata;

                    ManagerSave.Player.SetDespatchInfo(DespatchDataList);

                    // Clearing FocusData matters because OnSelectUnitClick returns early when the
                    // same widget is already focused, which would leave the character list stale.
                    FocusData = null;

                    // 本地刷新

                    Refresh(GeneralDespatchInfos.Find(x => x.DespatchData.DataID == inId));

                    // 添加通知
                    NotificationHelper.SendDespatch(newdata);
                }
            });
        }
        /// <summary>
        /// 向服务器报告派遣完成
        /// </summary>
        private void Report(int inId)
        {
            // After the error check, the finished entry is removed and the reply's replacement
            // appended at the end; Refresh later re-sorts by SortIndex.
            ManagerConnect.DespatchConnect.ReportDespatch(inId, delegate (JSONObject inJson) {


                // 检测是否有错误
                string reportErrorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(reportErrorMessage, inJson))
                    return;

                // Status 1 maps to Success, 2 to BigSuccess, and any other value stays Fail.
                DespatchShowPanel.DespatchType despatchType = DespatchShowPanel.DespatchType.Fail;

                // 删除现有数据
                unitDespatch unit = DespatchDataList.Find(x => x.DataID == inId);

                // An entry whose DataID is 0 ends the callback before any list change, save or
                // panel.
                if (unit.DataID == 0)
                    return;

                DespatchDataList.Remove(unit);

                // 更新派遣结果

                switch (inJson["status"].IntNum)
                {
                    case 1:
                        despatchType = DespatchShowPanel.DespatchType.Success; break;
                    case 2:
                        despatchType = DespatchShowPanel.DespatchType.BigSuccess; break;
                }

                unitDespatch unit2;

                unit2 = new unitDespatch();

                unit2.SetData(inJson["despatch"]);

                DespatchDataList.Add(unit2);

                ManagerSave.Player.SetDespatchInfo(DespatchDataList);

                FocusData = null;

                // 打開報告面板

                DespatchShowPanel showPanel = CanvasControl.Instance.ShowPanel<DespatchShowPanel>(
                    "UGuiPrefabs/DespatchShowPanel", null);

                if (showPanel != null)
                {
                    // Pet ids for the show come from the removed entry; the replacement's pets are
                    // not used here.
                    List<int> ids = unit.Pets.FindAll(x => x != 0);

                    showPanel.Refresh(ids, despatchType, () =>
                        {
                            // Reward handling runs only in the show panel's callback, so the
                            // reward panel appears after the despatch show.
                            if (inJson.HasField("reward"))
                            {
                                // 状态更新
                                RewardData reward = JsonHelper.JSONObjectToObject<RewardData>(inJson["reward"]);

                                // 如果奖励存在的情况下
                                if (reward != null)
                                {
                                    // 經驗獎勵

                                    // 检测是否存在伙伴经验加成
                                    List<int> info = reward.info.Find(x => x[0] == (int) E_OwnerKind.Exp);

                                    // The experience entry in reward.info is read as kind,
                                    // character id, amount. Each returned pet whose new total exp
                                    // minus its saved total equals the amount gets its own entry:
                                    // index 1 is filled if it is still 0, otherwise a copy with
                                    // that pet's id is added. With amount 50, pet A going 100 to
                                    // 150 fills the original and pet B going 200 to 250 adds a
                                    // copy; a pet going 100 to 130 is skipped.
                                    if (info != null && inJson.HasField("pets") && inJson["pets"].Count > 0)
                                    {
                                        JSONObject pets = inJson["pets"];
                                        for (int i = 0; i < pets.Count; i++)
                                        {
                                            // 获取当前经验池角色数据
                                            unitCharacter unit3 = ManagerSave.Player.FindCharacter(inJson["pets"][i]["character_id"].IntNum);
                                            // 获取结果角色经验池角色数据
                                            CharacterExpData petsData = JsonHelper.JSONObjectToObject<CharacterExpData>(inJson["pets"][i]);

                                            if (petsData != null)
                                            {
                                                // 比较经验池值的差值是否为经验奖励值
                                                if (petsData.NewTotalExp - unit3.TotalExp == info[2])
                                                {
                                                    // 检测并初始化经验记录列表
                                                    if (reward.characters_exp == null)
                                                        reward.characters_exp = new List<CharacterExpData>();

                                                    // 重新设定伙伴ID
                                                    if (info[1] == 0)
                                                    {
                                                        info[1] = petsData.character_id;
                                                    }
                                                    else
                                                    {
                                                        // 用来复制结构体
                                                        List<int> infoT = new List<int>(info);
                                                        // 调整伙伴ID
                                                        infoT[1] = petsData.character_id;
                                                        // 添加新的部分
                                                        reward.info.Add(infoT);
                                                    }

                                                    // 填入经验池剩余量
                                                    reward.characters_exp.Add(petsData);
                                                }
                                            }
                                        }

                                        // If no pet matched the amount, the experience entry is
                                        // dropped, so neither the reward panel nor UpdateReward
                                        // sees it.
                                        if (reward.characters_exp == null || reward.characters_exp.Count == 0)
                                        {
                                            // 如果经验池列表不存在或为空则清除默认奖励的经验部分
                                            reward.info.Remove(info);
                                        }
                                    }

                                    // The reward panel and UpdateReward run only when some entry
                                    // remains; the save update is logged under the Despatch action
                                    // with an empty event and label.
                                    if (reward != null && reward.info.Count > 0)
                                    {
                                        // 显示奖励畫面
                                        RewardPanel rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>(
                                        "UGuiPrefabs/RewardPanel", null);

                                        if (rewardPanel != null)
                                            rewardPanel.Refresh(reward);

                                        ManagerSave.Player.UpdateReward(reward, new LogParam
                                        {
                                            Event = string.Empty,
                                            Action = ELog.Despatch.ToString(),
                                            Label = string.Empty,
                                            Value = 0
                                        });
                                    }
                                }
                            }

                            // 回到大廳背景音樂
                            if (!AudioSingleton.Instance.IsSameBgm(InfoSP.MusicLogin))
                            {
                                AudioSingleton.Instance.PlayBGM(InfoSP.MusicLogin);
                            }

                            // Refresh comes last and passes no widget, so focus goes to the first
                            // slot in SortIndex order.
                            Refresh();
                        }
                    );
                }
                else
                    Refresh();
                    
            });
        }

        /// <summary>
        /// 关闭按钮点击
        /// </summary>
        public void OnButtonClosedClicked()
        {
            // 关闭音效
            UIAudioHelper.Play(eAudioType.Cancel);

            // 回到聊天背景音效
            AudioSingleton.Instance.PlayBGM(Obrivel.AudioSingleton.DefaultSymbol);

            ClosePanel();
        }

        /// <summary>
        /// 选择单位被点击
        /// </summary>
        /// <param name="inUnit"></param>
        public void OnSelectUnitClick(GeneralDespatchInfo inUnit)
        {
            // The select sound plays even when the click is then ignored.
            UIAudioHelper.Play(eAudioType.Select);

            // Clicking the focused widget again returns early, so the character list is rebuilt
            // only when focus moves.
            if (GeneralDespatchInfos == null || FocusData == inUnit)
                return;

            for (int i = 0; i < GeneralDespatchInfos.Count; i++)
            {
                GeneralDespatchInfos[i].Focus(GeneralDespatchInfos[i] == inUnit);
            }

            if (FocusData != null)
                FocusData.NewIconList();

            FocusData = inUnit;

            List<unitCharacter> characters = new List<unitCharacter>(ManagerSave.Player.Characters);

            List<int> unHintIds = new List<int>();

            List<int[]> fits = FocusData.DespatchData.Fits;

            // LockCharactors is rebuilt from every slot's Pets, zero placeholders included, and
            // the same ids are removed from the candidates, so any character assigned to a slot at
            // rebuild time is absent from the list.
            LockCharactors.Clear();

            foreach (unitDespatch despatchData in DespatchDataList)
            {
                LockCharactors.AddRange(despatchData.Pets);

                characters.RemoveAll(x => despatchData.Pets.Contains(x.DataID));
            }

            foreach (unitCharacter unit in characters)
            {
                bool isFit = false;
                // A character is hinted when any one fit rule matches; fit[0] is the E_FitType and
                // fit[1] the expected Mold, Feature or Property value. With fits holding only
                // Property 2, every remaining character whose Property is 2 is hinted, and a fit
                // of another type never matches.
                foreach (int[] fit in fits)
                {
                    // 分别对不同的属性类型进行判定
                    switch ((E_FitType)fit[0])
                    {
                        case E_FitType.Mold:
                            isFit = fit[1] == (int)unit.Mold;
                            break;
                        case E_FitType.Feature:
                            isFit = fit[1] == (int)unit.Feature;
                            break;
                        case E_FitType.Property:
                            isFit = fit[1] == (int)unit.Property;
                            break;
                    }


                    if (isFit)
                    {
                        unHintIds.Add(unit.DataID);
                        break;
                    }
                }
            }
            // The empty-list hint shows when the player has no characters or every one is assigned
            // to a slot.
            UIHelper.SetActive(this.TextNoCharactor, characters.Count == 0);

            CharacterListUi.Refresh(characters, new List<int>(), unHintIds);

            RefreshButtonState();
        }

        /// <summary>
        /// 角色ID被点击
        /// </summary>
        /// <param name="inIcon"></param>
        public void OnSelectCharactorClick(CharacterIcon inIcon)
        {
            // Picks are ignored for a slot whose Status is 1, and a character in any slot's Pets
            // at the last rebuild is refused with a notice.
            if (FocusData == null || FocusData.DespatchData.Status == 1)
                return;

            if(LockCharactors.Contains(inIcon.Character.DataID))
            {      
                string title = LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice");
                string message = LocalizeManager.Instance.GetMessage("DespatchPanel_CharactorDespatching");
                MessageBox.ShowMessage(title, message);

                return;
            }           

            // The slot widget decides how Pets change; the icon's selected mark is then read back
            // from Pets rather than flipped, so the two stay in step.
            FocusData.OnButtonCharactorClicked(inIcon.Character.DataID);

            CharacterIcon icon = CharacterListUi.Icons.Find(x => x.Character.DataID == inIcon.Character.DataID);

            icon.Selected = FocusData.DespatchData.Pets.Contains(inIcon.Character.DataID);

            // Same rule as RefreshButtonState: Start stays disabled while the first pet slot is 0.
            UIHelper.SetInteractable(StartDespatchButton, !(FocusData.DespatchData.Pets[0] == 0));
        }

        /// <summary>
        /// 完成派遣点击
        /// </summary>
        public void OnButtonFinishDespatchClicked()
        {
            if (FocusData == null)
                return;

            UIAudioHelper.Play(eAudioType.Enter);
            
            unitDespatch unit = FocusData.DespatchData;
            // Repeats the conditions that enable Finish, so reporting needs a non-idle slot whose
            // FinshTime has passed.
            if (unit.Status == 0 || DateTimeHelper.DateTimeNow.Subtract(unit.FinshTime).TotalSeconds <= 0)
                return;

            // 隊員派遣 背景音樂為均衡音樂, 需修正為任務結束音樂
            if (!AudioSingleton.Instance.IsSameBgm(InfoSP.MusicMissionEnd))
            {
                AudioSingleton.Instance.PlayBGM(InfoSP.MusicMissionEnd);
            }
            
            Report(unit.DataID);
        }

        /// <summary>
        /// 开始派遣点击
        /// </summary>
        public void OnButtonStartDespatchClicked()
        {
            if (FocusData == null)
                return;

            // 隊員派遣 背景音樂為均衡音樂, 需修正為任務發布音樂
            if (!AudioSingleton.Instance.IsSameBgm(InfoSP.MusicMissionStart))
            {
                AudioSingleton.Instance.PlayBGM(InfoSP.MusicMissionStart);
            }
            
            // Sends Pets as they stand after the player's picks; mission-start music is set before
            // the request, and the show panel's callback restores lobby music.
            Setting(FocusData.DespatchData.DataID, FocusData.DespatchData.Pets);
        }
    }
}
