/*
 * Shows one announcement's details, choosing by its type between an image banner, localized text,
 * a text-plus-email form, or an embedded web view. OnRefresh is the entry point: it hides every
 * sub-panel through OnClosePanel, fills the title, description and start time, then activates the
 * view for the type. For web pages, CreateWebView builds a fresh UniWebView sized to the canvas,
 * and when loading finishes a script checks the page for a key string; a true result starts a
 * guarded questionnaire reward request. The email form stores submitted addresses per announcement
 * id in PlayerPrefs, so a repeat submission is refused locally before any server call.
 */
namespace UGui
{
    using Facebook.Unity;
    using ObrivelExtensions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using UniWebViewNamespace;
    using UnityEngine;
    using UnityEngine.UI;

    public class AnnounceDetailPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/AnnounceDetailPanel";

        /// <summary>
        /// Set by OnRefresh and read by the image and email handlers; it is null when the panel was
        /// refreshed without data.
        /// </summary>
        public AnnounceTableData AnnounceData { get; private set; }

        /// <summary>
        /// Loaded when OnRefresh gets null data, and used as the page address when a URL
        /// announcement has empty data.
        /// </summary>
        public string DefaultUrl = "http://www.gamestudio.example/";

        // Webview
        public UniWebView _webView;
        public GameObject _AnnounceImagePanel;
        public GameObject _AnnounceMsgPanel;
        public GameObject _AnnounceInputPanel;
        public RectTransform _AnnounceMsgMask;
        
        public Text AnnounceTitleText;
        public Text AnnounceDescText;
        public Text AnnounceTimeText;
        public Text AnnounceMsgText;
        public Text AnnounceInputTitleText;
        public Button AnnounceInputButton;
        public InputField AnnounceInputField;
        public EnumIcon AnnounceTitleIcon;
        public Image AnnounceImage;

        /// <summary>
        /// Web view margins in canvas reference units; SetWebViewSize converts them to screen
        /// pixels.
        /// </summary>
        public int WebViewTop = 125;
        public int WebViewBottom = 105;
        public int WebViewLeft = 67;
        public int WebViewRight = 67;

        /// <summary>
        /// Guards SendQuestReward so that a second true script result cannot start another request;
        /// it is cleared only in the confirmation message callback.
        /// </summary>
        private bool IsConnected = false;

        /// <summary>
        /// Destroys any previous web view first, so only one child "WebView" object with one set of
        /// handlers exists; the new view is parented under this panel and sized before OnRefresh
        /// loads it.
        /// </summary>
        private UniWebView CreateWebView()
        {
            if (_webView != null)
            {
                Destroy(_webView.gameObject);
                _webView = null;
            }

            var webViewObject = new GameObject("WebView");
            webViewObject.transform.parent = this.transform;
            _webView = webViewObject.AddComponent<UniWebView>();

            if (_webView != null)
            {
                _webView.OnLoadComplete += OnLoadComplete;
                _webView.OnReceivedMessage += OnReceivedMessage;
                _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;

                SetWebViewSize(WebViewTop, WebViewLeft, WebViewBottom, WebViewRight);
            }

            return _webView;
        }

