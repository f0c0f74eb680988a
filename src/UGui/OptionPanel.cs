/*
 * Options panel. Refresh reads the current language name and the music and sound flags stored in
 * PlayerPrefs (1 means on, 0 means off, default 1) and shows matching button states. The music and
 * sound buttons flip their flag, save it, mute or unmute the audio singleton and refresh. The
 * language button opens a language panel whose close callback refreshes this one. Account recovery
 * chains two input boxes, a nine-character numeric player ID and then a 6–10 character
 * alphanumeric password, sends both to the server, and on success stores the returned account name
 * for sign-in. Clean cache clears Unity's asset cache and reports the outcome.
 */
using ZalviMex.Profile;
using ZalviMex.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class OptionPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/OptionPanel";
        public Text CurrentLanguageText;
        public EnumIcon MusicButtonBg, SoundButtonBg;
        public Image MusicOnStatus, MusicOffStatus, SoundOnStatus, SoundOffStatus, FindAccount;

        public void Refresh()
        {
            var local = FrameworkManager.GetFramework<LocalizeManager>();

            UIHelper.SetText(CurrentLanguageText, local.CurrentLanageName);

            // Missing keys read as 1, so a fresh install shows music and sound as on.
            int isMusicOn = PlayerPrefs.GetInt("OptionMusic", 1);
            int isSoundOn = PlayerPrefs.GetInt("OptionSound", 1);

            // The flag value is also used as the enum index for the button background.
            UIHelper.SetEnum(MusicButtonBg, isMusicOn);
            UIHelper.SetActive(MusicOnStatus, isMusicOn == 1 ? true : false);
            UIHelper.SetActive(MusicOffStatus, isMusicOn == 0 ? true : false);
            UIHelper.SetEnum(SoundButtonBg, isSoundOn);
            UIHelper.SetActive(SoundOnStatus, isSoundOn == 1 ? true : false);
            UIHelper.SetActive(SoundOffStatus, isSoundOn == 0 ? true : false);
        }

        public void OnButtonClosedClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel();
        }

        public void OnLanguageButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);
            LanguagePanel langPanel = CanvasControl.Instance.ShowPanel<LanguagePanel>("UGuiPrefabs/LanguagePanel");
            langPanel.Refresh();
            // The close callback re-runs Refresh, so the newly chosen language name appears here.
            langPanel.CloseCallback = () =>
            {
                Refresh();
            };
        }

        public void OnMusicButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);
            // The flag is re-read from PlayerPrefs rather than cached, so each toggle starts from
            // the stored value. Any value other than 1 becomes 1; for example, a stored 0 turns
            // music on.
            int isMusicOn = PlayerPrefs.GetInt("OptionMusic", 1);
            if (isMusicOn == 1)
            {
                isMusicOn = 0;
            }
            else
            {
                isMusicOn = 1;
            }

            PlayerPrefs.SetInt("OptionMusic", isMusicOn);
            // Save writes the preference out right away instead of waiting for Unity to save it on
            // quit.
            PlayerPrefs.Save();
            Obrivel.AudioSingleton.Instance.SetBgmMuted(isMusicOn == 0);
            Refresh();
        }

        public void OnSoundButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);
            int isSoundOn = PlayerPrefs.GetInt("OptionSound", 1);
            if (isSoundOn == 1)
            {
                isSoundOn = 0;
            }
            else
            {
                isSoundOn = 1;
            }

            PlayerPrefs.SetInt("OptionSound", isSoundOn);
            PlayerPrefs.Save();
            Obrivel.AudioSingleton.Instance.SetAudioMuted(isSoundOn == 0);
            Refresh();
        }

        public void OnFindAccButtonClicked()
        {
            MessageBox.ShowInputMessage(
                LocalizeManager.Instance.GetMessage("OptionPanel_FindAccount"),
                LocalizeManager.Instance.GetMessage("OptionPanel_InputPlayerID"),
                (result) =>
                {

                    int temp;

                    // Requires exactly nine characters that parse as Int32. For example,
                    // "123456789" goes on to the password box, while "12345678" or "12345678a"
                    // shows the input error.
                    if (result.Length != 9 || !Int32.TryParse(result, out temp))
                    {
                        MessageBox.ShowMessage(
                        LocalizeManager.Instance.GetMessage("OptionPanel_PwsErrorTitle"),
                        LocalizeManager.Instance.GetMessage("OptionPanel_InputError"),
                        null);
                    }
                    else
                    {
                        // The validated ID is carried into the password step, so both are sent
                        // together.
                        ShowInputPwdBox(result);
                    }
                },
                LocalizeManager.Instance.GetMessage("OptionPanel_InputPlayerID"));

        }

        private void ShowInputPwdBox(string inPlayerID)
        {
            MessageBox.ShowInputMessage(
                LocalizeManager.Instance.GetMessage("OptionPanel_FindAccount"),
                LocalizeManager.Instance.GetMessage("OptionPanel_EnterPassword"),
                (result) =>
                {
                    // Length is checked before the regex. Input that fails either check falls
                    // through to the password error message below.
                    if (!string.IsNullOrEmpty(result) && result.Length >= 6 && result.Length <= 10)
                    {
                        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[A-Za-z0-9]+$");

                        if (regex.IsMatch(result))
                        {
                            JSONObject jsonData = new JSONObject();
                            jsonData.AddField("player_id", inPlayerID);
                            jsonData.AddField("pwd", result);

                            // The reply is passed through ServerCallbackCheck with the error
                            // title, and processing stops when that check returns false.
                            ManagerConnect.Revision.FindFastAcc(jsonData, (_value) =>
                             {
                                 var _title = LocalizeManager.Instance.GetMessage("OptionPanel_PwsErrorTitle");
                                 if (!ManagerInfo.ServerCallbackCheck(_title, _value))
                                     return;

                                 // Success requires a non-empty "acc" field. Otherwise the
                                 // find-error message is shown.
                                 if (_value.HasField("acc") && !string.IsNullOrEmpty(_value["acc"].str))
                                 {
                                     MessageBox.ShowMessage(
                                         LocalizeManager.Instance.GetMessage("OptionPanel_FindAccount"),
                                         LocalizeManager.Instance.GetMessage("OptionPanel_FindSuccess"),
                                         () =>
                                         {
                                             //Save new account into PlayerPrefs.
                                             PlayerPrefs.SetInt("SignInType", ((int)ESignInType.PlayerID));
                                             PlayerPrefs.SetString("accountName", _value["acc"].str);
                                             PlayerPrefs.Save();

                                             //Refresh SignIn panel
                                             GameObject go = GameObject.Find("TapToStart");
                                             // Relies on a scene object named TapToStart with a
                                             // ManagerSignIn component, so the sign-in buttons
                                             // reflect the stored account.
                                             ManagerSignIn mgr = go.GetComponent<ManagerSignIn>();
                                             mgr.RefreshButtonStatus();

                                             this.ClosePanel();
                                         });
                                 }
                                 else
                                 {
                                     MessageBox.ShowMessage(
                                         LocalizeManager.Instance.GetMessage("OptionPanel_FindAccount"),
                                         LocalizeManager.Instance.GetMessage("OptionPanel_FindError"),
                                         null);
                                 }
                             });

                            // Returning here skips the password error message that follows the
                            // invalid-input path.
                            return;
                        }
                    }

                    MessageBox.ShowMessage(
                        LocalizeManager.Instance.GetMessage("OptionPanel_PwsErrorTitle"),
                        LocalizeManager.Instance.GetMessage("OptionPanel_PwsError"),
                        null);
                },
                LocalizeManager.Instance.GetMessage("OptionPanel_EnterPassword"));

        }

        public void OnButtonCleanCacheClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);

            Debug.Log(string.Format("Clean {0} disk space", Caching.spaceOccupied));
            // CleanCache runs only when something is cached, so an empty cache is reported with
            // the failure message.
            var res = Caching.spaceOccupied > 0L && Caching.CleanCache();
            MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Infomation, res ? "OptionPanel_CleanSuccess" : "OptionPanel_CleanFailed", null);

        }
    }
}
