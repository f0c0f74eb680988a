/*
 * Loads game content either from Unity's Resources folders or from asset bundles through
 * AssetBundleManager, and the simulation flags choose the source for each call. Startup runs
 * Initialize, which prepares the manifest. It then either reads game data directly or downloads
 * every needed bundle behind a loading panel, and only after that initializes the table classes.
 * Later callers fetch prefabs, sprites, textures and table text through coroutine helpers that
 * hand results to callbacks. Map bundles are loaded and unloaded on demand, and the last loaded
 * map is remembered for unloading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using UGui;
using AssetBundles;

public class ManagerBundle : MonoBehaviour
{
    /// <summary>
    /// Prefix shared by map bundles: a map bundle name is this prefix plus the map name, and the
    /// download step skips any bundle whose name contains it.
    /// </summary>
    public const string MapAssetName = "map";

    /// <summary>
    /// PlayerPrefs key set to 1 after the first download that fetched anything; its presence
    /// switches later analytics events from the first-download label to the regular one.
    /// </summary>
    public const string EverDownloadedKey = "FirstDownload";

    // 是否直接使用Stuido路徑
    public bool SimulationNoBundle = false;
    // 是否使用Assetbundle讀取Table_Data 檔案
    public bool GameDataNoBundle = false;
    // 需要被判定為table的Bundle名單
    public List<string> TableBundleList = null;

    /// <summary>
    /// Base URL handed to AssetBundleManager in Init, so it has to be set before Awake runs.
    /// </summary>
    public string BundleHttpPosition;
    /// <summary>
    /// Static instance set by the first ManagerBundle to run Init; later instances leave it
    /// unchanged.
    /// </summary>
    public static ManagerBundle GameBundle = null;

    /// <summary>
    /// Placeholders shown by the GetSpriteAsync and GetSpriteMap overloads while a load is pending:
    /// EmptySprite when bDefaultEmpty is true, BlackSprite otherwise.
    /// </summary>
    public Sprite EmptySprite;
    public Sprite BlackSprite;

    /// <summary>
    /// Bundle name from the most recent LoadMap call, used by UnLoadMap when it gets no map name;
    /// ClearTempLastMap empties it.
    /// </summary>
    private string mLastMapAsset = string.Empty;

    void Awake() { Init(); }

    void Init()
    {
        // Only the first instance registers itself and sets the bundle URL; a second ManagerBundle
        // does nothing here.
        if(GameBundle != null) { return; }
        GameBundle = this;
        AssetBundleManager.SetSourceAssetBundleURL(BundleHttpPosition);
    }

    /// <summary>
    /// Startup coroutine that callers should yield on before using the table classes, because their
    /// Init calls at the end run only after game data has been read.
    /// </summary>
    public IEnumerator Initialize()
    {
        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundleManager.Initialize();

        // A null request means there is nothing to wait for.
        if (request != null)
        {
            yield return StartCoroutine(request);
        }

        // Stops before loading anything when manifest setup reported an error, so the table
        // classes are not initialized in that case.
        if(AssetBundleManager.bError)
        {
            yield break;
        }

        // Sets the variant used when resolving variant bundles in every later load.
        AssetBundleManager.ActiveVariants = new string[]{ "zhtw" };
        // Bundles are skipped and game data is read straight away only in simulation with
        // GameDataNoBundle set. Otherwise DownloadAssetBundles fetches the bundles and then reads
        // the game data itself.
        if (AssetBundleManager.IsSimulateAssetBundle && GameDataNoBundle)
        {
            yield return StartCoroutine(ManagerData.GameData.ReadFile());
        }
        else
        {
            yield return StartCoroutine(DownloadAssetBundles());
        }
        // The table classes are initialized only after the game data read on either branch has
        // finished.
        TutorialTableData.Init();
        AnnounceTableData.Init();
        AlbumPetTableData.Init();
        AlbumEnemyTableData.Init();
        AlbumStoryTableData.Init();
        SystemSwitchTableData.Init();
        EventLockerTableData.Init();
        GuildItemTableData.Init();
        ZalviMex.BattleHelper.InitParameter();
    }

    /// <summary>
    /// Downloads in three phases on one loading panel. First it queries sizes for uncached bundles
    /// with a one-step-per-bundle bar. Then it issues a load request for every selected bundle.
    /// Last, a byte-based progress loop runs until AssetBundleManager reports all downloads done.
    /// It ends by reading game data, unless the loaded-bundle check fails and sets bError.
    /// </summary>
    private IEnumerator DownloadAssetBundles()
    {
        LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
        panel.Refresh(LoadingParam.AssetBundleParam);
        panel.SetDescription(LocalizeManager.Instance.GetMessage("Download_StartUI"));
        panel.ReSetBar(1, eLoadingPercent.Percent);
        panel.ShowBar();
        // Yields a frame so the panel can render before the manifest scan.
        yield return new WaitForEndOfFrame();

        string[] assetBundlesName = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();
        List<string> loadBundleAll = new List<string>();
        for (int i = 0; i < assetBundlesName.Length; i++)
        {
            string bundleName = assetBundlesName[i];
            // This is a substring match: any bundle whose name contains the prefix, such as
            // mapforest, is left out here and left for LoadMap.
            if (bundleName.Contains(MapAssetName))
            {
                //地圖圖片先不更新，在戰鬥因素資料載入時去Load需要的
                continue;
            }
            // Keeps only bundles listed in TableBundleList when SimulationNoBundle is set and
            // GameDataNoBundle is clear. The Contains call runs whenever GameDataNoBundle is
            // false, so TableBundleList must be non-null then.
            if (!GameDataNoBundle && !TableBundleList.Contains(bundleName) && SimulationNoBundle)
            {
                //在Simultor 模擬模式下 不用載入預設沒有啟用的主題資料
                continue;
            }
            loadBundleAll.Add(bundleName);
        }

        yield return new WaitForEndOfFrame();

        // Only bundles not yet cached count toward sizes and progress; cached ones are still
        // requested below.
        List<string> realDownloadAsset = AssetBundleManager.GetNoCachedAssetName(loadBundleAll);

        int downloadCount = realDownloadAsset.Count;
        long totalSize = 0;
        Dictionary<string, long> sizeMap = new Dictionary<string, long>();

        if (downloadCount > 0)
        {
            // Each size query advances the bar one step, so with three uncached bundles the bar
            // goes 1/3, 2/3, 3/3.
            panel.ReSetBar(downloadCount, eLoadingPercent.OneByOne);
            for (int i = 0; i < downloadCount; i++)
            {
                string assetName = realDownloadAsset[i];
                long fileSize = AssetBundleManager.GetDownloadSize(assetName);
                totalSize += fileSize;
                // The per-bundle sizes are passed to GetDownloadProgress in the polling loop
                // below.
                sizeMap[assetName] = fileSize;

                yield return new WaitForEndOfFrame();
                panel.UpdateBar();
            }
            yield return new WaitForSeconds(0.2f);
        }

        // Timing starts at the load requests, so the measured duration excludes the size queries.
        float startTime = Time.realtimeSinceStartup;
        
        for (int i = 0; i < loadBundleAll.Count; i++)
        {
            string bundleName = loadBundleAll[i];
            // Requests every selected bundle, cached or not; the download map read next tells
            // whether any of them still needs fetching.
            AssetBundleManager.LoadAssetBundleAll(bundleName);
        }

        yield return new WaitForEndOfFrame();

        List<string> downloadList = AssetBundleManager.GetAllDownloadMap();
        if (downloadList.Count > 0)
        {
            panel.SetDescription(LocalizeManager.Instance.GetMessage("Download_Downloading"));

            // The bar switches to bytes with the total cast to int, so it relies on the total
            // staying within int range.
            panel.ReSetBar((int)totalSize, eLoadingPercent.Percent);
            panel.SetFileSize(totalSize, 0);
            panel.ShowFileSize();
            panel.ShowPercent(false);

            panel.ShowBar();
            yield return new WaitForEndOfFrame();

            // The do-while polls at least once and then every frame, updating the bar and the size
            // label with the current byte count.
            do
            {
                long nowSize = AssetBundleManager.GetDownloadProgress(sizeMap);

                panel.UpdateBar(nowSize);
                panel.SetFileSize(totalSize, nowSize);
                yield return new WaitForEndOfFrame();
            } while (!AssetBundleManager.IsAllDownloadDone());
            panel.UpdateBar(realDownloadAsset.Count);
            panel.SetDescription(LocalizeManager.Instance.GetMessage("Download_Finish"));

            yield return new WaitForEndOfFrame();
            panel.ShowPercent();
            panel.ShowFileSize(false);

            // After downloads finish, every selected bundle is checked. A failure sets bError and
            // ends the coroutine before game data is read.
            if (!AssetBundleManager.CheckLoadedAsset(loadBundleAll))
            {
                AssetBundleManager.bError = true;
                yield break;
            }
        }

        // Analytics are sent only when something was uncached at the start.
        if (downloadCount > 0)
        {
            float downloadTime = Time.realtimeSinceStartup - startTime;
            // Gives whole minutes after rounding seconds up: 125.3 s becomes 126, and 126 / 60 in
            // integer math gives 2.
            int mins = Mathf.CeilToInt(downloadTime) / 60;
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogTiming("Download",60, "Asset Bundle", realDownloadAsset.Count.ToString());
            // The key's presence decides which event label is sent; the key is written once, on
            // the first download.
            if(PlayerPrefs.HasKey(EverDownloadedKey))
            {
                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent("Download", "Asset Bundle", string.Format("{0} minutes",mins));
            }
            else
            {
                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent("Download", "Asset Bundle first", string.Format("{0} minutes", mins));
                PlayerPrefs.SetInt(EverDownloadedKey, 1);
            }
        }
        // Game data is read after bundles are available, on both the fresh-download and the
        // all-cached paths.
        yield return StartCoroutine(ManagerData.GameData.ReadFile());
    }

    //------------------------------讀取地圖圖檔的快取運作---------------------------
    public void LoadMap(string mapName)
    {
        // Empty names and simulation mode do nothing. Otherwise the bundle named map plus mapName,
        // for example mapforest, is requested and remembered so UnLoadMap can release it without a
        // name.
        if (string.IsNullOrEmpty(mapName)) { return; }
        if (AssetBundleManager.IsSimulateAssetBundle)
        {
            return;
        }
        string tempAssetName = MapAssetName + mapName;
        mLastMapAsset = tempAssetName;
        AssetBundleManager.LoadAssetBundleAll(tempAssetName);
    }

    /// <summary>
    /// Forgets the remembered map so a later UnLoadMap with no name does nothing; the bundle itself
    /// stays loaded.
    /// </summary>
    public void ClearTempLastMap()
    {
        mLastMapAsset = string.Empty;
    }

    /// <summary>
    /// Unloads the named map bundle, or the one from the latest LoadMap when mapName is null or
    /// empty. It does nothing in simulation or when neither name is known.
    /// </summary>
    public void UnLoadMap(string mapName)
    {
        if (AssetBundleManager.IsSimulateAssetBundle)
        {
            return;
        }
        
        string tempAssetName = string.Empty;

        // Falling back to mLastMapAsset does not clear it, so repeated calls without a name target
        // the same bundle.
        if (string.IsNullOrEmpty(mapName))
        {
            tempAssetName = mLastMapAsset;
        }
        else
        {
            tempAssetName = MapAssetName + mapName;
        }

        if (string.IsNullOrEmpty(tempAssetName))
        {
            return;
        }

        AssetBundleManager.UnloadAssetBundle(tempAssetName);
        Debug.Log("UnLoadMap: " + tempAssetName);
    }
    //------------------------------讀取地圖圖檔的快取運作---------------------------

    public void InstantiatePrefabAsync(E_BundleKind assetKind, string assetName, Action<GameObject> inCallback)
    {
        // Starts the load as a coroutine and returns at once; the callback receives the
        // instantiated copy or null.
        StartCoroutine(InstantiateGameObjectAsync(assetKind, assetName, inCallback));
    }

    /// <summary>
    /// Hands the callback an instantiated copy of the prefab, never the loaded asset itself.
    /// ScenePhotograph prefabs come from the per-map bundle named map plus assetName, and other
    /// kinds come from the bundle named after the lowercased kind.
    /// </summary>
    protected IEnumerator InstantiateGameObjectAsync(E_BundleKind assetKind, string assetName, Action<GameObject> inCallback)
    {
        GameObject newObject = null;
        // Empty names report null at once.
        if (string.IsNullOrEmpty(assetName))
        {
            if (inCallback != null) { inCallback(newObject); }
            yield break;
        }

        // Simulation reads from Resources through LoadResource, so kinds without a case there
        // yield null.
        if (AssetBundleManager.IsSimulateAssetBundle)
        {
            newObject = LoadResource<GameObject>(assetKind, assetName);
            if (newObject != null)
            {
                newObject = Instantiate<GameObject>(newObject);
            }
        }
        else
        {
            string assetBundleName = string.Empty;
            if (assetKind == E_BundleKind.ScenePhotograph)
            {
                assetBundleName = MapAssetName + assetName;
            }
            else
            {
                assetBundleName = GetAssetBundleTypeName(assetKind);
            }

            AssetBundleLoadAssetOperation request =
                AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));

            // On a null request this logs and returns without invoking inCallback.
            if (request == null)
            {
                Debug.LogError("Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".");
                yield break;
            }
            yield return StartCoroutine(request);

            GameObject prefab = request.GetAsset<GameObject>();
            if (prefab != null)
            {
                newObject = Instantiate<GameObject>(prefab);
            }
            else
            {
                Debug.LogError("Failed to GetAsset from request");
            }
        }

        if (inCallback != null) { inCallback(newObject); }
    }

    /// <summary>
    /// Starts BundleLoadDataFile as a coroutine on this component.
    /// </summary>
    public void GetDataFile(string assetBundleName, string assetName, Action<TextAsset> _function)
    {
        StartCoroutine(BundleLoadDataFile(assetBundleName, assetName, _function));
    }

    /// <summary>
    /// Loads one TextAsset from the named bundle and passes it to _function, which may receive null
    /// if the asset is missing. On a null request it logs and returns without calling _function.
    /// </summary>
    public IEnumerator BundleLoadDataFile(string assetBundleName, string assetName, Action<TextAsset> _function)
    {
        AssetBundleLoadAssetOperation request =
          AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));

        if (request == null)
        {
            ManagerInfo.ValvatecLog("BundleLoadDataFile", "Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
            yield break;
        }

        yield return StartCoroutine(request);
        
        TextAsset _file = request.GetAsset<TextAsset>();
        _function(_file);
    }

    /// <summary>
    /// Delivers a sprite from a kind-based bundle. In simulation, kinds outside TableBundleList
    /// come from Resources, while listed kinds still load from their bundle. Every path, including
    /// failure, ends by calling _function, with null when nothing loaded.
    /// </summary>
    public IEnumerator BundleSetSprite(string assetName, E_BundleKind assetKind, Action<Sprite> _function)
    {
        Sprite _file = null;
        if (string.IsNullOrEmpty(assetName))
        {
            _function(_file);
            yield break;
        }
        // 是模擬模式，而且不是在Table用的資料的話
        if (AssetBundleManager.IsSimulateAssetBundle && !IsTableBundleList(assetKind))
        {
            _file = LoadResource<Sprite>(assetKind, assetName);
        }
        else
        {
            string assetBundleName = GetAssetBundleTypeName(assetKind);
            AssetBundleLoadAssetOperation request =
                AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));

            if (request == null)
            {
                ManagerInfo.ValvatecLog("BundleLoadDataFile", "Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
                _function(_file);
                yield break;
            }
            yield return StartCoroutine(request);
            _file = request.GetAsset<Sprite>();
        }
        _function(_file);
    }

    //有時候會用到Texture2D而非Sprite的情況，因此多包一個Function給她，到時候判斷處使用。
    public IEnumerator BundleSetSprite(string assetName, E_BundleKind assetKind, Action<Texture2D> _sprite)
    {
        // Uses the same lookup as the Sprite overload but hands over the texture behind the
        // sprite, or null. A null request returns without calling _sprite.
        Sprite _file = null;

        if (string.IsNullOrEmpty(assetName))
        {
            _sprite(null);
            yield break;
        }

        if (AssetBundleManager.IsSimulateAssetBundle && !IsTableBundleList(assetKind))
        {
            _file = LoadResource<Sprite>(assetKind, assetName);
        }
        else
        {
            string assetBundleName = GetAssetBundleTypeName(assetKind);
            AssetBundleLoadAssetOperation request =
                AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));

            if (request == null)
            {
                ManagerInfo.ValvatecLog("BundleLoadDataFile", "Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
                yield break;
            }
            yield return StartCoroutine(request);
            _file = request.GetAsset<Sprite>();
        }
        _sprite(_file != null ? _file.texture : null);
    }
    
    /// <summary>
    /// In simulation this loads a Texture directly from Resources, while the bundle path loads a
    /// Sprite and passes on its texture; GetTexture goes through this overload.
    /// </summary>
    public IEnumerator BundleSetSprite(string assetName, E_BundleKind assetKind, Action<Texture> _sprite)
    {
        Texture _file = null;
        if (string.IsNullOrEmpty(assetName))
        {
            _sprite(_file);
            yield break;
        }

        if (AssetBundleManager.IsSimulateAssetBundle && !IsTableBundleList(assetKind))
        {
            _file = LoadResource<Texture>(assetKind, assetName);
        }
        else
        {
            string assetBundleName = GetAssetBundleTypeName(assetKind);
            AssetBundleLoadAssetOperation request =
                AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));

            if (request == null)
            {
                ManagerInfo.ValvatecLog("BundleLoadDataFile", "Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
                yield break;
            }
            yield return StartCoroutine(request);
            Sprite loadedSprite = request.GetAsset<Sprite>();
            _file = loadedSprite != null ? loadedSprite.texture : null;
        }
        _sprite(_file);
    }
    
    /// <summary>
    /// Map sprites: simulation without GameDataNoBundle reads from Resources under SceneryPath plus
    /// bundleName and a slash, and otherwise from the bundle named map plus bundleName. A null
    /// request returns without calling _function.
    /// </summary>
    public IEnumerator BuildSetMapSprite(string assetName, string bundleName, Action<Sprite> _function)
    {
        Sprite _file = null;
        if (string.IsNullOrEmpty(assetName))
        {
            _function(_file);
            yield break;
        }
        if (AssetBundleManager.IsSimulateAssetBundle && !GameDataNoBundle)
        {
            //DEBUG模式 使用Resource下地圖
            _file = Resources.Load<Sprite>(ManagerInfo.SceneryPath + bundleName + "/" + assetName);
        }
        else
        {
			bundleName = MapAssetName + bundleName;
            AssetBundleLoadAssetOperation request =
                AssetBundleManager.LoadAssetAsync(bundleName, assetName, typeof(Sprite));
            if (request == null)
            {
                ManagerInfo.ValvatecLog("BundleSetSprite", "Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + bundleName + ".", ManagerInfo.LogType.Error);
                yield break;
            }

            yield return StartCoroutine(request);

            _file = request.GetAsset<Sprite>();
        }
        _function(_file);
    }
    
    /// <summary>
    /// Waits on the Texture overload so callers can yield on it.
    /// </summary>
    public IEnumerator GetTexture(string assetName, E_BundleKind assetKind, Action<Texture> _tex)
    {
        yield return StartCoroutine(BundleSetSprite(assetName, assetKind, _tex));
    }
    
    /// <summary>
    /// Starts a sprite load with a callback and returns at once.
    /// </summary>
    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, Action<Sprite> inCallback)
    {
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, inCallback));
    }
    public IEnumerator GetSprite(string assetName, E_BundleKind assetKind, Action<Sprite> _sprite)
    {
        yield return StartCoroutine(BundleSetSprite(assetName, assetKind, _sprite));
    }

    // 在要和線上版本切換只在最外圍封裝
    public static T LoadResource<T>(E_BundleKind inType, string assetName) where T : UnityEngine.Object
    {
        // Maps each kind to a Resources folder and loads assetName from it; kinds without a case,
        // and missing assets, give null.
        T result = default(T);
        switch(inType)
        {
            case E_BundleKind.Icon_Chapters:
                result = Resources.Load<T>("icons/chapters/" + assetName);
                break;

            case E_BundleKind.Icon_Characters:
                result = Resources.Load<T>("icons/characters/" + assetName);
                break;

            case E_BundleKind.Icon_Equips:
                result = Resources.Load<T>("icons/equips/" + assetName);
                break;

            case E_BundleKind.Icon_Items:
                result = Resources.Load<T>("icons/items/" + assetName);
                break;

            case E_BundleKind.Icon_Materials:
                result = Resources.Load<T>("icons/materials/" + assetName);
                break;

            case E_BundleKind.Icon_ShopItem:
                result = Resources.Load<T>("icons/shopitems/" + assetName);
                break;

            case E_BundleKind.Icon_Others:
                result = Resources.Load<T>("icons/others/" + assetName);
                break;

            case E_BundleKind.Icon_Base:
                result = Resources.Load<T>("icons/base/" + assetName);
                break;

            case E_BundleKind.Icon_Achievement:
                result = Resources.Load<T>("icons/achievement/" + assetName);
                break;

            case E_BundleKind.Icon_Tickets:
                result = Resources.Load<T>("icons/tickets/" + assetName);
                break;

            case E_BundleKind.Icon_Event:
                result = Resources.Load<T>("icons/event/" + assetName);
                break;

            case E_BundleKind.Icon_RaidEvent:
                result = Resources.Load<T>("icons/raidevent/" + assetName);
                break;

            case E_BundleKind.Chapters:
                result = Resources.Load<T>("pictures/chapters/" + assetName);
                break;

            case E_BundleKind.Characters:
                result = Resources.Load<T>("pictures/characters/" + assetName);
                break;

            case E_BundleKind.Equips:
                result = Resources.Load<T>("pictures/equips/" + assetName);
                break;

            case E_BundleKind.Items:
                result = Resources.Load<T>("pictures/items/" + assetName);
                break;

            case E_BundleKind.Materials:
                result = Resources.Load<T>("pictures/materials/" + assetName);
                break;

            case E_BundleKind.ShopItems:
                result = Resources.Load<T>("pictures/shopitems/" + assetName);
                break;

            case E_BundleKind.Shops:
                result = Resources.Load<T>("pictures/shop/" + assetName);
                break;

            case E_BundleKind.Base:
                result = Resources.Load<T>("pictures/base/" + assetName);
                break;

            case E_BundleKind.Event:
                result = Resources.Load<T>("pictures/event/" + assetName);
                break;

            case E_BundleKind.RaidEvent:
                result = Resources.Load<T>("pictures/raidevent/" + assetName);
                break;

            case E_BundleKind.Gacha:
                result = Resources.Load<T>("pictures/gacha/" + assetName);
                break;

            case E_BundleKind.ArtNickName:
                // These kinds use ManagerInfo path prefixes instead of fixed folder strings.
                result = Resources.Load<T>(ManagerInfo.NickNamePicture + assetName);
                break;

            case E_BundleKind.ScenePhotograph:
                result = Resources.Load<T>(ManagerInfo.SceneryPath + assetName);
                break;

            case E_BundleKind.Banner:

                result = Resources.Load<T>(ManagerInfo.BannerPicture + assetName);
                break;
            case E_BundleKind.Cosplay:
                result = Resources.Load<T>("pictures/cosplay/" + assetName);
                break;

            case E_BundleKind.Icon_Cosplay:
                result = Resources.Load<T>("icons/cosplay/" + assetName);
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// The bundle name is the enum name lowercased, so Icon_Chapters becomes icon_chapters;
    /// IsTableBundleList uses the same rule.
    /// </summary>
    public static string GetAssetBundleTypeName(E_BundleKind inType)
    {
        return inType.ToString().ToLower();
    }

    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, Image inSprite, bool bDefaultEmpty = true)
    {
        if (inSprite == null) { return; }
        
        // Sets the placeholder at once. The callback replaces it only when a sprite loaded, so a
        // failed load leaves the placeholder showing.
        inSprite.sprite = bDefaultEmpty ? EmptySprite : BlackSprite;
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, delegate(Sprite outSprite) {
            if(outSprite != null) { inSprite.sprite = outSprite; }
        }));
    }

    /// <summary>
    /// Works like GetSpriteAsync but keeps the current sprite until the new one loads.
    /// </summary>
    public void GetSpriteAsyncNoDefault(string inSpriteName, E_BundleKind inKind, Image inSprite)
    {
        if (inSprite == null) { return; }

        StartCoroutine(BundleSetSprite(inSpriteName, inKind, delegate (Sprite outSprite) {
            if (outSprite != null) { inSprite.sprite = outSprite; }
        }));
    }

    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, UI2DSprite inSprite, bool bDefaultEmpty = true)
    {
        if (inSprite == null) { return; }

        // Same placeholder-then-replace flow, applied to the sprite2D field.
        inSprite.sprite2D = bDefaultEmpty ? EmptySprite : BlackSprite;
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, delegate(Sprite outSprite) {
            if (outSprite != null) { inSprite.sprite2D = outSprite; }
        }));
    }

    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, SpriteRenderer inRenderer, bool bDefaultEmpty = true)
    {
        if (inRenderer == null) { return; }

        // Same placeholder-then-replace flow, applied to the renderer's sprite.
        inRenderer.sprite = bDefaultEmpty ? EmptySprite : BlackSprite;
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, delegate (Sprite outSprite) {
            if (outSprite != null) { inRenderer.sprite = outSprite; }
        }));
    }

    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, Sprite inSprite)
    {
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, delegate (Sprite outSprite) {
            if (outSprite != null) { inSprite = outSprite; }
        }));
    }

    /// <summary>
    /// Map version: sets the placeholder first, then fills it through BuildSetMapSprite from the
    /// map bundle.
    /// </summary>
    public void GetSpriteMap(string inSpriteName, string inMapName, Image inSprite, bool bDefaultEmpty = true)
    {
        if (inSprite == null) { return; }

        inSprite.sprite = bDefaultEmpty ? EmptySprite : BlackSprite;
        StartCoroutine(BuildSetMapSprite(inSpriteName, inMapName, delegate (Sprite outSprite) {
            if (outSprite != null) { inSprite.sprite = outSprite; }
        }));
    }

    /// <summary>
    /// Loads each listed sprite in turn and discards it. It waits on a flag set by the callback
    /// before starting the next, then invokes callback once every entry has reported.
    /// </summary>
    public IEnumerator ProcessLoadSprite(List<string> spriteList, E_BundleKind inKind, Action callback)
    {
        bool bSuccess = false;
        for(int i = 0; i < spriteList.Count; i++)
        {
            bSuccess = false;
            StartCoroutine(BundleSetSprite(spriteList[i], inKind, delegate (Sprite outSprite) {
                bSuccess = true;
            }));
            // The Sprite overload of BundleSetSprite calls its callback on every path, so this
            // wait also ends for missing assets. When a load finishes without yielding, the flag
            // is already set.
            while(!bSuccess) { yield return new WaitForEndOfFrame(); }
        }

        if(callback != null) { callback(); }
    }

    // 改編材質
    public static void ReAssignShader(GameObject inGameObject)
    {
        // For each child renderer, looks up the material's shader by name and assigns the result
        // back to the shared material, which affects every object using that material. Renderers
        // without a material, and shaders Shader.Find cannot resolve, only log a warning.
        if(inGameObject != null)
        {
            Renderer[] renderers = inGameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                if(renderers[i].sharedMaterial == null)
                {
                    Debug.LogWarning("Renderer have no material: " + renderers[i].name);
                    continue;
                }
                string shaderName = renderers[i].sharedMaterial.shader.name;
                Shader largeShader = Shader.Find(shaderName);
                if (largeShader != null)
                {
                    renderers[i].sharedMaterial.shader = largeShader;
                }
                else
                {
                    Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + renderers[i].name);
                }
            }
        }
    }

    /// <summary>
    /// Loads several table text files. With AssetBundleManager.IsGameDataNoBundle they come
    /// synchronously from Resources/Tables and missing files are dropped, so the list may be
    /// shorter than inFileNames. Otherwise they load one by one from the tables bundle.
    /// </summary>
    public void GetTableDatasAsync(string[] inFileNames, Action<List<TextAsset>> inCallback)
    {
        if(AssetBundleManager.IsGameDataNoBundle)
        {
            List<TextAsset> result = new List<TextAsset>();
            foreach(string tableFile in inFileNames)
            {
                string filePath = "Tables/" + tableFile;
                TextAsset tempAsset = Resources.Load(filePath) as TextAsset;
                if(tempAsset != null)
                {
                    result.Add(tempAsset);
                }
            }

            if(inCallback != null) { inCallback(result); }
        }
        else
        {
            StartCoroutine(ProcessBundleLoadDataFiles(inFileNames, delegate (List<TextAsset> inAssets) {
                if (inCallback != null) { inCallback(inAssets); }
            }));
        }
    }

    /// <summary>
    /// Loads the files strictly in order and waits for each, so the result keeps inFileNames order.
    /// A file whose request is null adds nothing, and a missing asset adds null.
    /// </summary>
    protected IEnumerator ProcessBundleLoadDataFiles(string[] inFileNames, Action<List<TextAsset>> inCallback)
    {
        List<TextAsset> result = new List<TextAsset>();
        foreach (string file in inFileNames)
        {
            yield return StartCoroutine(BundleLoadDataFile("tables", file, delegate (TextAsset inAsset) {
                result.Add(inAsset);
            }));
        }

        if (inCallback != null) { inCallback(result); }
    }

    /// <summary>
    /// Single-file version with the same Resources-or-tables-bundle choice; the Resources path
    /// calls back synchronously.
    /// </summary>
    public void GetTableDataAsync(string inFileName, Action<TextAsset> inCallback)
    {
        TextAsset result = null;
        if (AssetBundleManager.IsGameDataNoBundle)
        {
            string filePath = "Tables/" + inFileName;
            result = Resources.Load(filePath) as TextAsset;
            if (inCallback != null) { inCallback(result); }
        }
        else
        {
            StartCoroutine(ManagerBundle.GameBundle.BundleLoadDataFile("tables", inFileName, inCallback));
        }
    }
    
    /// <summary>
    /// Returns true when the lowercased kind name is in TableBundleList, which makes that kind load
    /// from bundles even in simulation. It returns false whenever GameDataNoBundle is set.
    /// </summary>
    public bool IsTableBundleList(E_BundleKind inKind)
    {
        // 如果有強制指定改讀檔案的話就一律讀檔
        if (GameDataNoBundle) { return false; }
        
        // 是否是需要強制判定成Table的資料清單
       string assetName = inKind.ToString().ToLower();
       return TableBundleList.Contains(assetName);
    }
}
