/*
 * Runs the sign-in screen. The guest and Facebook buttons each start a server hello check. If the
 * server answers and allows logins, the flow waits for game data and asset bundles. It then either
 * signs in an existing account or asks for a team name and creates one. The PlayerPrefs keys
 * "accountName" and "SignInType" hold the last account and sign-in path, and they decide which
 * start buttons appear. A successful sign-in reply is loaded into the save managers, after which
 * the player is offered a pending battle or sent to the main scene. The sign_Type field stops the
 * tap-start coroutines from sending a second request once one is under way.
 */
using Iap;
using Obrivel;
using ZalviMex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

/// <summary>
/// Every server request here is asynchronous. State such as AccountID, PlayerName and sign_Type is
/// set before a request and read again in its callback.
/// </summary>
public class ManagerSignIn : MonoBehaviour
{
    /// <summary>
    /// Account name sent to the server. A Facebook login sets it to the token's user id. A guest
    /// login takes it from PlayerPrefs "accountName", or DoCreate generates a new GUID.
    /// </summary>
    private string AccountID = string.Empty;
    /// <summary>
    /// Team name accepted by the create dialog, sent as playerinfo.new_name when the account is
    /// created.
    /// </summary>
    private string PlayerName = string.Empty;
    /// <summary>
    /// Stays None while idle. DoCreate sets Create and the sign-in methods set SignIn before their
    /// requests. Most failure callbacks set it back to None so the tap-start coroutines can run
    /// again.
    /// </summary>
    [SerializeField]
    private e_SignType sign_Type;
    /// <summary>
    /// Width limit used by CheckTeamNameMaxlen, where each CJK ideograph counts as two. A value of
    /// 0 or less turns the length check off.
    /// </summary>
    private int TeamNameMaxCount = 12;

    /// <summary>
    /// These two start buttons are made non-interactable while a sign-in runs. Each failure branch
    /// below sets them interactable again.
    /// </summary>
    public Button GuestTapStartButton;
    public Button FacebookTapStartButton;
    /// <summary>
    /// Debug-only button. RefreshButtonStatus shows it only when UseDebugGUIMenu is on, and the
    /// sign-in flow hides it while working.
    /// </summary>
    public Button ClearAccountButton;
    [HideInInspector]
    public bool IsNewPlayer;