        public void SetWebViewSize(int inTop, int inLeft, int inBottom, int inRight)
        {
            // The reference resolution comes from the CanvasScaler above MainGameBasePanel, so the
            // insets follow the main canvas's scaling rather than this panel's.
            float rw = MainGameBasePanel.Instance.GetComponentInParent<CanvasScaler>().referenceResolution.x;
            float rh = MainGameBasePanel.Instance.GetComponentInParent<CanvasScaler>().referenceResolution.y;
            float sw = Screen.width;
            float sh = Screen.height;

            // The smaller factor is used as the uniform scale; the other axis gets its leftover
            // space split evenly and added to that axis's insets. Example: with a 1280x720
            // reference on a 1920x1200 screen, sc is 1.5 and sr is about 1.667, so the width
            // branch runs. Space is (1200-1080)/2 = 60, top 125 becomes 247, bottom 105 becomes
            // 157, and left and right 67 each become 100.
            float sc = sw / rw;
            float sr = sh / rh;
            int top, bottom, left, right;
            if (sc < sr) // 以寬度Match
            {
                float space = (sh - sc * rh) / 2;
                top = (int)(inTop * sc + space);
                bottom = (int)(inBottom * sc + space);

                left = (int)(inLeft * sc);
                right = (int)(inRight * sc);
            }
            else // 以高度Match
            {
                float space = (sw - sr * rw) / 2;
                top = (int)(inTop * sr);
                bottom = (int)(inBottom * sr);

                left = (int)(inLeft * sr + space);
                right = (int)(inRight * sr + space);
            }
            // Writes to the current _webView, so CreateWebView must have assigned it before this
            // runs.
            _webView.insets = new UniWebViewEdgeInsets(top, left, bottom, right);
        }

