/*
 * Handles the guild entry flow and guild analytics. The guild button asks the server for the
 * player's guild. Members then get the guild home panel. Non-members get the welcome panel, which
 * the first time is preceded by a talk panel whose callback opens it. The first-time state is kept
 * in PlayerPrefs.
 */
using UnityEngine;

namespace ZalviMex
{
    public static class GuildHelper
    {
        public static string FirstTimeKey { get { return "GuildFirstTimeDialogue"; } }
        public static bool FirstTime
        {
            // A missing key reads as 0, so FirstTime stays true until the setter stores 1. The
            // mapping is inverted: setting true writes 0.
            get { return PlayerPrefs.GetInt(FirstTimeKey, 0) == 0; }
            set { PlayerPrefs.SetInt(FirstTimeKey, value ? 0 : 1); }
        }

        public static void OnGuildButtonClcked()
        {
            UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);

            ManagerConnect.Guild.RequestMyGuild((bool ret, NetworkData.ResponseMyGuild response) =>
            {
                if (!ret)
                {
                    UGui.MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                }
                else
                {
                    if (ManagerSave.Player.GuildInfo.HaveGuild)
                    {
                        var home = UGui.CanvasControl.Instance.ShowPanel<GuildHomePanel>("UGuiPrefabs/GuildHomePanel");
                        if (home != null)
                        {
                            home.SetDefaultPage(3);
                            home.RenewJoinTips();
                            home.RenewRewardTips();
                        }
                    }
                    else
                    {
                        if (FirstTime)
                        {
                            var talkPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel");
                            if (talkPanel != null)
                            {
                                talkPanel.Play(5000, ShowWelcomePanel);
                                // The flag is cleared only after the talk panel has opened, so a
                                // failed open replays the dialogue next time.
                                FirstTime = false;
                            }
                        }
                        else
                        {
                            ShowWelcomePanel();
                        }
                    }
                }
            });
        }

        public static void ShowWelcomePanel()
        {
            var welcomePanel = UGui.CanvasControl.Instance.ShowPanel<GuildWelcomePanel>("UGuiPrefabs/GuildWelcomePanel");
            if (welcomePanel != null)
            {
                welcomePanel.SetDefaultPage(1);
            }
        }

        public static void HideWelcomePanel()
        {
            UGui.CanvasControl.Instance.HidePanel<GuildWelcomePanel>();
        }

        /// <summary>
        /// inAction is sent as the event action in the Guild category.
        /// </summary>
        public static void GALog(string inAction, string inLabel = "", long inValue = 0)
        {
            Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Guild.ToString(), inAction.ToString(), inLabel, inValue);
        }
    }
}