    /// <summary>
    /// Store links for OpenAppUrl, which DoFacebookSignin passes to the server-reply check as its
    /// callback.
    /// </summary>
    [Header("App Store Url")]
    public string iOSUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
    public string AndroidUrl = "market://details?id=YOUR_PACKAGE_NAME";
    public string MolUrl = "http://shop.example/sp/sp_site.html";
    #region [[ Initialize ]]
    /// <summary>
    /// Start runs after Awake, so the Facebook SDK init has already been requested by the time
    /// analytics and the button layout are set up.
    /// </summary>
    private void Start()
    {
        //GA Initialize
        GoogleAnalyticsSingleton.Instance.Initialize();
        //GA 紀錄log
        GoogleAnalyticsSingleton.Instance.LogScreen();

        //設定可見按鈕
        RefreshButtonStatus();
    }
    /// <summary>
    /// FB.Init is asynchronous and reports back through InitCallback. If the SDK is already set up
    /// from an earlier scene, only the activation event is sent.
    /// </summary>
    private void Awake()
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            Facebook.Unity.FB.ActivateApp();
        }
    }

    /// <summary>
    /// A failed init is only logged. The Facebook button stays usable, and a later login attempt
    /// goes through AuthCallback's not-logged-in branch.
    /// </summary>
    private void InitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            // Signal an app activation App Event
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// The Facebook SDK calls this when its own UI covers the game. Setting Time.timeScale to 0
    /// freezes scaled time until the game is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    #endregion

    #region [[ Functions ]]
    /// <summary>
    /// 清除帳號
    /// </summary>
    public void OnButtonClearAccountClick()
    {
        // PlayerPrefs.DeleteAll removes every key, including those deleted one by one just before
        // it. RefreshButtonStatus therefore finds no SignInType afterwards and shows both start
        // buttons.
        UIAudioHelper.Play(eAudioType.Enter,0f,1f);
        ShowMessage("Clear Token");
        PlayerPrefs.DeleteKey("LInfo");
        PlayerPrefs.DeleteKey("accountName");
        PlayerPrefs.DeleteKey("SignInType");
        PlayerPrefs.DeleteAll();
        AccountID = string.Empty;
        PlayerName = string.Empty;
        // Caching.CleanCache empties Unity's downloaded asset bundle cache, so bundles are fetched
        // again by the next bundle initialization.
        Caching.CleanCache();

        // The event cache is cleared only when one exists; otherwise the outcome is just logged.
        if (ManagerTempInfo.Temp.EventCache.CacheExist())
        {
            ManagerTempInfo.Temp.EventCache.ClearCache();
            Debug.Log("EventCache has been cleared!");
        }
        else
        {
            Debug.Log("No EventCache exist!");
        }
        ManagerTempInfo.Temp.NewBattleCache.Clear();

        //refresh button
        RefreshButtonStatus();
    }

    /// <summary>
    /// 顯示清除帳號訊息
    /// </summary>
    /// <param name="_message"></param>
    public void ShowMessage(string _message)
    {
        // The box text comes from two fixed localization keys. The loading panel is hidden as
        // well, in case a sign-in left it open.
        MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_RemoveAccount"), LocalizeManager.Instance.GetMessage("System_RemoveAccountSuccess"));
        CanvasControl.Instance.HidePanel<LoadingPanel>();
    }

    /// <summary>
    /// 選擇Facebook登入
    /// </summary>
    public void OnFackbookLoginButtonClicked()
    {
        // The Facebook path is: hello check, then Facebook login, then AuthCallback, then
        // DoFacebookTapStart, then DoFacebookSignin. The loading panel and locked buttons stay in
        // place until one of those steps finishes or fails.
        UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
        if (ManagerSystem.manager.UseDebugGUIMenu)
        {
            ClearAccountButton.gameObject.SetActive(false);
        }
        //顯示讀取畫面
        LoadingPanel _loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        _loadingPanel.Refresh(LoadingParam.SigninParam);
        //鎖定按鈕
        GuestTapStartButton.interactable = false;
        FacebookTapStartButton.interactable = false;
        StartCoroutine(CheckFBLoginServerStatus());

    }
    /// <summary>
    /// 執行FB登入
    /// </summary>
    /// <param name="result"></param>
    private void AuthCallback(Facebook.Unity.ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn rather than by the result object. Cancellation and
        // errors both take the else branch, which restores the buttons and hides the loading
        // panel.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.AccessToken _token = Facebook.Unity.AccessToken.CurrentAccessToken;

            // The Facebook user id is saved under "accountName" at once. SignInType is written
            // only after the server accepts the sign-in, so a failed attempt does not change which
            // buttons RefreshButtonStatus shows.
            AccountID = _token.UserId;
            PlayerPrefs.SetString("accountName", AccountID);
            PlayerPrefs.Save();
            Debug.Log("AccountID:" + _token.UserId);
            // Starts waiting for game data before the Facebook sign-in request is sent.
            StartCoroutine(DoFacebookTapStart());

            // Print current access token's granted permissions
            foreach (string perm in _token.Permissions)
            {
                Debug.Log(perm);
            }
        }
        else
        {
            Debug.Log("User cancelled login");
            if (ManagerSystem.manager.UseDebugGUIMenu)
            {
                ClearAccountButton.gameObject.SetActive(true);
            }
            GuestTapStartButton.interactable = true;
            FacebookTapStartButton.interactable = true;
            CanvasControl.Instance.HidePanel<LoadingPanel>();

        }
    }

    /// <summary>
    /// 選擇訪客登入
    /// </summary>
    public void OnGuestLoginButtonClicked()
    {
        // The guest path is: hello check, then DoGuestTapStart, then either DoSignIn or the create
        // dialog.
        UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
        if (ManagerSystem.manager.UseDebugGUIMenu)
        {
            ClearAccountButton.gameObject.SetActive(false);
        }
        //顯示讀取畫面
        LoadingPanel _loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        _loadingPanel.Refresh(LoadingParam.SigninParam);
        //鎖定按鈕
        GuestTapStartButton.interactable = false;
        FacebookTapStartButton.interactable = false;
        StartCoroutine(CheckGuestServerStatus());
    }

    /// <summary>
    /// 開啟設定
    /// </summary>
    public void OnButtonOptionSettingClicked()
    {
        // The options panel is refreshed and its FindAccount element is switched on when the panel
        // opens from this screen.
        UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
        OptionPanel _panel = CanvasControl.Instance.ShowPanel<OptionPanel>("UGuiPrefabs/OptionPanel");
        if (_panel != null)
        {
            _panel.Refresh();
            UIHelper.SetActive(_panel.FindAccount, true);
        }
    }
    /// <summary>
    /// (Facebook)做登入動作
    /// </summary>
    /// <returns></returns>
    private IEnumerator DoFacebookTapStart()
    {
        // After a 0.2 second pause, bundle initialization runs only if game data is not ready yet.
        // Its bError flag then decides whether to stop with a retry message or go on.
        yield return new WaitForSeconds(0.2f);
        if (!ManagerData.IsReady)
            yield return StartCoroutine(ManagerBundle.GameBundle.Initialize());

        if (AssetBundles.AssetBundleManager.bError)
        {
            // On a bundle error the screen returns to its idle state: the debug button is shown,
            // the start buttons are unlocked and the loading panel is hidden.
            if (ManagerSystem.manager.UseDebugGUIMenu)
            {
                UIHelper.SetActive(ClearAccountButton, true);
            }
            UIHelper.SetInteractable(GuestTapStartButton, true);
            UIHelper.SetInteractable(FacebookTapStartButton, true);
            CanvasControl.Instance.HidePanel<LoadingPanel>();
            //秀錯誤訊息
            MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_UpdateGameData"), LocalizeManager.Instance.GetMessage("System_UpdateFailPleaseRetry"));
            yield break;
        }

        // Polls every 0.2 seconds with no upper limit until ManagerData reports ready.
        while (!ManagerData.IsReady)
            yield return new WaitForSeconds(0.2f);

        // If a create or sign-in is already under way, sign_Type is not None and the coroutine
        // ends without sending a second request.
        if (sign_Type != e_SignType.None)
            yield break;
        DoFacebookSignin();
    }
    /// <summary>
    /// (訪客)做登入動作
    /// </summary>
    /// <returns></returns>
    private IEnumerator DoGuestTapStart()
    {
        // Prepares bundles and game data the same way as DoFacebookTapStart, then chooses between
        // signing in and creating a guest account.
        yield return new WaitForSeconds(0.2f);

        
        if (!ManagerData.IsReady)
            yield return StartCoroutine(ManagerBundle.GameBundle.Initialize());

        if (AssetBundles.AssetBundleManager.bError)
        {
            if (ManagerSystem.manager.UseDebugGUIMenu)
            {
                UIHelper.SetActive(ClearAccountButton, true);
            }
            UIHelper.SetInteractable(GuestTapStartButton, true);
            UIHelper.SetInteractable(FacebookTapStartButton, true);
            CanvasControl.Instance.HidePanel<LoadingPanel>();
            //秀錯誤訊息
            MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_UpdateGameData"), LocalizeManager.Instance.GetMessage("System_UpdateFailPleaseRetry"));
            yield break;
        }

        while (!ManagerData.IsReady)
            yield return new WaitForSeconds(0.2f);

        if (sign_Type != e_SignType.None)
            yield break;
        // Signs in only if an account name is stored and the last successful path was guest
        // (SignInType 0). A missing key reads as -1. For example, a Facebook user id stored with
        // SignInType 1 fails this test and is deleted, so DoCreate generates a new GUID instead of
        // reusing it.
        if (PlayerPrefs.HasKey("accountName") && PlayerPrefs.GetInt("SignInType", -1) == 0)
        {
            DoSignIn();
        }
        else
        {
            //建立帳號
            PlayerPrefs.DeleteKey("accountName");
            ShowCreateMessageBox(0);
            CanvasControl.Instance.HidePanel<LoadingPanel>();
        }
    }

    /// <summary>
    /// Remembers the sign-in type of the open create dialog. DoCreateError takes no arguments and
    /// uses it to reopen the dialog for the same path.
    /// </summary>
    int _CreateType = 0;
    /// <summary>
    /// 彈出建立角色對話視窗
    /// </summary>
    /// <param name="signintype">0:訪客 1:FB</param>
    private void ShowCreateMessageBox(int signintype)
    {
        // Each invalid entry shows an error box whose close action reopens this dialog with the
        // same type, so the dialog repeats until a valid name is given. Only the empty-name case
        // resets sign_Type.
        _CreateType = signintype;
        MessageBox.ShowInputMessage(LocalizeManager.Instance.GetMessage("System_CreateTeam"), LocalizeManager.Instance.GetMessage("System_PleaseInputTeamName"),
            (string result) =>
            {
                //檢查空字串
                if (string.IsNullOrEmpty(result))
                {
                    sign_Type = e_SignType.None;
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_CreateTeam"), LocalizeManager.Instance.GetMessage("System_TeamNameEmpty"), () =>
                    {
                        ShowCreateMessageBox(signintype);
                    });
                    return;
                }

                //檢查玩家輸入隊伍名稱是否合法
                if(!CheckTeamNameMaxlen(result))
                {
                    // Names that fail the character or width rules in CheckTeamNameMaxlen reach
                    // this branch.
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_CreateTeam"), LocalizeManager.Instance.GetMessage("Server_2011"), () =>
                    {
                        ShowCreateMessageBox(signintype);
                    });
                    return;
                }

                // A valid name is stored in PlayerName before DoCreate, which reads it into the
                // request body.
                PlayerName = result;
                DoCreate(signintype);
            }
            , LocalizeManager.Instance.GetMessage("MessageBox_InputFieldPlaceHolderText"));
    }

    /// <summary>
    /// 檢查隊伍名稱是否符合伺服器規則
    /// </summary>
    /// <param name="inText"></param>
    /// <returns></returns>
    private bool CheckTeamNameMaxlen(string inText)
    {
        //不能有特殊字元
        string _inputPattern = @"^[一-龥a-zA-Z0-9]+$";
        // The whole string must be made of characters from 一 through 龥, ASCII letters or digits.
        // Any space, symbol or other script returns false before widths are counted.
        if(!Regex.IsMatch(inText,_inputPattern))
        {
            return false;
        }

        //檢查字串文字長度
        //中文佔兩個文字，半型字佔一個
        string _textPattern = @"[一-龥]";
        // Starts from the character count and adds one for each ideograph, so ideographs count as
        // two. For example, "龍AB12" gives 5 + 1 = 6, which passes a limit of 12; seven ideographs
        // give 14 and fail.
        int _outValLen = inText.Length;
        for (int i = 0; i < inText.Length; i++ )
        {
            if(Regex.IsMatch(inText[i].ToString(),_textPattern))
            {
                _outValLen++;
            }
        }

        //隊伍名稱最大長度
        if (TeamNameMaxCount > 0 && _outValLen > TeamNameMaxCount)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Passed to ServerCallbackCheck as the failure action when creating a player, so a rejected
    /// name reopens the dialog for the remembered sign-in type.
    /// </summary>
    private void DoCreateError()
    {
        ShowCreateMessageBox(_CreateType);
    }
    /// <summary>
    /// 開始創建角色
    /// </summary>
    private void DoCreate(int signintype)
    {
        // For a guest account the id is persisted before the request is sent. If creation fails
        // and the dialog reopens, the same id is reused. For Facebook (type 1), AccountID already
        // holds the user id set in AuthCallback.
        sign_Type = e_SignType.Create;

        if (signintype == 0)
        {
            AccountID = PlayerPrefs.GetString("accountName", string.Empty);
            //創建使用者帳號ID
            if (string.IsNullOrEmpty(AccountID))
            {
                Guid _guid = Guid.NewGuid();
                AccountID = _guid.ToString();
                ManagerInfo.BuhoLog("AccountID", AccountID, ManagerInfo.LogType.Normal);
                PlayerPrefs.SetString("accountName", AccountID);
                PlayerPrefs.Save();
            }
        }
        //GA hit
        GoogleAnalyticsSingleton.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory(eTrackerEvent.SignIn.ToString())
                .SetEventAction("CreateAccount"));

        // The body nests accountName, an empty accountPassword and the type ("0" guest, "1"
        // Facebook) under accountInfo. The new name goes under playerinfo, and version and device
        // fields sit at the top level.
        JSONObject _json = new JSONObject();
        _json.AddField("accountInfo", new JSONObject());
        _json["accountInfo"].AddField("accountName", AccountID);
        _json["accountInfo"].AddField("accountPassword", string.Empty);
        _json["accountInfo"].AddField("type", signintype.ToString());
        _json.AddField("playerinfo", new JSONObject());
        _json["playerinfo"].AddField("new_name", PlayerName);
        _json.AddField("version", ManagerMain.GameMain.GameVersion);
        _json.AddField("deviceName", SystemInfo.deviceName);
        _json.AddField("deviceModel", SystemInfo.deviceModel);
        _json.AddField("operatingSystem", SystemInfo.operatingSystem);

        // On success the reply gives the player id, the team index starts at 0 and SignInType is
        // saved. The matching sign-in call then runs, because the full player data comes only from
        // the sign-in reply.
        ManagerConnect.Login.DoCreateNewPlayer(_json, (JSONObject _value) =>
        {
            string _title = LocalizeManager.Instance.GetMessage("ServerTitle_1006");// "建立角色";
            if (!ManagerInfo.ServerCallbackCheck(_title, _value, DoCreateError))
                return;

            ManagerMain.GameMain.PlayerID = _value.GetStrValue("playerId");

            //新的帳號,幫他直接指定到0號進度
            ManagerSave.Player.TeamIndex = 0;

            //save to playerprefs
            PlayerPrefs.SetInt("SignInType", signintype);
            PlayerPrefs.Save();

            //save to file
            ManagerMain.GameMain.SaveLInfo();
            if (signintype == 0)
            {
                DoSignIn();
            }
            else
            {
                DoFacebookSignin();
            }

        });
    }
    /// <summary>
    /// 根據PlayerPrefs結果,更新按鈕狀態
    /// </summary>
    public void RefreshButtonStatus()
    {
        //從來沒有登入過,兩個按鍵都顯示
        if (!PlayerPrefs.HasKey("SignInType"))
        {
            // With no SignInType saved, both start buttons show. A value of 0 leaves only the
            // guest button, and 1 leaves only the Facebook button. Any other value leaves the
            // buttons as they were.
            UIHelper.SetActive(FacebookTapStartButton, true);
            UIHelper.SetActive(GuestTapStartButton, true);
        }
        else if (PlayerPrefs.HasKey("SignInType") && PlayerPrefs.GetInt("SignInType", -1) == 0)//登入箱都是訪客
        {
            UIHelper.SetActive(FacebookTapStartButton, false);
            UIHelper.SetActive(GuestTapStartButton, true);
        }
        else if (PlayerPrefs.HasKey("SignInType") && PlayerPrefs.GetInt("SignInType", -1) == 1)//登入過的都是facebook
        {
            UIHelper.SetActive(FacebookTapStartButton, true);
            UIHelper.SetActive(GuestTapStartButton, false);
        }

        // The debug clear button follows UseDebugGUIMenu. It is skipped when ManagerSystem has no
        // manager instance.
        if (ManagerSystem.manager != null)
        {
            UIHelper.SetActive(ClearAccountButton, ManagerSystem.manager.UseDebugGUIMenu);
        }
    }

    /// <summary>
    /// FB登入
    /// </summary>
    private void DoFacebookSignin()
    {
        // Reached from DoFacebookTapStart or from DoCreate. On the create path the loading panel
        // was hidden when the dialog opened, which is why it is shown again here.
        GoogleAnalyticsSingleton.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory(eTrackerEvent.SignIn.ToString())
                .SetEventAction("FBSignin"));

        sign_Type = e_SignType.SignIn;

        LoadingPanel _loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        _loadingPanel.Refresh(LoadingParam.SigninParam);

        JSONObject _json = new JSONObject();
        _json.AddField("accountName", AccountID);
        _json.AddField("accountPassword", string.Empty);
        _json.AddField("type", "1");
        _json.AddField("version", ManagerMain.GameMain.GameVersion);
        _json.AddField("deviceName", SystemInfo.deviceName);
        _json.AddField("deviceModel", SystemInfo.deviceModel);
        _json.AddField("operatingSystem", SystemInfo.operatingSystem);
        ManagerConnect.Login.DoSignIn(_json, (JSONObject _value) =>
        {
            string _title = LocalizeManager.Instance.GetMessage("ServerTitle_2017");// "玩家登入";
            // On failure sign_Type returns to None so a later tap can retry. OpenAppUrl is the
            // action handed to the check.
            if (!ManagerInfo.ServerCallbackCheck(_title, _value, OpenAppUrl))
            {
                sign_Type = e_SignType.None;
                // An error whose code is the string "102" opens the team-name dialog for a
                // Facebook account, which leads into DoCreate with type 1. The buttons are
                // unlocked either way.
                if (_value != null && _value.HasField("error") && _value["error"]["code"].str.Equals("102"))
                {
                    ShowCreateMessageBox(1);
                }
                GuestTapStartButton.interactable = true;
                FacebookTapStartButton.interactable = true;
                if (ManagerSystem.manager.UseDebugGUIMenu)
                {
                    ClearAccountButton.gameObject.SetActive(true);
                }
                CanvasControl.Instance.HidePanel<LoadingPanel>();
                return;
            }
            //判斷是FB登入
            PlayerPrefs.SetInt("SignInType", 1);
            PlayerPrefs.Save();

            SyncPlayerData(_value);
        });
    }

    /// <summary>
    /// The choice depends only on the Android IAP setting: MolUrl when it is Mol, otherwise
    /// AndroidUrl.
    /// </summary>
    void OpenAppUrl()
    {
        if (IapSetting.Instance.AndoridIapType == EAndroidIapType.Mol)
        {
            Application.OpenURL(MolUrl);
        }
        else
        {
            Application.OpenURL(AndroidUrl);
        }
    }

    /// <summary>
    /// 取得玩家資料
    /// </summary>
    /// <param name="_value">原始玩家資料</param>
    private void SyncPlayerData(JSONObject _value)
    {
        //紀錄客戶端時間與伺服器時間
        if (_value.HasField("server_time"))
        {
            // server_time is optional. When present, the parsed time goes to both GameMain and
            // DateTimeHelper.
            DateTime _serverTime = DateTimeHelper.GetDateTime(_value.GetStrValue("server_time"));
            ManagerMain.GameMain.ServerTime = _serverTime;
            DateTimeHelper.ServerTime = _serverTime;
        }

        //取得回應值
        ManagerMain.GameMain.Token = _value.GetStrValue("token");
        ManagerMain.GameMain.PlayerID = _value.GetStrValue("playerId");

        //寫入玩家遊戲資料
        ManagerMain.GameMain.SaveLInfo();

        //新資料架構初始化
        ManagerSave.GameSave.SetPlayerInfo(_value);  //玩家資料
        ManagerSave.GameSave.SetCharacters(_value);  //角色卡
        ManagerSave.GameSave.SetCharacterFragments(_value);  //角色卡碎片
        ManagerSave.GameSave.SetEquips(_value);  //裝備卡
        ManagerSave.GameSave.SetItems(_value);   //道具
        ManagerSave.GameSave.SetMaterials(_value);   //材料
        ManagerSave.GameSave.SetShopItems(_value);   //商店道具
        ManagerSave.GameSave.SetTeams(_value);    //隊伍資料
        ManagerSave.GameSave.SetPvpTeams(_value); //PVP隊伍資料
        ManagerSave.GameSave.SetUseItem(_value); //道具使用
        ManagerSave.GameSave.SetTickets(_value); //通關券
        ManagerSave.GameSave.SetMail(_value); //郵件
        ManagerSave.GameSave.SetServerDefaultMap(_value); //讀取伺服器 "預設" 地圖, 不給予玩家
        ManagerSave.GameSave.SetCosplay(_value);  //隊員變裝
        ManagerSave.Flags.SetAllFlag(_value); //設定伺服器Flag
        // Local new and favourite markers load only after the server data they refer to is in
        // place.
        LoadPlayerPrefs();

        // Both ready flags are raised before routing on "state", so the battle and main-scene
        // paths find the save data loaded.
        ManagerMain.IsReady = true;
        ManagerSave.IsReady = true;
        //進入下個畫面

        //決定是否帶到battle畫面
        if (_value.HasField("state"))
        {
            JSONObject _state = _value["state"];
            // A state object whose inner "state" value is 0 routes to ConfirmContinueBattle
            // instead of the main scene; the loading panel is hidden first so the prompt is
            // visible.
            if (_state.GetIntValue("state") == 0)
            {
                CanvasControl.Instance.HidePanel<LoadingPanel>();
                ConfirmContinueBattle(_state);
                return;
            }
        }

        StartCoroutine(AllReady());
    }

    /// <summary>
    /// (訪客)做登入動作, 向伺服器取得玩家資料.
    /// </summary>
    private void DoSignIn()
    {
        // The guest sign-in request. Unlike the Facebook version, it passes no action to the reply
        // check and handles no create-on-error case.
        Debug.Log("DoSignIn: " + LocalizeManager.Instance.GetMessage ("MessageBox_Close"));
        GoogleAnalyticsSingleton.Instance.LogEvent(new EventHitBuilder()
                .SetEventCategory(eTrackerEvent.SignIn.ToString())
                .SetEventAction("Signin"));

        sign_Type = e_SignType.SignIn;

        //顯示讀取畫面
        LoadingPanel _loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        _loadingPanel.Refresh(LoadingParam.SigninParam);

        // When reached straight from DoGuestTapStart in a fresh scene, AccountID is still empty,
        // so the stored "accountName" is used.
        if (string.IsNullOrEmpty(AccountID))
            AccountID = PlayerPrefs.GetString("accountName", string.Empty);

        JSONObject _json = new JSONObject();
        _json.AddField("accountName", AccountID);
        _json.AddField("accountPassword", string.Empty);
        _json.AddField("type", "0");
        _json.AddField("version", ManagerMain.GameMain.GameVersion);
        _json.AddField("deviceName", SystemInfo.deviceName);
        _json.AddField("deviceModel", SystemInfo.deviceModel);
        _json.AddField("operatingSystem", SystemInfo.operatingSystem);

        ManagerConnect.Login.DoSignIn(_json, (JSONObject _value) =>
        {
            string _title =  LocalizeManager.Instance.GetMessage ("ServerTitle_2017");// "玩家登入";
            //判斷伺服器Response結果
            if (!ManagerInfo.ServerCallbackCheck(_title, _value))
            {
                sign_Type = e_SignType.None;
                GuestTapStartButton.interactable = true;
                FacebookTapStartButton.interactable = true;
                if (ManagerSystem.manager.UseDebugGUIMenu)
                {
                    ClearAccountButton.gameObject.SetActive(true);
                }

                CanvasControl.Instance.HidePanel<LoadingPanel>();
                return;
            }
            SyncPlayerData(_value);
        });
    }

    /// <summary>
    /// 回應玩家是否繼續進行戰鬥
    /// </summary>
    public void ConfirmContinueBattle(JSONObject inBattleCache)
    {
        // The battle cache is filled from the given JSON and from its local cache, and the event
        // cache is loaded. ContinueBattle later reads BattleID, Difficulty and SceneryName from
        // these.
        ManagerTempInfo.Temp.NewBattleCache.SetCache(inBattleCache);
        ManagerTempInfo.Temp.NewBattleCache.BattleBeginCache(inBattleCache);
        ManagerTempInfo.Temp.NewBattleCache.LoadLocalCache();

        ManagerTempInfo.Temp.EventCache.LoadCache();

        //教學前半段 -- 不能重連 進戰鬥
        if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
        {
            ToBattle();
        }
        else
        {
            //顯示戰鬥訊息,可重連
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), LocalizeManager.Instance.GetMessage("Battle_LoginContinue"), (bool ret) =>
            {
                if (ret)
                {
                    ToBattle();
                }
                else
                {
                    ToMenu();
                }
            });
        }
    }

    /// <summary>
    /// 刷新Flag
    /// </summary>
    /// <returns></returns>
    IEnumerator _updateFlags(Action _onFinished = null)
    {
        // Runs five flag refreshes one after another, using the shared _waiting field and polling
        // every 0.04 seconds. The sixth refresh gets _onFinished directly, so the coroutine does
        // not wait for it to complete.
        _waiting = true;
        ManagerSave.Flags.RefreshAlbum(() => { _waiting = false; });
        while (_waiting)
            yield return new WaitForSeconds(0.04f);

        _waiting = true;
        ManagerSave.Flags.RefreshAchiFlags(() => { _waiting = false; });
        while (_waiting)
            yield return new WaitForSeconds(0.04f);

        _waiting = true;
        ManagerSave.Flags.RefreshMixtableFlags(() => { _waiting = false; });
        while (_waiting)
            yield return new WaitForSeconds(0.04f);

        _waiting = true;
        ManagerSave.Flags.RefreshMissionFlags(() => { _waiting = false; });
        while (_waiting)
            yield return new WaitForSeconds(0.04f);

        _waiting = true;
        ManagerSave.Flags.RefreshBattleFlags(() => { _waiting = false; });
        while (_waiting)
            yield return new WaitForSeconds(0.04f);

        ManagerSave.Flags.RefreshEventFlags(_onFinished);
    }

    /// <summary>
    /// 預讀完成
    /// </summary>
    IEnumerator AllReady()
    {
        // Waits for game data, then schedules timer-reward notifications and loads tip icons. The
        // scene changes to MainGame only from the lottery check's callback.
        while (!ManagerData.IsReady)
            yield return new WaitForSeconds(0.2f);

        NotificationHelper.SendAllTimerReward(ManagerData.GetAllTimerReward());
        ManagerData.GameData.LoadTipIcons();

        ManagerMain.GameMain.CheckMapEventLottery(() =>
            {
                ManagerMain.GameMain.ChangeScene(E_Scene.MainGame);
            });
    }

    /// <summary>
    /// 登入流程結束
    /// </summary>
    private void SignDone()
    {
        //讀取玩家設定值
        LoadPlayerPrefs();

        // Unlike SyncPlayerData, this asks the server for battle state with an empty BattleGetWave
        // request. It routes on the reply's top-level "state" being 0.
        ManagerMain.IsReady = true;
        ManagerSave.IsReady = true;


        ManagerConnect.Battle.BattleGetWave(new JSONObject(), (JSONObject callback) =>
        {
            Debug.Log("BattleGetWave callback: " + callback.ToString());
            if (callback.HasField("state") && callback.GetIntValue("state") == 0)
            {
                CanvasControl.Instance.HidePanel<LoadingPanel>();
                ConfirmContinueBattle(callback);
                return;
            }

            StartCoroutine(AllReady());
        });
    }

    /// <summary>
    /// 重連繼續上次戰鬥
    /// </summary>
    public void ToBattle()
    {
        // Resumes the cached battle.
        ContinueBattle(true);
    }

    /// <summary>
    /// 不重連回到主畫面
    /// </summary>
    public void ToMenu()
    {
        // Drops the cached battle and goes to the main scene.
        ContinueBattle(false);
    }

    /// <summary>
    /// 再繼續戰鬥.
    /// </summary>
    /// <param name="_continue">ture Continue Battle, false Clean Battle</param>
    public void ContinueBattle(bool _continue)
    {
        //客戶端領取結構
        NotificationHelper.SendAllTimerReward(ManagerData.GetAllTimerReward());

        // When not continuing, the local battle and event caches are cleared and the event cache
        // re-initialized. BattleSetWave is then sent with type 0, and only its callback moves on
        // to AllReady.
        if (!_continue)
        {
            ManagerTempInfo.Temp.NewBattleCache.Clear();
            ManagerTempInfo.Temp.EventCache.ClearCache();
            ManagerTempInfo.Temp.EventCache.Init();
            JSONObject _json = new JSONObject();
            _json.AddField("type", 0);

            //清除過後重新取得戰鬥快取資料
            ManagerConnect.Battle.BattleSetWave(
                _json,
                (JSONObject callback) =>
                {
                    Debug.Log("BattleSetWave callback: " + callback.ToString());
                    StartCoroutine(AllReady());
                }
            );
        }
        // 繼續 Battle
        else if (_continue == true)
        {
            //重新讀取無顯示圖片
            ManagerConnect.SyncEnterMap.SyncMapInfo(ManagerTempInfo.Temp.EventCache.SceneryName, null);

            //進入Battle
            int _id = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            eBattleDifficulty _diff = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            BattlePrepareHelper.BattleStartChangeScene(_id, _diff);
        }
    }

    /// <summary>
    /// 更新支援者
    /// </summary>
    private void DoReSupporter()
    {
        // Sends the player's supporter id under a "supporter" object. The callback only runs the
        // standard reply check.
        JSONObject _json = new JSONObject();
        _json.AddField("supporter", new JSONObject(JSONObject.Type.OBJECT));
        _json["supporter"].AddField("supporter_id", ManagerSave.Player.PlayerSupporter);

        ManagerConnect.Revision.DoSupporter(_json, (JSONObject _callback) =>
        {
            //伺服器回應字串
            string _title = "UpdateSupporter";
            //確認Server回應值
            if (!ManagerInfo.ServerCallbackCheck(_title, _callback))
                return;
        });
    }

    /// <summary>
    /// 讀取玩家設定值.
    /// </summary>
    void LoadPlayerPrefs()
    {
        // Reloads the locally stored new-item and favourite markers for each item kind.
        ManagerSave.Player.LoadNewEquips();
        ManagerSave.Player.LoadNewItems();
        ManagerSave.Player.LoadNewMaterials();
        ManagerSave.Player.LoadNewShopItems();
        ManagerSave.Player.LoadFavoriteCharacter();
        ManagerSave.Player.LoadFavoriteEquip();
        ManagerSave.Player.LoadFavoriteItem();
        ManagerSave.Player.LoadFavoriteMix();
        ManagerSave.Player.LoadNewCharacter();
    }

    /// <summary>
    /// 檢查隊伍名稱長度(大於10,重置文字到10)
    /// </summary>
    /// <param name="_input"></param>
    public void CheckTeamName(UIInput _input)
    {
        // Counts one unit per single-byte character and two per wider character. When the running
        // count passes 10, the text is cut before that character. For example, with two-byte
        // characters the fifth brings the count to 10 and the sixth to 12, so five are kept. Byte
        // widths come from Encoding.Default, so the count follows the runtime's default encoding.
        byte[] _byte;
        int _count = 0;
        for (int i = 0; i < _input.value.Length; i++)
        {
            _byte = System.Text.Encoding.Default.GetBytes(_input.value.Substring(i, 1));
            if (_byte.Length <= 1) { _count++; }
            else { _count += 2; }
            if (_count > 10)
            {
                _input.value = _input.value.Substring(0, i);
                break;
            }
        }
    }
    #region Create Player SEND functions
    /// <summary>
    /// 送新手劇情戰鬥資訊
    /// </summary>
    /// <returns></returns>
    IEnumerator NewPlayer()
    {
        // Reads the "newplayer" text resource and sends each listed id as an event trigger: "mix"
        // entries with eventkind 9, then "mission" entries with eventkind 4. Each request waits
        // for its callback before the next is sent.
        bool _isSending = false;
        TextAsset _file = Resources.Load<TextAsset>("newplayer");
        JSONObject _data = new JSONObject(_file.text, -2, false, false);

        //組合
        int _size = _data["mix"].Count;
        for (int i = 0; i < _size; i++)
        {
            _isSending = true;
            JSONObject _json = new JSONObject();
            _json.AddField("eventkind", 9);
            _json.AddField("eventid", _data["mix"][i].IntNum);
            ManagerConnect.Event.DoEventTrigger(
                _json,
                (JSONObject _callback) =>
                {
                    _isSending = false;
                }
            );
            // The do-while waits at least 0.1 seconds after each send, then polls until the
            // callback clears _isSending.
            do
            {
                yield return new WaitForSeconds(0.1f);
            } while (_isSending);
        }
        //成就
        _size = _data["mission"].Count;
        for (int i = 0; i < _size; i++)
        {
            _isSending = true;
            JSONObject _json = new JSONObject();
            _json.AddField("eventkind", 4);
            _json.AddField("eventid", _data["mission"][i].IntNum);
            ManagerConnect.Event.DoEventTrigger(
                _json,
                (JSONObject _callback) =>
                {
                    _isSending = false;
                }
            );
            do
            {
                yield return new WaitForSeconds(0.1f);
            } while (_isSending);
        }

        // After all events are sent, the flags refresh and SignDone runs as the final callback.
        StartCoroutine(_updateFlags(SignDone));
    }
    #endregion

    /// <summary>
    /// Shared by every step of _updateFlags. Each refresh's callback clears it to release the wait.
    /// </summary>
    [HideInInspector]
    bool _waiting = false;
    #endregion

    #region Server Status
    /// <summary>
    /// 連線檢查伺服器狀態(訪客登入)
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckGuestServerStatus()
    {
        // The local bCallback keeps this coroutine running until the hello callback has handled
        // the reply.
        bool bCallback = false;
        ManagerConnect.Login.DoHelloWorld((JSONObject _value) =>
        {
            //連線失敗
            string _title = LocalizeManager.Instance.GetMessage("ServerTitle_2017");// "玩家登入";
            // A failed hello check resets sign_Type and puts the screen back to idle.
            if (!ManagerInfo.ServerCallbackCheck(_title, _value))
            {
                sign_Type = e_SignType.None;
                bCallback = true;
                GuestTapStartButton.interactable = true;
                FacebookTapStartButton.interactable = true;

                if (ManagerSystem.manager.UseDebugGUIMenu)
                {
                    ClearAccountButton.gameObject.SetActive(true);
                }

                CanvasControl.Instance.HidePanel<LoadingPanel>();
                return;
            }

            //有回應，但是伺服器設定不允許登入
            if (_value.HasField("status") && _value["status"].IntNum == 0)
            {
                // A reply with status 0 means the server refuses logins. The server's description
                // text is shown under the maintenance title.
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_ServerMaintenance"), _value["description"].str);
                bCallback = true;
                GuestTapStartButton.interactable = true;
                FacebookTapStartButton.interactable = true;

                if (ManagerSystem.manager.UseDebugGUIMenu)
                {
                    ClearAccountButton.gameObject.SetActive(true);
                }

                CanvasControl.Instance.HidePanel<LoadingPanel>();
                return;
            }
            // Only a reachable, open server leads on to DoGuestTapStart.
            StartCoroutine(DoGuestTapStart());
            bCallback = true;

        });

        do
        {
            yield return new WaitForSeconds(0.1f);
        } while (!bCallback);
    }

    /// <summary>
    /// 連線檢查伺服器狀態(Facebook登入)
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckFBLoginServerStatus()
    {
        // Same hello check as the guest version. On success it opens the Facebook login dialog
        // instead of going straight to data preparation.
        bool bCallback = false;
        ManagerConnect.Login.DoHelloWorld((JSONObject _value) =>
        {
            //連線失敗
            string _title = LocalizeManager.Instance.GetMessage("ServerTitle_2017");// "玩家登入";
            if (!ManagerInfo.ServerCallbackCheck(_title, _value))
            {
                bCallback = true;
                GuestTapStartButton.interactable = true;
                FacebookTapStartButton.interactable = true;

                if (ManagerSystem.manager.UseDebugGUIMenu)
                {
                    ClearAccountButton.gameObject.SetActive(true);
                }

                CanvasControl.Instance.HidePanel<LoadingPanel>();
                return;
            }

            //有回應，但是伺服器設定不允許登入
            if (_value.HasField("status") && _value["status"].IntNum == 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_ServerMaintenance"), _value["description"].str);
                bCallback = true;
                GuestTapStartButton.interactable = true;
                FacebookTapStartButton.interactable = true;

                if (ManagerSystem.manager.UseDebugGUIMenu)
                {
                    ClearAccountButton.gameObject.SetActive(true);
                }

                CanvasControl.Instance.HidePanel<LoadingPanel>();
                return;
            }
            //確定可連線,做Facebook登入
            List<string> permissions = new List<string> { "public_profile", "email", "user_friends" };
            // Requests three read permissions. AuthCallback receives the outcome.
            Facebook.Unity.FB.LogInWithReadPermissions(permissions, AuthCallback);
            bCallback = true;

        });

        do
        {
            yield return new WaitForSeconds(0.1f);
        } while (!bCallback);
    }
    #endregion

    #region Enum define.
    /// <summary>
    /// 玩家登入類型
    /// </summary>
    private enum e_SignType
    {
        /// <summary>
        /// None is the only state in which DoGuestTapStart and DoFacebookTapStart send a request.
        /// </summary>
        None = 0,   //未登入
        Create,     //創建角色
        SignIn,     //登入
    }
    #endregion
}
