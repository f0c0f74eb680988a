/*
 * A system menu panel that reads sign-in state from PlayerPrefs to decide which account buttons to
 * show, and opens other panels from its button handlers. The password flow checks the typed value,
 * compares it with the locally saved one, and sends it to the server only when it differs;
 * ShowPwsSuccess then saves it and shows the ID and password. The Facebook flow logs in, registers
 * the Facebook user ID as an account with type "1", then saves that ID and SignInType 1.
 * BeforeOpen reads these same PlayerPrefs keys on later opens, so the saved values decide what it
 * shows.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class SystemPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SystemPanel";

        public Button FacebookConnectBtn;
        public Button SetPwdBtn;
        public Text TextSetPassword;
        public Text TextPlayerID;
        public Text TextPlayerPwd;
        public GameObject PanelSetPassword;

        /// <summary>
        /// PlayerPrefs key for the last accepted password; a missing or empty value means none is
        /// set, and the button label reads "set" rather than "reset".
        /// </summary>
        public static string strSetPasswordPref = "SetPassword";

        public bool SystemConnect { get; protected set; }

        public override void BeforeOpen()
        {
            // The Facebook button is hidden only when SignInType exists and equals 1; with the key
            // missing the default of -1 keeps it visible.
            UIHelper.SetActive(FacebookConnectBtn, !(PlayerPrefs.HasKey("SignInType") && PlayerPrefs.GetInt("SignInType", -1) == 1));
            // The set-password button shows for SignInType 0 or a missing key, which defaults to
            // 0; a value of 1 hides it.
            UIHelper.SetActive(SetPwdBtn, PlayerPrefs.GetInt("SignInType", 0) == 0);
            UIHelper.SetText(TextSetPassword, LocalizeManager.Instance.GetMessage(string.IsNullOrEmpty(PlayerPrefs.GetString(strSetPasswordPref, string.Empty)) ? "SystemPanel_SetPassword" : "SystemPanel_ResetPassword"));
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            ClosePanel();
        }

        public void OnSettingButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var sp = CanvasControl.Instance.ShowPanel<OptionPanel>("UGuiPrefabs/OptionPanel");
            if (sp != null)
                sp.Refresh();
        }

        public void OnAnnouceButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            AnnouncePanel ss = CanvasControl.Instance.ShowPanel<AnnouncePanel>("UGuiPrefabs/AnnouncePanel");
            ss.Refresh();
        }

        public void OnLoginBounceButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            DailyLoginRewardPanel dailylogin = CanvasControl.Instance.ShowPanel<DailyLoginRewardPanel>("UGuiPrefabs/DailyLoginRewardPanel");
            dailylogin.Refresh();
        }

        public void OnNotifyButtonClicked()
        {
        }

        public void OnStaffButtonClicked()
        {
            StaffListPanel panel = CanvasControl.Instance.ShowPanel<StaffListPanel>("UGuiPrefabs/StaffListPanel");
            panel.Refresh();
        }

        public void OnLicenseAgreeButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            TermsOfServicePanel panel = CanvasControl.Instance.ShowPanel<TermsOfServicePanel>("UGuiPrefabs/TermsOfServicePanel");
            // This opens the same prefab as OnCSButtonClicked; only the OnRefresh argument
            // differs, 0 here and 1 there.
            panel.OnRefresh(0);
        }

        public void OnCSButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            TermsOfServicePanel panel = CanvasControl.Instance.ShowPanel<TermsOfServicePanel>("UGuiPrefabs/TermsOfServicePanel");
            panel.OnRefresh(1);
        }

        public void OnFacebookConnectButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            List<string> permission = new List<string>() { "public_profile", "email", "user_friends" };
            // The SDK calls AuthCallback when the login attempt finishes, whether or not it
            // succeeded.
            FB.LogInWithReadPermissions(permission, AuthCallback);
        }

        public void OnSetPasswordButtonClicked(bool inOpen)
        {
            MessageBox.ShowInputMessage(LocalizeManager.Instance.GetMessage("SystemPanel_EnterPassword"), LocalizeManager.Instance.GetMessage("SystemPanel_EnterPassword"), delegate (string result)
            {
                // Length must be 6 to 10 inclusive: "abc12" (5 characters) fails, while "abc123"
                // (6) passes on to the regex check.
                if (!string.IsNullOrEmpty(result) && result.Length >= 6 && result.Length <= 10)
                {
                    // Only ASCII letters and digits pass, so "abc_12" is rejected even though its
                    // length is valid.
                    Regex regex = new Regex("^[A-Za-z0-9]+$");
                    if (regex.IsMatch(result))
                    {
                        string localPwd = PlayerPrefs.GetString(strSetPasswordPref, string.Empty);
                        // If the value matches the saved password, the server call is skipped and
                        // the value is shown again.
                        if (result.Equals(localPwd))
                        {
                            ShowPwsSuccess(result);
                        }
                        else
                        {
                            JSONObject value = new JSONObject();
                            // The account name comes from PlayerPrefs, which the Facebook flow
                            // sets to the Facebook user ID.
                            value.AddField("acc", PlayerPrefs.GetString("accountName", string.Empty));
                            value.AddField("pwd", result);
                            ManagerConnect.Revision.SetFastPwd(value, delegate (JSONObject _value)
                            {
                                string a = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                // When the server check fails, the method returns and nothing is
                                // saved or shown.
                                if (!ManagerInfo.ServerCallbackCheck(a, _value, null))
                                {
                                    return;
                                }
                                ShowPwsSuccess(result);
                            });
                        }
                    }
                    else
                    {
                        MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("EventObj_Error"), LocalizeManager.Instance.GetMessage("SystemPanel_PwsError"));
                    }
                }
                else
                {
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("EventObj_Error"), LocalizeManager.Instance.GetMessage("SystemPanel_PwsError"));
                }

            }, LocalizeManager.Instance.GetMessage("SystemPanel_EnterPassword"));

        }

        /// <summary>
        /// Saving the password here makes BeforeOpen show the reset label on later opens. The
        /// player ID and password are inserted into localized format strings.
        /// </summary>
        private void ShowPwsSuccess(string inPws)
        {
            UIHelper.SetActive(PanelSetPassword, true);
            PlayerPrefs.SetString(strSetPasswordPref, inPws);
            UIHelper.SetText(TextPlayerID, string.Format(LocalizeManager.Instance.GetMessage("SystemPanel_PlayerID"), ManagerMain.GameMain.PlayerID));
            UIHelper.SetText(TextPlayerPwd, string.Format(LocalizeManager.Instance.GetMessage("SystemPanel_PlayerPwd"), inPws));
            UIHelper.SetText(TextSetPassword, LocalizeManager.Instance.GetMessage("SystemPanel_ResetPassword"));
        }

        public void OnPwdPanelCloseButtonClieked()
        {
            UIHelper.SetActive(PanelSetPassword, false);
        }

        public void OnScreenshotButtonClicked()
        {
            StartCoroutine(Capture());
        }

        /// <summary>
        /// Requests a screenshot to a relative path, waits one frame end, and then hides the
        /// password panel.
        /// </summary>
        IEnumerator Capture()
        {
            Application.CaptureScreenshot("../../../Screenshots/Screenshot.png");
            yield return new WaitForEndOfFrame();
            OnPwdPanelCloseButtonClieked();
        }


        private void AuthCallback(ILoginResult result)
        {
            // If the login did not succeed, nothing changes and the button stays usable.
            if (FB.IsLoggedIn)
            {
                // Disabled so it cannot be pressed again while registration is pending; it is
                // re-enabled only if the server check fails.
                UIHelper.SetInteractable(FacebookConnectBtn, false);
                AccessToken access = AccessToken.CurrentAccessToken;


                string userid = access.UserId;

                JSONObject Parameter = new JSONObject();


                Parameter.AddField("acc", userid);
                Parameter.AddField("pwd", string.Empty);

                // Type "1" is the same value saved as SignInType on success, which BeforeOpen uses
                // to hide both account buttons.
                Parameter.AddField("type", "1");




                ManagerConnect.Login.DoAccountRegister(Parameter,
                    delegate (JSONObject _value)
                    {
                        string errTitle = LocalizeManager.Instance.GetMessage("ServerTitle_2024");
                        if (!ManagerInfo.ServerCallbackCheck(errTitle, _value))
                        {
                            UIHelper.SetInteractable(FacebookConnectBtn, true);
                            return;
                        }
                        // Saving with PlayerPrefs.Save writes the ID and sign-in type now, so
                        // later opens hide the Facebook and set-password buttons.
                        PlayerPrefs.SetString("accountName", userid);
                        PlayerPrefs.SetInt("SignInType", 1);
                        PlayerPrefs.Save();
                        UIHelper.SetActive(FacebookConnectBtn, false);
                        MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("SystemPanel_FBConnectTitle"), LocalizeManager.Instance.GetMessage("SystemPanel_FBConnectSuccess"));
                        // Hidden now to match what BeforeOpen shows when SignInType is 1.
                        UIHelper.SetActive(SetPwdBtn, false);
                    }
                );
            }
        }
    }
}
