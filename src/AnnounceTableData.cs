/*
 * Announcement table rows carrying a time window, a banner, a target panel and a platform,
 * together with the logic that uses them. GetBoardDataInTime and GetAnnounceDataInTime filter the
 * shared DataSource rows by platform and by CheckedInTime. The announce list also hides
 * reward-type rows whose key IsGetQuestReward finds among the keys SetQuestReward stored as a JSON
 * array in PlayerPrefs. OnOpenPanel turns a row's PanelName and PanelPage into a panel to open,
 * and any failure there is caught and logged.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;
using System;
using System.Text;
using UGui;

public class AnnounceTableData
{
    #region Data

    public string Id = string.Empty;
    public string DateStart = string.Empty;
    public string DateEnd = string.Empty;
    public string BannerImage = string.Empty;
    public string PanelName = string.Empty;
    public string PanelPage = string.Empty;
    public string AnnounceTitle = string.Empty;
    public string AnnounceDesc = string.Empty;
    public string AnnouncData = string.Empty;
    public int AnnounceTitleColor = 0;
    public int AnnounceType = 0;
    public int PlatfromType = 0;
    #endregion

    #region Manager Methods

    /// <summary>
    /// Created on the first DataSource read and shared by every query below.
    /// </summary>
    protected static TableDataSource<AnnounceTableData> _dataSource;
    /// <summary>
    /// PlayerPrefs key holding a JSON array of the reward keys already recorded by SetQuestReward.
    /// </summary>
    static string QuestRewardKey = "QuestRewardKey";
    public AnnounceTableData()
    {

    }

    public static TableDataSource<AnnounceTableData> DataSource
    {
        get
        {
            if (!ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            return _dataSource ?? (_dataSource = new TableDataSource<AnnounceTableData>("AnnounceTableData", GetKey));
        }
    }

    public static bool ForceInitialized
    {
        get;
        protected set;
    }

    public static void Init()
    {
        // Setting the flag before reading DataSource keeps this first access from logging the
        // error and builds the source immediately.
        ForceInitialized = true;
        var source = DataSource;
    }

    public static string GetKey(AnnounceTableData inData)
    {
        return inData.Id;
    }

    /// <summary>
    /// 依 ID 取得 AnnounceTableData table data
    /// </summary>
    public static AnnounceTableData GetTableData(string inId)
    {
        AnnounceTableData outData;

        DataSource.DataMaps.TryGetValue(inId.ToString(), out outData);

        return outData;
    }
    #endregion
    
    public static List<AnnounceTableData> GetBoardDataInTime()
    {
        // Keeps rows that have a banner, a platform value of 0, negative or 1, and a time window
        // containing the current time.
        var allData = DataSource.Datas.FindAll(data =>
        {
            if (string.IsNullOrEmpty(data.BannerImage))
            {
                return false;
            }

            if (data.PlatfromType > 0 && data.PlatfromType != 1) {
                return false;
            }
            return CheckedInTime(data);
        });

        return allData;
    }

    /// <summary>
    /// Positions in the comma-split localized AnnouncData message: URL is index 0 and RewardKey is
    /// index 1.
    /// </summary>
    public enum UrlParameter
    {
        URL,
        RewardKey
    }
    public static List<AnnounceTableData> GetAnnounceDataInTime()
    {
        var allData = DataSource.Datas.FindAll(data =>
        {
            // Rows without a title, without an Id, or with Id "0" never appear in the list.
            if (string.IsNullOrEmpty(data.AnnounceTitle)
                || string.IsNullOrEmpty(data.Id)
                || data.Id.Equals("0"))
            {
                return false;
            }
           
            if (data.PlatfromType > 0 && data.PlatfromType != 1)
            {
                return false;
            }

            //等於任務獎勵之類的且有連結
            if (data.AnnounceType == 1
               && !string.IsNullOrEmpty(data.AnnouncData))
            {
                // The localized message is split on commas and element 0 is used as the reward
                // key. For a message "A,B" the key checked is "A"; a message without commas yields
                // the whole text.
                string urlRewardKey = LocalizeManager.Instance.GetMessage(data.AnnouncData).Split(',')[(int)UrlParameter.URL];
                if (IsGetQuestReward(urlRewardKey))
                {
                    return false;
                }
            }

            // The time window is checked last, so rows filtered out above never have their dates
            // parsed.
            return CheckedInTime(data);
        });

        return allData;
    }
    public static bool IsGetQuestReward(string inUrl)
    {
        //inUrl為任務獎勵key
        if (PlayerPrefs.HasKey(QuestRewardKey))
        {
            // Compares inUrl with the string value of each stored array element. With nothing
            // stored the method returns false.
            string data = PlayerPrefs.GetString(QuestRewardKey);
            JSONObject saveData = new JSONObject(data);

            for (int j = 0; j < saveData.Count; j++)
            {
                if (saveData[j].str == inUrl)
                {
                    return true;
                }
            }
        }
        return false;
    }
    public static void SetQuestReward(string inUrl)
    {
        JSONObject RewardSaveData = new JSONObject();

        if (PlayerPrefs.HasKey(QuestRewardKey))
        {
            String data = PlayerPrefs.GetString(QuestRewardKey);
            RewardSaveData = new JSONObject(data);

            //檢查資料是否已存在
            for (int j = 0; j < RewardSaveData.Count; j++)
            {
                // An already recorded key returns here without rewriting PlayerPrefs, so this
                // method never adds a duplicate.
                if (RewardSaveData[j].str == inUrl)
                {
                    return;
                }
            }
        }

        // The new key is appended to the loaded array, or to an empty one when nothing was stored,
        // and written out at once with PlayerPrefs.Save.
        RewardSaveData.Add(inUrl);
        PlayerPrefs.SetString(QuestRewardKey, RewardSaveData.ToString());
        PlayerPrefs.Save();
    }

    private static bool CheckedInTime(AnnounceTableData data)
    {
        // Both dates use the fixed pattern yyyyMMddHHmm, year down to minute with no separators.
        // Empty or malformed text throws FormatException to the caller.
        System.IFormatProvider format = new System.Globalization.CultureInfo("zh-TW", true);

        DateTime dateStart = DateTime.ParseExact(data.DateStart, "yyyyMMddHHmm", format);
        DateTime dateEnd = DateTime.ParseExact(data.DateEnd, "yyyyMMddHHmm", format);
        double beginTime = (Util.DateTimeHelper.DateTimeNow - dateStart).TotalSeconds;
        double endTime = (Util.DateTimeHelper.DateTimeNow - dateEnd).TotalSeconds;

        // Start is inclusive and end is exclusive: a row is in time when now is at or after
        // DateStart and strictly before DateEnd.
        return beginTime >= 0 && endTime < 0;
    }
    public static void OnOpenPanel(AnnounceTableData data)
    {
        // Every case runs inside this try. An unknown PanelName (Enum.Parse throws), a non-numeric
        // PanelPage (int.Parse throws) or any panel error therefore ends in the log below instead
        // of propagating.
        try
        {
            AnnouncePanelName targetPanelName = (AnnouncePanelName)Enum.Parse(typeof(AnnouncePanelName), data.PanelName);
            switch (targetPanelName)
            {
                case AnnouncePanelName.Battle:
                    // An empty PanelPage counts as page 2, the regular battle menu, and any other
                    // page number opens the event panel. Each branch first checks its system lock
                    // and shows only the lock message when it is locked.
                    int currentPage = string.IsNullOrEmpty(data.PanelPage)?2:int.Parse(data.PanelPage);
                    // 正規戰鬥
                    if (currentPage == 2) {
                        if (SystemSwitchHelper.IsLock(eSystemSwitchType.MainQuest))
                        {
                            SystemSwitchHelper.ShowLockMessage();
                            break;
                        }
                        var __questPanel = CanvasControl.Instance.ShowPanel<BattleMenuNewPanel>("UGuiPrefabs/BattleMenuNewPanel");
                        __questPanel.Refresh();
                    } else {
                        if (SystemSwitchHelper.IsLock(eSystemSwitchType.ActivityQuest))
                        {
                            SystemSwitchHelper.ShowLockMessage();
                            break;
                        }
                        var __eventPanel = CanvasControl.Instance.ShowPanel<BaseEventPanel>("UGuiPrefabs/BaseEventPanel");
                        __eventPanel.Refresh();
                    }
                    break;
                case AnnouncePanelName.Lottery:
                    var __gashaponPanel = CanvasControl.Instance.ShowPanel<GashaponPanel>("UGuiPrefabs/GashaponPanel");
                    __gashaponPanel.Refresh();
                    break;

			    case AnnouncePanelName.Mission:
				    var __gameQuestHintPanel = CanvasControl.Instance.ShowPanel<GameQuestHintPanel>("UGuiPrefabs/GameQuestHintPanel");
                    // An empty PanelPage opens page 3 here; the Friend case below uses 2.
                    __gameQuestHintPanel.SetDefaultPage(string.IsNullOrEmpty(data.PanelPage)?3:int.Parse(data.PanelPage));
				    break;

                case AnnouncePanelName.Adventure:
                    var __MapPanel = CanvasControl.Instance.ShowPanel<MapPanel>("UGuiPrefabs/MapPanel");
                    __MapPanel.Refresh();
                    break;

                case AnnouncePanelName.Friend:
                    var __panel = CanvasControl.Instance.ShowPanel<FriendInfoPanel>("UGuiPrefabs/FriendInfoPanel");
                    __panel.SetDefaultPage(string.IsNullOrEmpty(data.PanelPage) ? 2 : int.Parse(data.PanelPage));
                    break;

                case AnnouncePanelName.BackPack:
                    SystemSwitchHelper.ShowBackpackPanel(BackpackPanel.eBackpackPage.Equip);
                    break;

                case AnnouncePanelName.Achievement:
                    UIAudioHelper.Play(eAudioType.Enter);
                    // When a server sync is allowed, the flag is cleared first and the panel opens
                    // only in the RefreshAchiFlags callback. While the flag stays false, later
                    // requests open the panel at once without refreshing.
                    if (MainGameBasePanel.Instance.bCanSyncServer)
                    {
                        MainGameBasePanel.Instance.bCanSyncServer = false;
                        ManagerSave.Flags.RefreshAchiFlags(() =>
                        {
                            var AchievementPanel = CanvasControl.Instance.ShowPanel<AchievementInfoPanel>("UGuiPrefabs/AchievementInfoPanel");
                            if (AchievementPanel)
                            {
                                AchievementPanel.Refresh();
                            }
                        });
                    }
                    else
                    {
                        var AchievementPanel = CanvasControl.Instance.ShowPanel<AchievementInfoPanel>("UGuiPrefabs/AchievementInfoPanel");
                        if (AchievementPanel != null)
                        {
                            AchievementPanel.Refresh();
                        }
                    }
                    break;

                case AnnouncePanelName.DailyAchi:
                    UIAudioHelper.Play(eAudioType.Enter);
                    // Same sync rule as Achievement, applied to the daily panel.
                    if (MainGameBasePanel.Instance.bCanSyncServer)
                    {
                        MainGameBasePanel.Instance.bCanSyncServer = false;
                        ManagerSave.Flags.RefreshAchiFlags(() =>
                        {
                            var DailyPanel = CanvasControl.Instance.ShowPanel<DailyInfoPanel>("UGuiPrefabs/DailyInfoPanel");
                            if (DailyPanel)
                            {
                                DailyPanel.Refresh();
                            }
                            return;
                        });
                    }
                    else
                    {
                        var DailyPanel = CanvasControl.Instance.ShowPanel<DailyInfoPanel>("UGuiPrefabs/DailyInfoPanel");
                        if (DailyPanel != null)
                        {
                            DailyPanel.Refresh();
                            return;
                        }
                    }
                    break;
                case AnnouncePanelName.EquipReform:
                    var EquipReformPanel = CanvasControl.Instance.ShowPanel<EquipReformPanel>("UGuiPrefabs/EquipReformPanel");
                    EquipReformPanel.Refresh(null, null);
                    break;

                case AnnouncePanelName.Mix:
                    var MixItemPanel = CanvasControl.Instance.ShowPanel<MixItemPanel>("UGuiPrefabs/MixItemPanel");
                    MixItemPanel.Refresh();
                    break;

                case AnnouncePanelName.Recipe:
                    var RecipesPanel = CanvasControl.Instance.ShowPanel<RecipesPanel>("UGuiPrefabs/RecipesPanel");
                    break;

                case AnnouncePanelName.Announce:
                    var announcePanel = CanvasControl.Instance.ShowPanel<AnnouncePanel>("UGuiPrefabs/AnnouncePanel");
                    announcePanel.Refresh(data);
                    break;

                case AnnouncePanelName.Store:
                    // Crystal is kept when PanelPage is empty, null or not an EShopPage name,
                    // because the inner catch swallows the parse error.
                    var PanelPage = ShopPanel.EShopPage.Crystal;
                    try
                    {
                        PanelPage = (ShopPanel.EShopPage)Enum.Parse(typeof(ShopPanel.EShopPage), data.PanelPage);
                    }
                    catch { }
                    SystemSwitchHelper.ShowShopPanel(PanelPage);
                    break;
                case AnnouncePanelName.OpenUrl:
                    // AnnouncData is a localization key, and its message text is what gets opened.
                    Application.OpenURL(LocalizeManager.Instance.GetMessage(data.AnnouncData));
                    break;
                case AnnouncePanelName.Despatch:
                    var DespatchPanel = CanvasControl.Instance.ShowPanel<DespatchPanel>("UGuiPrefabs/DespatchPanel");
                    DespatchPanel.Show();
                    break;
                case AnnouncePanelName.AnnounceDetail:
                    // PanelPage holds the Id of another announcement row. Nothing opens when no
                    // row has that Id, and a null PanelPage throws into the outer catch.
                    var targetData = AnnounceTableData.GetTableData(data.PanelPage.ToString());
                    if (targetData != null)
                    {
                        var AnnounceDetailPanel = CanvasControl.Instance.ShowPanel<AnnounceDetailPanel>("UGuiPrefabs/AnnounceDetailPanel");
                        if (AnnounceDetailPanel != null)
                        {
                            AnnounceDetailPanel.OnRefresh(targetData);
                        }
                    }
                    break;
            }
        }
        catch
        {
            Debug.Log("panel name error");
        }
    }
}
