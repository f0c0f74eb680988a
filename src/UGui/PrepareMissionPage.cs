/*
 * Fills the pre-battle screen for the battle and difficulty held in
 * ManagerTempInfo.Temp.NewBattleCache, and routes the screen's buttons. Refresh reads that cache,
 * looks up the battle data and sets name, description, win conditions, stars, cost, background and
 * the team level against the advised level. The fight button runs a chain of callbacks: readiness
 * check, item confirmation, item upload, then the friend panel, whose callback sends the
 * battle-begin request. mCurrentBattleID and IsRefreshReinforcement are set in Refresh and read
 * later by the fight path, so Refresh must run before it. OnHideClick clears the cache and goes
 * back to the battle menu or event panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Obrivel;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui {
    public class PrepareMissionPage : MonoBehaviour {
        public Text LevelNameText;
        public Text LevelDescriptionText;
        public Text LevelCost;
        public Text LevelBiscuitText;
        public PrepareItemGrid ItemUI;
        public BattleConditionText ConditionUI;
        public EnumIcon[] StarList;
        public MissionDifficultImage DifficultUI;
        public Image BackgroundImage;
        public CharacterIcon FriendIcon;
        public Sprite DefaultBgSprite;
        public BattleCostUI CostUi;
        public GameObject BackObject;
        public GameObject WinTextA;
        public GameObject WinTextB;
        public GameObject WinTextC;
        public GameObject WinTextD;
        public Text WinText;
        public Outline WinOutline;
        public Transform WinConditionTran;
        public Transform DifficultTran;
        public ImageUVAnimation DifficultAnim;
        public GameObject UsingItemObject;
        public GameObject ItemButton;
        public GameObject FriendButton;
        public GameObject FightButton;
        public Image FrontMask;
        public BattleTeamInfo TeamInfo;
        public Button[] ButtonEditTeam;
        /// <summary>
        /// Saved by Refresh and read by BattleStart to choose the scene to load.
        /// </summary>
        private int mCurrentBattleID;
        public Text MyScoreText;
        public Text EnemyScoreText;
        public Image HawkEyesImage;
        public EnumColor StageLevelTitle;
        public EnumColor NowLevelTitle;
        public EnumColor StageLevel;
        public EnumColor NowLevel;
        public GameObject SfxFight;
        /// <summary>
        /// True after Refresh; the fight path passes it to the friend panel and clears it, so that
        /// panel is asked to reload its list only on the first open after a Refresh.
        /// </summary>
        private bool IsRefreshReinforcement;

        /// <summary>
        /// Key of the character sprite loaded into HawkEyesImage on every Refresh.
        /// </summary>
        public string HawkEyesID = "80007";

        /// <summary>
        /// Stops with an error log before touching any UI when the chosen difficulty is not
        /// enabled, so the battle menu panel stays visible in that case.
        /// </summary>
        public void Refresh() {
            int battleID = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            eBattleDifficulty difficulty = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            unitBattle battle = ManagerData.GameData.GetNewBattleData(battleID);
            unitBattleInfo info = battle.GetLevelInfo(difficulty);
            if (!info.Enable) {
                Debug.LogError("PrepareMissionPage refresh failed by given ID: " + battleID.ToString());
                return;
            }

            CanvasControl.Instance.HidePanel<BattleMenuNewPanel>(null);
            UpdateDifficult(info);
            UpdatePrepareItem();
            UpdateTeamInfo();
            UpdateLevelInfo(info);
            IsRefreshReinforcement = true;
            mCurrentBattleID = battleID;

            if (string.IsNullOrEmpty(info.Description)) {
                UIHelper.SetText(LevelDescriptionText, LocalizeManager.Instance.GetMessage("BattlePreparePanel_HawkNoHint"));
            } else {
                UIHelper.SetText(LevelDescriptionText, info.Description);
            }

            UpdateLevelName(battle.BattleKind, battle.Name);
            UpdateBattleCondition(info.Stars);
            if (CostUi != null) {
                CostUi.Refresh(info);
            }
            UpdateStar(battleID, difficulty);
            // Skips the reload when the current sprite already has this name.
            if (!IsSameBackground(info.Background)) {
                SetBackground(info.Background);
            }

            ManagerBundle.GameBundle.GetSpriteAsync(HawkEyesID, E_BundleKind.Characters, HawkEyesImage, true);

            // While the EditTeam tutorial is unfinished every edit-team button is made
            // non-interactive and the one at index 4 is also hidden; once it is finished this
            // block changes nothing.
            bool editTeamFinished = Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam);
            if (!editTeamFinished) {
                for (int i = 0; i < ButtonEditTeam.Length; i++) {
                    UIHelper.SetInteractable(ButtonEditTeam[i], editTeamFinished);
                    if (i == 4) {
                        UIHelper.SetActive(ButtonEditTeam[i], editTeamFinished);
                    }
                }
            }
        }

        /// <summary>
        /// Each step of the chain ends quietly when its callback reports false, so a refused item
        /// notice or failed item upload leaves the player on this page.
        /// </summary>
        public void OnFightingClick() {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            if (!BattlePrepareHelper.IsReadyForBattle(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty)) {
                return;
            }

            BattlePrepareHelper.NoticeNoUsingItem(ret => {
                if (!ret) {
                    return;
                }
                BattlePrepareHelper.SendUsingItemsToServer(work => {
                    if (!work) {
                        return;
                    }
                    PrepareFriendPanel panel = CanvasControl.Instance.ShowPanel<PrepareFriendPanel>("UGuiPrefabs/PrepareFriendPanel", null);
                    if (panel != null) {
                        // The friend panel is handed the battle-begin send as its callback, so the
                        // request leaves only after a friend choice there.
                        panel.Refresh(IsRefreshReinforcement, () => BattlePrepareHelper.SendNewBattleBeginToServer());
                        IsRefreshReinforcement = false;
                    }
                    // With no friends saved locally the friend list is fetched; its result is
                    // ignored here.
                    if (ManagerSave.Player.PlayerFriendsAmount == 0) {
                        ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.MyFriend, _value => { });
                    }
                });
            });
        }

        /// <summary>
        /// Opens the item panel and passes it the BattlePreparePanel's ShowPage.
        /// </summary>
        public void OnItemClick() {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            PrepareItemPanel panel = CanvasControl.Instance.ShowPanel<PrepareItemPanel>("UGuiPrefabs/PrepareItemPanel", null);
            BattlePreparePanel preparePanel = CanvasControl.Instance.FindPanel<BattlePreparePanel>();
            if (panel != null) {
                panel.Refresh(preparePanel.ShowPage);
            }
        }

        /// <summary>
        /// Always asks the friend panel to reload and clears the flag, so a later fight click does
        /// not reload it again.
        /// </summary>
        public void OnFriendClick() {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            PrepareFriendPanel panel = CanvasControl.Instance.ShowPanel<PrepareFriendPanel>("UGuiPrefabs/PrepareFriendPanel", null);
            BattlePreparePanel preparePanel = CanvasControl.Instance.FindPanel<BattlePreparePanel>();
            if (panel != null) {
                panel.Refresh(true, preparePanel.ShowPage);
                IsRefreshReinforcement = false;
            }
        }

        /// <summary>
        /// Does nothing when character info may not be shown yet, and shows the lock message when
        /// team editing is locked.
        /// </summary>
        public void OnEditorTeamClick(int inIdx) {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            if (!TutorialManager.CanShowCharacterInfo()) {
                return;
            }
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.EditorTeam)) {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            CharacterInfoPanel panel = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>("UGuiPrefabs/CharacterInfoPanel", null);
            if (panel != null) {
                panel.Refresh(eEditorTeamMode.Normal);
                panel.SetDefaultPage(0);
            }
            StartCoroutine(LateSetTeamFocus(inIdx));
        }

        /// <summary>
        /// Waiting until the end of the frame lets the newly shown panel finish its Refresh and
        /// default page before the focus is set; the panel is looked up again in case it was closed
        /// meanwhile.
        /// </summary>
        private IEnumerator LateSetTeamFocus(int inIdx) {
            yield return new WaitForEndOfFrame();
            CharacterInfoPanel panelTeam = CanvasControl.Instance.FindPanel<CharacterInfoPanel>();
            if (panelTeam != null) {
                panelTeam.SetTeamFocus(inIdx);
            }
        }

        /// <summary>
        /// Applies the suggested items for the current battle and difficulty, then redraws the item
        /// grid.
        /// </summary>
        public void OnAdviceClick() {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            BattlePrepareHelper.SetAdviceUsingItem(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty, () => {
                UpdatePrepareItem();
            });
        }

        /// <summary>
        /// Resets the team index before reading it, then adds event, battle, team and friend IDs to
        /// the cached request.
        /// </summary>
        private void SendFightRequestToServer() {
            ManagerSave.Player.ReSetTeamIndex();
            JSONObject request = ManagerTempInfo.Temp.NewBattleCache.GetCache();
            request.AddField("eventid", ManagerTempInfo.Temp.NewBattleCache.EventID);
            request.AddField("battleid", ManagerTempInfo.Temp.NewBattleCache.BattleID);
            request.AddField("teamidx", ManagerSave.Player.TeamIndex);
            request.AddField("friendid", ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID);

            // On an error the check handles the message and nothing below runs; server time,
            // biscuit time, biscuit count and ticket are updated only for fields present in the
            // reply.
            ManagerConnect.Battle.BattleBegin(request, _callback => {
                string errorMessage = LocalizeManager.Instance.GetMessage("Connect_FightError");
                if (!ManagerInfo.ServerCallbackCheck(errorMessage, _callback, null)) {
                    return;
                }

                Util.FrameworkManager.Instance.SendMessage("BattleBegin");

                if (_callback.HasField("server_time")) {
                    ManagerMain.GameMain.ServerTime = Util.DateTimeHelper.GetDateTime(_callback.GetStrValue(new string[] { "server_time" }));
                    Util.DateTimeHelper.ServerTime = ManagerMain.GameMain.ServerTime;
                }
                if (_callback.HasField("biscuit_time")) {
                    ManagerMain.GameMain.BiscuitTime = Util.DateTimeHelper.GetDateTime(_callback.GetStrValue(new string[] { "biscuit_time" }));
                }
                if (_callback.HasField("biscuit")) {
                    ManagerSave.Player.PlayerBiscuit = _callback["biscuit"].IntNum;
                }
                if (_callback.HasField("ticket")) {
                    TicketData ticket = JsonUtility.FromJson<TicketData>(_callback["ticket"].ToString());
                    ManagerSave.Player.UpdateTicket(ticket);
                }

                // The friend used for this battle is removed from the reinforcement list after a
                // successful start.
                string friendID = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID;
                if (!string.IsNullOrEmpty(friendID)) {
                    ManagerSave.Player.RemoveReinforcementFriend(friendID);
                }

                // The reply is stored in the battle cache before BattleStart changes the scene.
                ManagerTempInfo.Temp.NewBattleCache.BattleBeginCache(_callback);
                BattleStart();
            });
        }

        /// <summary>
        /// Hides the dock and inspect panels, logs the battle and loads the battle scene with the
        /// scenery of the saved battle at the cached difficulty.
        /// </summary>
        private void BattleStart() {
            Singleton<AudioSingleton>.Instance.Play(SfxFight, 0f, 1f);
            CanvasControl.Instance.HidePanel<DockPanel>(null);
            CanvasControl.Instance.HidePanel<InspectPanel>(null);
            BattlePrepareHelper.GALogBattle();
            int battleID = mCurrentBattleID;
            unitBattleInfo info = ManagerData.GameData.GetNewBattleInfo(battleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty);
            ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, info.SceneryID);
        }

        /// <summary>
        /// In the event scene, puts back the controller collider, event input depth and fail talk
        /// before leaving the prepare screen.
        /// </summary>
        public void OnHideClick() {
            if (Util.SceneHelper.CheckScene(E_Scene.MainEvent)) {
                GameObject controller = GameObject.Find("_controller");
                if (controller != null) {
                    BoxCollider box = controller.GetComponent<BoxCollider>();
                    if (box != null) {
                        box.enabled = true;
                    }
                }
                GameObject eventInput = GameObject.Find("EventInput");
                if (eventInput != null) {
                    UIPanel inputPanel = eventInput.GetComponent<UIPanel>();
                    if (inputPanel != null) {
                        inputPanel.depth = 3;
                    }
                }
                GameObject eventManagerObject = GameObject.Find("EventManager");
                if (eventManagerObject != null) {
                    EventManager eventManager = eventManagerObject.GetComponent<EventManager>();
                    if (eventManager != null) {
                        eventManager.DoExecFailTalk();
                    }
                }
            }

            ManagerTempInfo.Temp.NewBattleCache.Clear();
            CanvasControl.Instance.HidePanel<BattlePreparePanel>(null);

            // Only a menu or event panel that already exists is shown again; other battle kinds
            // show nothing.
            int battleID = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            unitBattle battle = ManagerData.GameData.GetNewBattleData(battleID);
            switch (battle.BattleKind) {
                case E_BattleKind.Battle:
                    BattleMenuNewPanel menuPanel = CanvasControl.Instance.FindPanel<BattleMenuNewPanel>();
                    if (menuPanel != null) {
                        CanvasControl.Instance.ShowPanel<BattleMenuNewPanel>("UGuiPrefabs/BattleMenuNewPanel", null);
                    }
                    break;
                case E_BattleKind.Activity:
                    BaseEventPanel eventPanel = CanvasControl.Instance.FindPanel<BaseEventPanel>();
                    if (eventPanel != null) {
                        CanvasControl.Instance.ShowPanel<BaseEventPanel>("UGuiPrefabs/BaseEventPanel", null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows only the name; the kind is not used.
        /// </summary>
        private void UpdateLevelName(E_BattleKind eType, string inName) {
            UIHelper.SetText(LevelNameText, string.Format("{0}", inName));
        }

        private void UpdateBattleCondition(List<StarCondition> inStar) {
            if (ConditionUI != null) {
                ConditionUI.Refresh(inStar);
            }
        }

        /// <summary>
        /// A star shows 0 when unearned or when no star data exists, else 1 plus the difficulty's
        /// value, e.g. difficulty value 2 gives 3. BattleStar must have at least as many entries as
        /// StarList.
        /// </summary>
        private void UpdateStar(int inID, eBattleDifficulty inDifficlty) {
            BattleFlag flag = ManagerSave.Flags.GetBattleFlag(inID, inDifficlty);
            for (int i = 0; i < StarList.Length; i++) {
                int value = flag.BattleStar != null ? (flag.BattleStar[i] ? 1 + (int)inDifficlty : 0) : 0;
                UIHelper.SetEnum(StarList[i], value);
            }
        }

        private void UpdateDifficult(unitBattleInfo inData) {
            if (DifficultUI != null) {
                DifficultUI.Refresh(inData);
            }
        }

        /// <summary>
        /// A missing image counts as the same so SetBackground is never reached without one; an
        /// image with no sprite always needs loading.
        /// </summary>
        private bool IsSameBackground(string inBg) {
            if (BackgroundImage == null) {
                return true;
            }
            if (BackgroundImage.sprite == null) {
                return false;
            }
            return BackgroundImage.sprite.name.Equals(inBg);
        }

        /// <summary>
        /// An empty name falls back to DefaultBgSprite; otherwise the sprite is loaded from the
        /// Chapters bundle into BackgroundImage.
        /// </summary>
        private void SetBackground(string inBg) {
            if (!string.IsNullOrEmpty(inBg)) {
                ManagerBundle.GameBundle.GetSpriteAsync(inBg, E_BundleKind.Chapters, BackgroundImage, false);
            } else {
                BackgroundImage.sprite = DefaultBgSprite;
            }
        }

        private void UpdatePrepareItem() {
            if (ItemUI != null) {
                ItemUI.RefreshPlayerUsingItem();
            }
        }

        /// <summary>
        /// A friend ItsID of 0 means no helper, so the icon is refreshed with null.
        /// </summary>
        private void UpdateFriendIcon() {
            if (FriendIcon == null) {
                UIHelper.SetActive(FriendIcon, false);
                return;
            }

            FriendIcon.Refresh(ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID == 0 ? null : ManagerTempInfo.Temp.NewBattleCache.FriendCache.HelperCharacter);
        }

        /// <summary>
        /// Hides the difficulty UV animation, jumps the difficulty block to a fixed off position,
        /// waits 1 s, slides it back to where it was over 1 s, then turns the animation on again.
        /// </summary>
        private IEnumerator ProcessDifficultTween() {
            float duration = 1f;
            DifficultAnim.Reset();
            UIHelper.SetEnable(DifficultAnim, false);
            Vector3 origDifficultPos = DifficultTran.localPosition;
            DifficultTran.localPosition = new Vector3(2147f, 294f);
            yield return new WaitForSeconds(1f);
            DifficultTran.DOLocalMove(origDifficultPos, duration, false).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(duration);
            UIHelper.SetEnable(DifficultAnim, true);
        }

        public void UpdateTeamInfo() {
            if (TeamInfo != null) {
                TeamInfo.Refresh();
            }
        }

        /// <summary>
        /// The advised level comes from the data when positive, otherwise from the enemy average;
        /// e.g. advised 30 and team 22 give a difference of 8, which maps to level 1.
        /// </summary>
        private void UpdateLevelInfo(unitBattleInfo data) {
            int playerLevel = GetPlayerAvarageLevel();
            int adviceLevel = data.AdviceLevel > 0 ? data.AdviceLevel : GetEnemyAvarageLevel(data.Waves);
            int levelDiff = adviceLevel - playerLevel;
            int difficultyLevel = GetDifficultyLevel(levelDiff);
            UIHelper.SetText(MyScoreText, string.Format(LocalizeManager.Instance.GetMessage("BattlePreparePanel_NowLv"), playerLevel.ToString()));
            UIHelper.SetText(EnemyScoreText, string.Format(LocalizeManager.Instance.GetMessage("BattlePreparePanel_SuggestLv"), adviceLevel.ToString()));
            UIHelper.SetEnum(NowLevelTitle, difficultyLevel);
            UIHelper.SetEnum(NowLevel, difficultyLevel);
        }

        /// <summary>
        /// Maps advised minus team level to 0 to 4: above 10 gives 0, 6 to 10 gives 1, 0 to 5 gives
        /// 2, -5 to -1 gives 3, and -6 or lower gives 4.
        /// </summary>
        public static int GetDifficultyLevel(int inLvDiff) {
            int level;
            if (inLvDiff > 10) {
                level = 0;
            } else if (inLvDiff > 5) {
                level = 1;
            } else if (inLvDiff > -1) {
                level = 2;
            } else if (inLvDiff > -6) {
                level = 3;
            } else {
                level = 4;
            }
            return level;
        }

        /// <summary>
        /// Slot ID 0 and characters not found are skipped, and a chosen friend counts as one more
        /// member; with no members the count becomes 1 so the result is 0. Integer division
        /// truncates, e.g. 10, 11, 12 plus friend 16 gives 49 / 4 = 12.
        /// </summary>
        public static int GetPlayerAvarageLevel() {
            int totalLevel = 0;
            int count = 0;
            List<int> members = ManagerSave.Player.PlayerTeams.CurrentTeam.members;
            for (int i = 0; i < members.Count; i++) {
                unitCharacter character = members[i] != 0 ? ManagerSave.Player.FindCharacter(members[i]) : null;
                if (character == null) {
                    continue;
                }
                totalLevel += character.Level;
                count++;
            }
            if (ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID != 0) {
                totalLevel += ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsLevel;
                count++;
            }
            if (count == 0) {
                count = 1;
            }
            return totalLevel / count;
        }

        /// <summary>
        /// Pools enemies of all waves and skips those with ID 0 or below; with none it returns 0,
        /// and the division truncates like the player average.
        /// </summary>
        public static int GetEnemyAvarageLevel(List<unitWave> waveList) {
            int totalLevel = 0;
            int count = 0;
            for (int i = 0; i < waveList.Count; i++) {
                List<baseEnemy> enemies = waveList[i].Enemys;
                for (int j = 0; j < enemies.Count; j++) {
                    if (enemies[j].ID > 0) {
                        totalLevel += enemies[j].Level;
                        count++;
                    }
                }
            }
            if (count == 0) {
                count = 1;
            }
            return totalLevel / count;
        }
    }
}