        private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            if (success)
            {
                // Fades the view in over 0.4 seconds with no sliding edge.
                webView.Show(immediately: false, transitionEdge: UniWebViewTransitionEdge.None, duration: 0.4f, finishedCallback: null);

                // Runs only when the announcement data held a second comma-separated part; that
                // part is the text to look for on the loaded page.
                if (UrlParameter != null && UrlParameter.Length > 1)
                {
                    // Backslashes are doubled first and quotes escaped second, so the key fits
                    // inside a JavaScript double-quoted literal; in the reverse order the
                    // backslashes added for quotes would be doubled too.
                    string key = UrlParameter[1].Replace("\\", "\\\\").Replace("\"", "\\\"");
                    // The injected function returns true when any div's whole text content equals
                    // the key exactly; a div that only contains the key does not count.
                    webView.AddJavaScript("function getKey() { var divs = document.getElementsByTagName(\"div\"); for(var i=0; i<divs.length; i++){ if(divs[i].textContent == \"" + key + "\") { return true; }} return false;}");
                    webView.EvaluatingJavaScript("getKey()");
                }
            }
            else
            {
                Debug.Log("Something wrong in web view loading: " + errorMessage);
            }
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
        }

        private void OnEvalJavaScriptFinished(UniWebView webView, string result)
        {
            // The evaluation result arrives as a string, so only the literal "true" from getKey
            // starts the reward.
            if(result == "true")
            {
                SendQuestReward();
            }
        }

        #region 動態連結獎勵
        string[] UrlParameter;

        /// <summary>
        /// On a successful request it hides the sub-panels, shows an information message and
        /// records the reward for the first URL part; dismissing that message closes this panel or
        /// the announcement list.
        /// </summary>
        void SendQuestReward()
        {
            if (IsConnected)
            {
                return;
            }
            IsConnected = true;
            ManagerConnect.Register.RequestQuestionnaire((bool IsError) => 
            {
                if (!IsError)
                {
                    OnClosePanel();
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"), LocalizeManager.Instance.GetMessage("Announce_Questionnaire"), () => 
                    {
                        // Compares this object's name with the prefab path constant; on a match
                        // the panel closes itself, otherwise the AnnouncePanel found on the canvas
                        // is closed instead.
                        if (name == Name)
                        {
                            ClosePanel();
                        }
                        else
                        {
                            AnnouncePanel announcePanel = CanvasControl.Instance.FindPanel<AnnouncePanel>();
                            if (announcePanel != null)
                            {
                                announcePanel.OnButtonClosedClicked();
                            }
                        }
                        IsConnected = false;
                    });
                    // UrlParameter[0] is the page address split off in OnRefresh, and it is the
                    // value passed to SetQuestReward.
                    if (UrlParameter != null && UrlParameter.Length > 0)
                    {
                        AnnounceTableData.SetQuestReward(UrlParameter[0]);
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Hides the web view and all three sub-panels without closing the panel itself; OnRefresh
        /// calls it first, so each refresh starts with nothing shown.
        /// </summary>
        public void OnClosePanel()
        {
            if (_webView != null)
            {
                // Stopping before hiding ends any load that is still in progress.
                _webView.Stop();
                _webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                UIHelper.SetActive(_webView, false);
            }
            UIHelper.SetActive(_AnnounceImagePanel, false);
            UIHelper.SetActive(_AnnounceMsgPanel, false);
            UIHelper.SetActive(_AnnounceInputPanel, false);
        }

        public void OnButtonClosedClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            OnClosePanel();
            ClosePanel();
        }

        public void OnRefresh(AnnounceTableData data)
        {
            this.AnnounceData = data;
            OnClosePanel();

            // With no data, the panel only shows the default page in the existing web view and
            // skips the text fields.
            if (_webView != null && data == null)
            {
                UIHelper.SetActive(_webView, true);
                _webView.url = DefaultUrl;
                _webView.Load();
                return;
            }

            UIHelper.SetText(this.AnnounceTitleText, LocalizeManager.Instance.GetMessage(data.AnnounceTitle));
            UIHelper.SetText(this.AnnounceDescText, LocalizeManager.Instance.GetMessage(data.AnnounceDesc));
            UIHelper.SetEnum(this.AnnounceTitleIcon, data.AnnounceTitleColor);

            // DateStart must be twelve digits in yyyyMMddHHmm form, because ParseExact throws on
            // anything else; the parsed time is shown as yyyy/MM/dd HH:mm.
            if (string.IsNullOrEmpty(data.DateStart))
            {
                UIHelper.SetText(this.AnnounceTimeText, string.Empty);
            }
            else
            {
                CultureInfo culture = new CultureInfo("zh-TW", true);
                DateTime start = DateTime.ParseExact(data.DateStart, "yyyyMMddHHmm", culture);
                UIHelper.SetText(this.AnnounceTimeText, start.ToString(@"yyyy/MM/dd HH:mm"));
            }

            // Type values outside the listed cases fall through to the web view branch.
            switch ((GeneralAnnounceInfo.AnnounceType)data.AnnounceType)
            {
                case GeneralAnnounceInfo.AnnounceType.Image:
                    UIHelper.SetActive(_AnnounceImagePanel, true);
                    ManagerBundle.GameBundle.GetSpriteAsync(data.AnnouncData, E_BundleKind.Banner, this.AnnounceImage, true);
                    break;

                case GeneralAnnounceInfo.AnnounceType.Text:
                    UIHelper.SetActive(_AnnounceMsgPanel, true);
                    // The message mask is set taller for plain text than for the input form, which
                    // shares the space with the input panel.
                    _AnnounceMsgMask.SetSize(new Vector2(_AnnounceMsgMask.GetSize().x, 423));
                    UIHelper.SetText(this.AnnounceMsgText, LocalizeManager.Instance.GetMessage(data.AnnouncData));
                    break;

                case GeneralAnnounceInfo.AnnounceType.Input:
                case GeneralAnnounceInfo.AnnounceType.Revision:
                    UIHelper.SetActive(_AnnounceMsgPanel, true);
                    UIHelper.SetActive(_AnnounceInputPanel, true);
                    _AnnounceMsgMask.SetSize(new Vector2(_AnnounceMsgMask.GetSize().x, 364));

                    // The localized message holds the body and the input title separated by '#'.
                    // For example, "body#title" shows "body" as the message and "title" as the
                    // input title; a message with no '#' leaves strParams with only one element.
                    string[] strParams = LocalizeManager.Instance.GetMessage(data.AnnouncData).Split('#');
                    UIHelper.SetText(this.AnnounceMsgText, strParams[0]);
                    UIHelper.SetText(this.AnnounceInputTitleText, strParams[1]);

                    // Announcement type 4 stores mails under RevisionKey, and every other
                    // input-style announcement uses PreregistrationKey.
                    string prefskey = data.AnnounceType == 4 ? RevisionKey : PreregistrationKey;
                    string mail = CheckMail(prefskey, data.Id);
                    // An empty result means no mail has been saved for this id yet, so the form is
                    // editable; otherwise the saved address is shown and the form is locked.
                    if (string.IsNullOrEmpty(mail))
                    {
                        UIHelper.SetInteractable(this.AnnounceInputButton, true);
                        this.AnnounceInputField.interactable = true;
                    }
                    else
                    {
                        AnnounceInputField.text = mail;
                        UIHelper.SetInteractable(this.AnnounceInputButton, false);
                        this.AnnounceInputField.interactable = false;
                    }
                    break;

                case GeneralAnnounceInfo.AnnounceType.Url:
                default:
                    UIHelper.SetActive(_webView, true);

                    // The localized data is a comma-separated list. For example, "A,B" loads A as
                    // the address, and OnLoadComplete checks the loaded page for B.
                    UrlParameter = string.IsNullOrEmpty(data.AnnouncData) ? new string[] { DefaultUrl } : LocalizeManager.Instance.GetMessage(data.AnnouncData).Split(',');
                    string Url = UrlParameter[0];

                    // A new web view is created on every refresh and replaces the previous one.
                    UniWebView wv = CreateWebView();
                    wv.Load(Url);
                    wv.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
                    break;
            }
        }

        /// <summary>
        /// Acts on the AnnounceData of the panel passed in, not necessarily this one; nothing
        /// happens unless that panel has data with a PanelName.
        /// </summary>
        public void OnButtonImageClicked(AnnounceDetailPanel inAnnounceData)
        {
            if (inAnnounceData.AnnounceData == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(inAnnounceData.AnnounceData.PanelName))
            {
                UIAudioHelper.Play(eAudioType.Enter);
                AnnounceTableData.OnOpenPanel(inAnnounceData.AnnounceData);
                OnClosePanel();
            }
        }

        #region key'  ID'  Mail'  key'  ID'  Mail'
        /// <summary>
        /// PreregistrationKey is static while RevisionKey is per instance; both are PlayerPrefs
        /// keys for the stored mail list.
        /// </summary>
        private static string PreregistrationKey = "Preregistration";
        private string RevisionKey = "Revision";

        /// <summary>
        /// Returns the mail stored for inID under inKey, or an empty string when the key is missing
        /// or no entry has that id. The stored value is a JSON array of objects with "id" and
        /// "mail" string fields.
        /// </summary>
        private string CheckMail(string inKey, string inID)
        {
            
            if (PlayerPrefs.HasKey(inKey))
            {
                //{[{id:value,mail:value},{id:value,mail:value}]}
                string jsonValue = PlayerPrefs.GetString(inKey);
                var recivedData = new JSONObject(jsonValue);
                for (int index = 0; index < recivedData.Count; index++)
                {
                    // The first entry whose id matches wins.
                    if (recivedData[index]["id"].str.Equals(inID))
                    {
                        return recivedData[index]["mail"].str;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the stored array into a dictionary keyed by id and replaces or adds the entry for
        /// inID. It then rewrites the whole array and saves PlayerPrefs so the entry is kept after
        /// a restart.
        /// </summary>
        private void SetMail(string inKey, string inID, string inMail)
        {
            Dictionary<string, string> dicMail = new Dictionary<string, string>();
            if (PlayerPrefs.HasKey(inKey))
            {
                //{[{id:value,mail:value},{id:value,mail:value}]}
                string jsonValue = PlayerPrefs.GetString(inKey);
                var recivedData = new JSONObject(jsonValue);
                for (int index = 0; index < recivedData.Count; index++)
                {
                    dicMail.Add(recivedData[index]["id"].str, recivedData[index]["mail"].str);
                }
            }

            if (dicMail.ContainsKey(inID))
            {
                dicMail[inID] = inMail;
            }
            else
            {
                dicMail.Add(inID, inMail);
            }

            var data = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in dicMail)
            {
                var node = new JSONObject();
                node.AddField("id", item.Key);
                node.AddField("mail", item.Value);
                data.Add(node);
            }
            PlayerPrefs.SetString(inKey, data.ToString());
            PlayerPrefs.Save();
        }
        #endregion

        private bool IsValidEmail(string strIn)
        {
            // Matches the whole input against an address pattern; only a true result lets the
            // confirmation dialog appear.
            return Regex.IsMatch(strIn, @"^(?(\"")(\"".+?\""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
        }

        /// <summary>
        /// Order of checks: a mail already saved locally, then the format, then user confirmation,
        /// then the server call. The address is saved only after the server accepts it.
        /// </summary>
        public void OnButtonInputClick()
        {
            string prefskey;
            prefskey = (AnnounceData.AnnounceType == 4) ? RevisionKey : PreregistrationKey;

            if (string.IsNullOrEmpty(CheckMail(prefskey, AnnounceData.Id)))
            {
                if (IsValidEmail(AnnounceInputField.text))
                {
                    MessageBox.ShowConfirmMessage(AnnounceDescText.text, LocalizeManager.Instance.GetMessage("Announce_InputEmail") + AnnounceInputField.text, (isOK) =>
                    {
                        if (isOK)
                        {
                            JSONObject postdata = new JSONObject();
                            postdata.AddField("mail", AnnounceInputField.text);

                            if (AnnounceData.AnnounceType == 4)
                            {
                                //doRevision
                                ManagerConnect.Revision.Revision(postdata, (JSONObject _callback) =>
                                {
                                    // Error codes 1002 and 2025 get their own messages before the
                                    // general server check, and 2025 also locks the button.
                                    if (_callback["error"]["code"].str.Equals("1002"))
                                    {
                                        MessageBox.ShowMessage(AnnounceDescText.text, string.Format(LocalizeManager.Instance.GetMessage("Announce_InputNodata"), AnnounceInputField.text));
                                    }
                                    else if (_callback["error"]["code"].str.Equals("2025"))
                                    {
                                        UIHelper.SetInteractable(AnnounceInputButton, false);
                                        MessageBox.ShowMessage(AnnounceDescText.text, LocalizeManager.Instance.GetMessage("Announce_InputRepeat"));
                                    }
                                    else
                                    {
                                        string title = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                        // When ServerCallbackCheck returns false the handler stops
                                        // here without saving, so the form stays usable.
                                        if (!ManagerInfo.ServerCallbackCheck(title, _callback))
                                            return;

                                        UIHelper.SetInteractable(AnnounceInputButton, false);
                                        this.AnnounceInputField.interactable = false;
                                        MessageBox.ShowMessage(AnnounceDescText.text, LocalizeManager.Instance.GetMessage("Announce_InputRevision"));
                                        // Saving after success makes a later OnRefresh show this
                                        // address and lock the form.
                                        SetMail(prefskey, AnnounceData.Id, AnnounceInputField.text);
                                    }
                                });
                            }
                            else
                            {
                                //dopre
                                ManagerConnect.Revision.DoPreregistration(postdata, (JSONObject _callback) =>
                                {
                                    string title = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                    if (!ManagerInfo.ServerCallbackCheck(title, _callback))
                                        return;

                                    UIHelper.SetInteractable(AnnounceInputButton, false);
                                    this.AnnounceInputField.interactable = false;
                                    // Saved before the success message, so CheckMail reports this
                                    // id from now on.
                                    SetMail(prefskey, AnnounceData.Id, AnnounceInputField.text);
                                    MessageBox.ShowMessage(AnnounceDescText.text, LocalizeManager.Instance.GetMessage("Announce_InputSuccess"));
                                });
                            }
                        }
                    });
                }
                else
                {
                    MessageBox.ShowMessage(AnnounceDescText.text, LocalizeManager.Instance.GetMessage("Announce_InputError"));
                }
            }
            else
            {
                // The address is already saved locally, so no request is sent.
                MessageBox.ShowMessage(AnnounceDescText.text, LocalizeManager.Instance.GetMessage("Announce_InputRepeat"));
            }
        }
    }
}
