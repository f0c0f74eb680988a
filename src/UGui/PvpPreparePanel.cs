/*
 * Runs the PvP preparation screen. On open it makes sure a PvP team exists, copying the player's
 * main team and saving it to the server on first play, then fetches PvpInfo. From that it fills
 * the team, opponent list, streak text, refresh cost and timer, ticket and season info, and only
 * then reveals the panel through a talk, the season opening or a fade. PvpInfo is shared state
 * that every Update method reads, so those methods must run after the info request succeeds. A
 * challenge checks tickets, starts the match on the server, caches the battle setup and changes
 * scene. A failed request shows a message and closes the panel.
 */
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui {

    public class PvpPreparePanel : BaseUiPanel {

        /// <summary>
        /// Prefab path in the same form as the paths passed to ShowPanel elsewhere.
        /// </summary>
        public const string Name = "UGuiPrefabs/PvpPreparePanel";
        public const string ParamRefreshTime = "PvpRefreshOpponentTime";
        /// <summary>
        /// Game parameter key for the crystal cost of an early opponent refresh, read with a
        /// fallback of 10.
        /// </summary>
        public const string ParamRefreshCost = "PvpRefreshOpponentCost";

        /// <summary>
        /// Message key for a format string that receives the current win streak.
        /// </summary>
        public const string MessageWinStreak = "PvpPreparePanel_WinStreak";
        public const string MessageEndSeason = "PvpPreparePanel_EndSeason";

        /// <summary>
        /// Item id used both to refresh the ticket display and for the not-enough-tickets message.
        /// </summary>
        public const int PvpTicketId = 10000;
        
        /// <summary>
        /// Copied into the announcement data by OnRankRewardClicked.
        /// </summary>
        public string RewardLink = "PvpAnnounce_Link";
        public string RewardTitle = "PvpAnnounce_Title";
        public string RewardDesc = "PvpAnnounce_Desc";

        public PvpOpening Opening;
        public GameObject OpeningRoot;
        public GameObject PanelRoot;
        public GameObject SfxFight;
        public BattleTeamUI BattleTeam;
        public Image BackgroundImage;
        public Text Description;
        public PvpOpponentList OpponentList;

        public TicketUI Ticket;

        public TimerUI RefreshTimer;
        public Text FreeText;
        public Text CostText;
        public Image CostImage;

        public CountNumberUI RankNumber;
        public TimerUI SeasonTime;
        public RankPositionUI RankUI;

        /// <summary>
        /// Forces the first-play path (team copy, save and talk) even when a PvP team exists.
        /// </summary>
        public bool DebugFirstTime = false;
        /// <summary>
        /// Forces the new-season opening animation.
        /// </summary>
        public bool DebugBegining = false;
        /// <summary>
        /// Opponent for the next battle: set by OnChallengeClicked and changed in place by
        /// CreateMirrorOpponent.
        /// </summary>
        public PvpOpponent PvpOpponent;

        /// <summary>
        /// Set only by CheckPvpInfo; all Update methods and the click handlers read it.
        /// </summary>
        protected ResponsePvpInfo PvpInfo;
        
        private bool IsFirstTimePlay = false;
        

        /// <summary>
        /// Both roots are hidden first, so nothing shows until one of the reveal paths reaches
        /// AfterTalk.
        /// </summary>
        public override void BeforeOpen()
        {
            UIHelper.SetActive(PanelRoot, false);
            UIHelper.SetActive(OpeningRoot, false);

            TeamsData teams = ManagerSave.Player.PvpTeams;
            // An empty current PvP team marks the first play.
            IsFirstTimePlay = teams.CurrentTeam.IsEmpty || DebugFirstTime;
            if (IsFirstTimePlay)
            {
                // The main team is copied into the PvP teams before saving; only a successful save
                // goes on to fetch PvP info.
                teams.SetValue(ManagerSave.Player.PlayerTeams);
                ManagerConnect.PvpConnect.RequestSavePvpTeam(teams, (ret, response) =>
                {
                    if(ret == false)
                    {
                        OnReceiveError();
                        return;
                    }

                    CheckPvpInfo();
                }, true);
            }
            else
            {
                CheckPvpInfo();
            }
        }

        private void CheckPvpInfo()
        {
            // A failed info request is treated as a finished season, so the player sees the
            // season-end message and the panel closes.
            ManagerConnect.PvpConnect.RequestPvpInfo((ret, inResponse)=> {
                if (ret == false)
                {
                    OnSeasonEnd();
                    return;
                }
                PvpInfo = inResponse;
                Refresh();
            });
        }

        /// <summary>
        /// ProcessOpenPanel runs last so the panel is revealed only after all of its contents are
        /// filled from PvpInfo.
        /// </summary>
        private void Refresh()
        {
            RefreshTeamUI();
            UpdateOpponentUI();

            // The streak text shows only above one win: a streak of 3 formats the message with 3,
            // while 0 or 1 leaves the text empty.
            UIHelper.SetText(Description, PvpInfo.Score.streak > 1 ? string.Format(LocalizeManager.Instance.GetMessage(MessageWinStreak), PvpInfo.Score.streak) : string.Empty);

            UpdateRefreshOpponent();

            UpdateTicket();

            UpdateSeasonInfo();
            ProcessOpenPanel();
        }

        /// <summary>
        /// On first play a talk runs and then goes straight to AfterTalk, skipping the season
        /// opening and the fade. If the talk panel cannot be shown, control falls through to the
        /// season check.
        /// </summary>
        private void ProcessOpenPanel()
        {
            if (IsFirstTimePlay)
            {
                TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
                if (panel != null)
                {
                    panel.Play(777, AfterTalk);
                    return;
                }
            }

            if (PvpInfo.IsNewSeason || DebugBegining)
            {
                FullScreenPanel panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
                if (panel != null)
                {
                    // After a 0.5 second full-screen transition the opening root is shown, and the
                    // end of the opening chains into the normal fade-in.
                    panel.Play(0.5f, () =>
                    {
                        UIHelper.SetActive(OpeningRoot, true);
                        Opening.Play(ExecuteFadeIn);
                    });
                }
            }
            else
            {
                ExecuteFadeIn();
            }
        }

        /// <summary>
        /// A 0.3 second full-screen transition followed by AfterTalk, which shows the panel.
        /// </summary>
        private void ExecuteFadeIn()
        {
            FullScreenPanel panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            if (panel != null)
            {
                panel.Play(0.3f, AfterTalk);
            }

        }

        /// <summary>
        /// Final step of every reveal path: shows the main panel and hides the opening.
        /// </summary>
        private void AfterTalk()
        {
            UIHelper.SetActive(PanelRoot, true);
            UIHelper.SetActive(OpeningRoot, false);
            
        }

        /// <summary>
        /// Empty, so the back button does nothing here; closing goes through OnPanelClose.
        /// </summary>
        public override void OnBackButtonClicked()
        {

        }

        public void OnPanelClose()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            // Clears the last-game-was-PvP flag before the panel closes.
            ManagerTempInfo.Temp.NewBattleCache.IsLastGamePvp = false;
            ClosePanel();
        }

        public void RefreshTeamUI()
        {
            BattleTeam.Refresh(ManagerSave.Player.PvpTeams.CurrentTeam);
        }

        public void OnEditorTeamClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CharacterInfoPanel panel = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>("UGuiPrefabs/CharacterInfoPanel");
            if (panel != null)
            {
                panel.Refresh(eEditorTeamMode.PvP);
                panel.SetDefaultPage((int)ECharacterInfoPage.TeamUp);
            }
        }

        /// <summary>
        /// Same as the overload above, but it also focuses team slot inIdx once the editor is up.
        /// </summary>
        public void OnEditorTeamClicked(int inIdx)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CharacterInfoPanel panel = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>("UGuiPrefabs/CharacterInfoPanel");
            if (panel != null)
            {
                panel.Refresh(eEditorTeamMode.PvP);
                panel.SetDefaultPage((int)ECharacterInfoPage.TeamUp);
            }
            StartCoroutine(LateSetTeamFocus(inIdx));
        }

        /// <summary>
        /// Waits until the end of the frame, then looks the panel up again, so the focus is set
        /// after it has been shown and refreshed. If the panel is gone by then, nothing happens.
        /// </summary>
        private IEnumerator LateSetTeamFocus(int inIdx)
        {
            yield return new WaitForEndOfFrame();
            CharacterInfoPanel panel = CanvasControl.Instance.FindPanel<CharacterInfoPanel>();
            if (panel != null)
            {
                panel.SetTeamFocus(inIdx);
            }
        }

        /// <summary>
        /// Battles against the player's own team: no ticket check and no start request to the
        /// server, straight to the battle scene.
        /// </summary>
        public void OnAttackSelfClicked()
        {
            CreateMirrorOpponent();
            StartPvp();
        }

        /// <summary>
        /// Without enough tickets only the message is shown, and its callback does nothing.
        /// </summary>
        public void OnChallengeClicked(PvpOpponentUnit inOpponent)
        {
            if (Ticket.IsTicketEnougth() == false)
            {
                MessageBoxHelper.ShowTicketNotEnougth(PvpTicketId, ret=> 
                {
                    
                });
                return;
            }
            // The opponent is stored first because SendPvpStartToServer and its callback read the
            // field.
            this.PvpOpponent = inOpponent.Opponent;
            SendPvpStartToServer();
            
        }

        public void OnRefreshOpponentClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Once the cooldown time has passed the refresh is free. Before that, the player must
            // confirm paying the crystal cost, and only a confirmed request is sent as paid.
            System.DateTime date = PvpInfo.OpponentListCd;
            if (Util.DateTimeHelper.DateTimeNow >= date)
            {
                SendRefreshOpponentToServer(true);
            }
            else
            {
                MessageBoxHelper.ShowCrystalConfirm(
                    "PvpPreparePanel_RefreshOpponent",
                    "PvpPreparePanel_NoCrystal",
                    ManagerData.GameData.GetParameterInt(ParamRefreshCost, 10), 
                    ret =>
                {
                    if (ret) SendRefreshOpponentToServer(false);
                });
            }
        }

        public void OnRankRewardClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            AnnounceTableData data = new AnnounceTableData();
            data.AnnouncData = RewardLink;
            data.AnnounceTitle = RewardTitle;
            data.AnnounceDesc = RewardDesc;
            data.AnnounceType = 1;
            

            AnnounceDetailPanel panel = CanvasControl.Instance.ShowPanel<AnnounceDetailPanel>("UGuiPrefabs/AnnounceDetailPanel");

            if (panel != null)
            {
                panel.OnRefresh(data);
            }
        }

        public void OnRankBoardClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            PvpRankboardPanel panel = CanvasControl.Instance.ShowPanel<PvpRankboardPanel>(PvpRankboardPanel.Name);
            if (panel != null)
            {
                // Passes the player's rank from the current PvpInfo.
                panel.Refresh(this.PvpInfo.rank);
            }
        }

        /// <summary>
        /// On success the list and the refresh cost and timer are redrawn from PvpInfo; the
        /// response itself is not read here.
        /// </summary>
        private void SendRefreshOpponentToServer(bool bFree)
        {
            ManagerConnect.PvpConnect.RequestRefreshOpponent(bFree, (ret, callback)=>
            {
                if (ret == false)
                {
                    OnReceiveError();
                    return;
                }

                UpdateOpponentUI();
                UpdateRefreshOpponent();
            });
        }

        private void SendPvpStartToServer()
        {
            ManagerConnect.PvpConnect.RequestStartPvp(PvpOpponent, (ret, callback)=>
            {
                if (ret == false)
                {
                    OnReceiveError();
                    return;
                }
                // The opponent is cached before the begin data from the server response, and the
                // scene change comes last so the battle finds both.
                ManagerTempInfo.Temp.NewBattleCache.SetupPvp(PvpOpponent);
                ManagerTempInfo.Temp.NewBattleCache.BattleBeginCache(callback.connectResult);
                StartPvp();
            });
        }

        /// <summary>
        /// Starts in the paid state, showing the cost and hiding the free text. When the countdown
        /// to OpponentListCd ends, OnRefreshTimesUp switches to the free display, matching the
        /// check in OnRefreshOpponentClicked.
        /// </summary>
        private void UpdateRefreshOpponent()
        {
            int cost = ManagerData.GameData.GetParameterInt(ParamRefreshCost, 10);
            UIHelper.SetText(CostText, cost.ToString());
            UIHelper.SetActive(CostImage, true);
            UIHelper.SetActive(FreeText, false);

            System.DateTime date = PvpInfo.OpponentListCd;
            RefreshTimer.SetCountdownDateTime(date, OnRefreshTimesUp);
        }

        private void UpdateTicket()
        {
            if (Ticket != null)
            {
                Ticket.Refresh(PvpTicketId, 0);
            }
        }

        /// <summary>
        /// Free state: cost text cleared, cost icon hidden, free label shown.
        /// </summary>
        private void OnRefreshTimesUp()
        {
            UIHelper.SetText(CostText, string.Empty);
            UIHelper.SetActive(CostImage, false);
            UIHelper.SetActive(FreeText, true);
        }

        private void UpdateOpponentUI()
        {
            OpponentList.Refresh(PvpInfo.OpponentList);
        }

        /// <summary>
        /// Asks for a free refresh only when PvpInfo reports no opponents.
        /// </summary>
        private void AutoRefreshOpponent()
        {
            if(PvpInfo.IsNoOpponent())
            {
                SendRefreshOpponentToServer(true);
            }
        }

        private void UpdateSeasonInfo()
        {
            if (RankNumber != null)
            {
                // RankNumber shows the season score, not the rank position.
                RankNumber.SetNumber(PvpInfo.Score.score);
            }
            if(SeasonTime != null)
            {
                // close_time is in milliseconds; when the countdown runs out the season-end
                // message closes the panel.
                SeasonTime.SetCountdownDateTime(Util.DateTimeHelper.MsToDateTime(PvpInfo.close_time), OnSeasonEnd);
            }
            if(RankUI != null)
            {
                RankUI.Refresh(PvpInfo.rank);
            }
        }

        /// <summary>
        /// Used both when the season countdown ends and when the info request fails; confirming
        /// closes the panel.
        /// </summary>
        private void OnSeasonEnd()
        {
            MessageBox.ShowMessage(
                LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
                LocalizeManager.Instance.GetMessage(MessageEndSeason),
                ()=> {ClosePanel(); });
        }

        /// <summary>
        /// Generic server error shown for failed save, refresh or start requests; confirming closes
        /// the panel.
        /// </summary>
        private void OnReceiveError()
        {
            MessageBox.ShowMessage(
                LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
                LocalizeManager.Instance.GetMessage("Server_2021"),
                ()=> {
                    ClosePanel();
                });
        }

        /// <summary>
        /// Builds the opponent from the main team, not the PvP team, and skips zero member ids:
        /// members [12, 0, 7] give two avatar settings. It writes into the shared PvpOpponent
        /// field, flags it as a friendship game and caches it for the battle.
        /// </summary>
        private void CreateMirrorOpponent()
        {
            BattleTeamData teams = ManagerSave.Player.PlayerTeams.CurrentTeam;
            List<AvatarSetting> settings = new List<AvatarSetting>();
            for(int i=0; i < teams.members.Count; ++i)
            {
                if (teams.members[i] == 0) continue;
                AvatarSetting setting = new AvatarSetting();
                unitCharacter unitCharacter = ManagerSave.Player.FindCharacter(teams.members[i]);
                setting.Set(unitCharacter);
                settings.Add(setting);
            }
            PvpOpponent.AvatarSetting = settings;
            PvpOpponent.EnemyLeaderIdx = ManagerSave.Player.PlayerTeams.CurrentTeam.Leader;
            PvpOpponent.IsFriendshipGame = true;

            ManagerTempInfo.Temp.NewBattleCache.SetupPvp(PvpOpponent);
        }

        /// <summary>
        /// Plays the fight sound, hides the dock and inspect panels and logs the event, then
        /// changes to the battle scene.
        /// </summary>
        private void StartPvp()
        {
            AudioSingleton.Instance.Play(SfxFight);
            CanvasControl.Instance.HidePanel<DockPanel>();
            CanvasControl.Instance.HidePanel<InspectPanel>();
            PvpPrepareHelper.GALogPvP();
            ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, InfoSP.PvpSceneName);
        }

        /// <summary>
        /// Empty override, so this panel does no particle renderer resorting.
        /// </summary>
        protected override void ParticleRendererResort()
        {
            
        }
    }
}
