/*
 * Holds the game's static data tables in memory and answers lookups against them. ReadFile is a
 * coroutine that walks an ordered list of read requests, one per table. It loads each file either
 * from the "gamedata" asset bundle or from Resources, and hands the TextAsset to a reader that
 * replaces the matching list or dictionary. It advances a loading bar per request and sets IsReady
 * only after the last one. Most tables are static and shared by every instance; the map, ticket,
 * despatch, raid and system-lock lists belong to the instance that ran ReadFile. The getters then
 * search those lists by id, kind or enum ordinal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

using System;
using System.Linq;
using AssetBundles;

using UGui;
using Debug = UnityEngine.Debug;

/// <summary>
/// Component that keeps the first instance in the static GameData. Its getters read whatever the
/// last ReadFile run stored, so lookups made before IsReady is true see the initial empty lists.
/// </summary>
public class ManagerData : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by Init; only the first instance to run Awake or Init is stored
    /// here.
    /// </summary>
    public static ManagerData GameData = null;
    /// <summary>
    /// Backing flag for IsReady; ReadFile sets it to true after every request has been processed.
    /// </summary>
    static bool m_isReady = false;
    public static bool IsReady{ get{return m_isReady;} set{m_isReady = value;} }

    // Manager Datas
    static List<baseCharacter> dCharacters = new List<baseCharacter>();
    static List<baseEquip> dEquips = new List<baseEquip>();
    static List<baseItem> dItems = new List<baseItem>();
    static List<baseMaterial> dMaterials = new List<baseMaterial>();
    static List<baseSkill> dSkills = new List<baseSkill>();
    static List<baseEvent> dEvents = new List<baseEvent>();
    static List<baseConversation> dConversations = new List<baseConversation>();
    public static List<baseMix> dMixs = new List<baseMix>();
    static List<baseMission> dMissions = new List<baseMission>();
    static List<baseAchievement> dAchievement = new List<baseAchievement>();
    static List<baseSkilltree> dSkilltree = new List<baseSkilltree>();
    static List<baseAI> dEnemyAI = new List<baseAI>();
    static List<unitTips> dTips = new List<unitTips>();
    static Dictionary<string, float> gParameter = new Dictionary<string, float>();
    static List<baseParaBiscuit> dParaBiscuit = new List<baseParaBiscuit>();
    public static Dictionary<string, baseLocalMessage> dMessageList = new Dictionary<string, baseLocalMessage>();
    static List<baseLottery> dGachaData = new List<baseLottery>();
    static List<baseDaily> dDaily = new List<baseDaily>();
    static List<ShopProduct> dShop = new List<ShopProduct>();
    static List<baseShopItem> dShopItem = new List<baseShopItem>();
    static List<SkillSettingData> dSkillKindList = new List<SkillSettingData>();
    static List<baseLeader> dLeaderSkillList = new List<baseLeader>();
    static List<baseChocoRemind> dChocoRemindList = new List<baseChocoRemind>();
    static List<baseAlbumTeam> dAlbumTeam = new List<baseAlbumTeam>();
    static List<baseEventReward> dEventRewardList = new List<baseEventReward>();
    static List<baseDecoration> dDecorationList = new List<baseDecoration>();
    public static List<unitActivity> dActivityList = new List<unitActivity>();
    static List<unitGuildItem> dGuildItemList = new List<unitGuildItem>();
    static List<unitBattle> dBattleList = new List<unitBattle>();
    static List<unitNewStarReward> dNewStarList = new List<unitNewStarReward>();
    static List<unitCosplay> dCosplayList = new List<unitCosplay>();

    /// <summary>
    /// Instance fields, unlike the static tables above: ReadFile's callbacks fill them on the
    /// object running the coroutine, so they are only populated on that instance.
    /// </summary>
    public List<baseMap> dMap = new List<baseMap>();
    public List<baseTicket> dTicket = new List<baseTicket>();
    public List<baseDespatch> dDespatch = new List<baseDespatch>();
    public List<baseRaidEvent> dRaidEvent = new List<baseRaidEvent>();
    public List<baseRaidBoss> dRaidBoss = new List<baseRaidBoss>();

    /// <summary>
    /// Event ids gathered by ReadParameter from the SystemLock1..SystemLockN parameters, skipping
    /// any that read as 0.
    /// </summary>
    public List<int> dSystemOpenEventList = new List<int>();

    
    static int[][] dStarPrice;
    /// <summary>
    /// Per-class growth data, indexed by the integer value of E_GrowClass. ReadClass replaces it
    /// with the file contents; if GrowLists is read first, it fills it with blank entries instead.
    /// </summary>
    static List<baseClass> _growLists;
    /// <summary>
    /// Lazily creates one initialised baseClass per E_GrowClass value the first time it is read,
    /// unless ReadClass has already set the list. Callers index it by (int)E_GrowClass, so the enum
    /// values must run 0..n-1 and, after ReadClass, the file's entries must follow that same order.
    /// </summary>
    public static List<baseClass> GrowLists
    {
        get
        {
            if (_growLists != null)
                return _growLists;

            _growLists = new List<baseClass>();
            int classLen = Enum.GetValues(typeof(E_GrowClass)).Length;
            for (int i = 0; i < classLen; ++i)
            {
                baseClass growClass = new baseClass();
                growClass.Init();
                _growLists.Add(growClass);
            }

            return _growLists;
        }
    }

    /// <summary>
    /// Only registers this component if no singleton exists yet; a second instance stays alive but
    /// is not stored in GameData.
    /// </summary>
    void Awake()
    {
        if (GameData == null)
        {
            Init();
        }
    }
    /// <summary>
    /// Idempotent: once GameData is set, later calls, including from other instances, return
    /// without changing it.
    /// </summary>
    public void Init()
    {
        if (GameData != null)
        {
            return;
        }

        GameData = this;
    }

    /// <summary>
    /// Coroutine that must run to completion before data lookups are meaningful. It yields at least
    /// two frames per request, and its Stopwatch time includes those frame waits as well as bundle
    /// loading.
    /// </summary>
    public IEnumerator ReadFile()
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        // Requests are processed in this list order. Plain DataReadRequest entries use a custom
        // reader method below. AutoDataReadRequest entries hand a deserialised list to their
        // callback, which replaces the field outright instead of appending.
        List<DataReadRequest> requestList = new List<DataReadRequest>()
        {
            new DataReadRequest(  E_Datas.Tips, ReadTips ),
            new  AutoDataReadRequest<baseCharacter>( E_Datas.Characters, inDatas =>{  dCharacters = inDatas;} ),
            new  AutoDataReadRequest<baseEquip>( E_Datas.Equips, (inDatas) =>{  dEquips = inDatas;} ),
            new   AutoDataReadRequest<baseItem>( E_Datas.Items, (inDatas) =>  {  dItems = inDatas;} ),
            new   AutoDataReadRequest<baseMaterial>( E_Datas.Materials, (inDatas) =>  {  dMaterials = inDatas;} ),
            new   AutoDataReadRequest<baseShopItem>( E_Datas.ShopItems, inDatas => { dShopItem = inDatas; } ),
            new   AutoDataReadRequest<baseSkill>( E_Datas.Skills, (inDatas) =>  {  dSkills = inDatas;} ),
            new   AutoDataReadRequest<baseEvent>( E_Datas.Events, (inDatas) =>  {  dEvents = inDatas;} ),
            new DataReadRequest( E_Datas.Classes, ReadClass ),
            new   AutoDataReadRequest<baseConversation>( E_Datas.Conversation, (inDatas) =>  {  dConversations = inDatas;} ),
            new   AutoDataReadRequest<baseMission>( E_Datas.Missions, (inDatas) =>  {  dMissions = inDatas;} ),
            new   AutoDataReadRequest<baseMix>( E_Datas.Mix, (inDatas) =>  {  dMixs = inDatas;} ),
            new   AutoDataReadRequest<baseAchievement>( E_Datas.Achievement, (inDatas) =>  {  dAchievement = inDatas;} ),
            new   AutoDataReadRequest<baseSkilltree>( E_Datas.Skilltree, (inDatas) =>  { dSkilltree = inDatas; } ),
            new   AutoDataReadRequest<baseAI>( E_Datas.EnemyAI, (inDatas) =>  { dEnemyAI = inDatas; } ),
            new  DataReadRequest( E_Datas.Parameter, ReadParameter ),
            new         AutoDataReadRequest<ShopProduct>( E_Datas.Shop, inDatas =>  { dShop = inDatas; } ),
            new  DataReadRequest( E_Datas.Dailys, ReadDaily ),
            new DataReadRequest( E_Datas.Message, ReadLocalMessage ),
            new   AutoDataReadRequest<SkillSettingData>( E_Datas.SkillSetting, inDatas => { dSkillKindList = inDatas; } ),
            new   AutoDataReadRequest<baseLottery>( E_Datas.Lottery, inDatas => { dGachaData = inDatas; } ),
            new   AutoDataReadRequest<baseLeader>( E_Datas.LeaderSkill, inDatas => { dLeaderSkillList = inDatas; } ),
            new   AutoDataReadRequest<baseChocoRemind>( E_Datas.ChocoRemind, inDatas => { dChocoRemindList = inDatas; } ),
            new   AutoDataReadRequest<baseAlbumTeam>( E_Datas.AlbumTeam, inDatas => { dAlbumTeam = inDatas; } ),
            new   AutoDataReadRequest<baseEventReward>( E_Datas.EventReward, inDatas => { dEventRewardList = inDatas; } ),
            new   AutoDataReadRequest<baseDecoration>( E_Datas.Decoration, inDatas => { dDecorationList = inDatas; } ),
            new   AutoDataReadRequest<baseMap>( E_Datas.Map, inDatas => { dMap = inDatas; } ),
            new   AutoDataReadRequest<baseTicket>( E_Datas.Ticket, inDatas => { dTicket = inDatas; } ),
            new   AutoDataReadRequest<baseDespatch>( E_Datas.Despatch, inDatas => { dDespatch = inDatas; } ),
            new   AutoDataReadRequest<unitActivity>( E_Datas.Activity, inDatas => { dActivityList = inDatas; } ),
            new   AutoDataReadRequest<baseRaidEvent>( E_Datas.RaidEvent, inDatas => { dRaidEvent = inDatas; } ),
            new   AutoDataReadRequest<baseRaidBoss>( E_Datas.RaidBoss, inDatas => { dRaidBoss = inDatas; } ),
            new   AutoDataReadRequest<unitGuildItem>( E_Datas.GuildItem, inDatas => { dGuildItemList = inDatas; } ),
            new   AutoDataReadRequest<unitBattle>( E_Datas.NewBattle, inDatas => { dBattleList = inDatas; } ),
            new   AutoDataReadRequest<unitNewStarReward>( E_Datas.NewStarReward, inDatas => { dNewStarList = inDatas; } ),
            new   AutoDataReadRequest<unitCosplay>( E_Datas.Cosplay, inDatas => { dCosplayList = inDatas; } ),
        };

        // The loading panel is optional; every bar update below is skipped when it is not found.
        var panel = CanvasControl.Instance.FindPanel<LoadingPanel>();
        if (panel != null)
        {
            // Bar length equals the request count, so each UpdateBar call after a request moves it
            // one step.
            panel.ReSetBar(requestList.Count, eLoadingPercent.OneByOne);
            panel.ShowBar();
        }

        foreach (var request in requestList)
        {
            if (panel != null)
                panel.SetDescription("Asset reading: " + request.Data);

            // Waiting for the end of frame lets the panel draw the new description before the
            // possibly slow read begins.
            yield return new WaitForEndOfFrame();

            // With bundles enabled, the read waits on the bundle loader coroutine, which passes
            // the asset to request.FileReader. Otherwise the TextAsset is loaded synchronously
            // from Resources under the same asset name.
            if (AssetBundleManager.IsGameDataNoBundle == false)
            {
                yield return StartCoroutine(ManagerBundle.GameBundle.BundleLoadDataFile("gamedata", request.GetAssetName(), request.FileReader));
            }
            else
            {
                var file = Resources.Load<TextAsset>(request.GetAssetName());
                request.FileReader(file);               
            }

            if (panel != null)
                panel.UpdateBar(0f);

            yield return new WaitForEndOfFrame();
        }

        sw.Stop();

        yield return new WaitForEndOfFrame();

        Debug.Log("Read all datas done! Spend time:" + sw.ElapsedMilliseconds + " ms");

        // Set last, so a caller polling IsReady only sees true after every table above has been
        // replaced.
        IsReady = true;
    }

    /// <summary>
    /// Decodes the class file text to a JSON string and replaces the whole growth list with its
    /// Datas. GrowLists is then indexed by E_GrowClass against this list.
    /// </summary>
    void ReadClass(TextAsset _file)
    {
        //Read Class
        var classData = _file.text;
        var strClassData = valvatecCryptography.BinaryToObject(classData).ToString();

        var allClass = JsonUtility.FromJson<ClassDatas>(strClassData);
        _growLists = allClass.Datas;
    }

    /// <summary>
    /// Decodes the tips file and rebuilds dTips, wrapping each baseTips record in a new unitTips.
    /// Clearing first keeps a repeated read from duplicating entries.
    /// </summary>
    void ReadTips(TextAsset inAsset)
    {
        var classData = inAsset.text;
        var strTips = valvatecCryptography.BinaryToObject(classData).ToString();

        var allTips = JsonUtility.FromJson<ListData<baseTips>>(strTips);

        dTips.Clear();

        foreach (var tips in allTips.Datas)
        {
            var newTips = new unitTips();
            newTips.Info = tips;
            dTips.Add(newTips);
        }
    }

    /// <summary>
    /// Calls LoadIcon on each tip currently in dTips. It only has work to do after the Tips request
    /// has filled the list.
    /// </summary>
    public void LoadTipIcons()
    {
        foreach (var tip in dTips)
        {
            tip.LoadIcon();
        }
    }

    /// <summary>
    /// Rebuilds three collections from one decoded JSON object: the Parameter array becomes the
    /// gParameter key/value map, the Biscuit array becomes dParaBiscuit, and the SystemLock
    /// parameters become dSystemOpenEventList. All three are cleared first so a re-read starts
    /// empty.
    /// </summary>
    void ReadParameter(TextAsset _file)
    {
        gParameter.Clear();
        dParaBiscuit.Clear();
        dSystemOpenEventList.Clear();

        var classData = _file.text;
        var strParameterData = valvatecCryptography.BinaryToObject(classData).ToString();
        JSONObject jsonParameterDataList = new JSONObject(strParameterData);

        for (int i = 0; i < jsonParameterDataList["Parameter"].Count; i++)
        {
            var parameter = new baseParameter();
            parameter.Init(jsonParameterDataList["Parameter"][i]);
            // Dictionary.Add throws if the same ParaKey appears twice in the file, which would
            // stop this reader partway through.
            gParameter.Add(jsonParameterDataList["Parameter"][i]["ParaKey"].str, jsonParameterDataList["Parameter"][i]["ParaValue"].f);
        }

        for (int i = 0; i < jsonParameterDataList["Biscuit"].Count; i++)
        {
            var biscuit = new baseParaBiscuit();
            biscuit.Init(jsonParameterDataList["Biscuit"][i]);
            dParaBiscuit.Add(biscuit);
        }

        // This runs after the loop above, because GetParameterInt reads from gParameter. A missing
        // SystemLockNum logs a warning and yields 0, so no ids are added.
        var lockNum = GetParameterInt("SystemLockNum");
        for (var i = 0; i < lockNum; ++i)
        {
            // Keys are 1-based: with SystemLockNum = 3 this reads SystemLock1, SystemLock2 and
            // SystemLock3.
            var key = string.Format("{0}{1}", "SystemLock", i + 1);
            var eventId = GetParameterInt(key);
            // A missing SystemLockN key also reads as 0, so ids that are absent or zero are both
            // left out of the list.
            if (eventId != 0)
                dSystemOpenEventList.Add(eventId);
        }
    }

    /// <summary>
    /// The whole daily file becomes a single baseDaily, so after a read dDaily holds exactly one
    /// entry.
    /// </summary>
    void ReadDaily(TextAsset _file)
    {
        dDaily.Clear();

        var classData = _file.text;
        var strDailyData = valvatecCryptography.BinaryToObject(classData).ToString();
        JSONObject jsonDailyDataList = new JSONObject(strDailyData);

        var daily = new baseDaily();
        daily.Init(jsonDailyDataList);
        dDaily.Add(daily);
    }

    /// <summary>
    /// Replaces the message dictionary with the reader's Datas, then notifies LocalizeManager so it
    /// can react to the new messages.
    /// </summary>
    void ReadLocalMessage(TextAsset _file)
    {
        LocalizeDataReader MessageData = new LocalizeDataReader(_file);
        dMessageList = MessageData.Datas;

        LocalizeManager.Instance.OnReadLocalMessage();
    }

    public List<baseCharacter> DataCharacters
    {
        get { return dCharacters; }
    }

    public List<baseEquip> DataEquips
    {
        get { return dEquips; }
    }

    public List<baseItem> DataItems
    {
        get { return dItems; }
    }

    public List<baseMaterial> DataMaterials
    {
        get { return dMaterials; }
    }

    public List<baseLottery> DataGachas
    {
        get { return dGachaData; }
    }

    /// <summary>
    /// Like the other id getters here, this uses List.Find: a linear scan that returns the first
    /// match, or the type's default when no entry has that ID.
    /// </summary>
    public baseCharacter GetCharacter(int _dataID)
    {
        return dCharacters.Find(x => x.ID == _dataID);
    }

    public baseSkill GetSkill(int _dataID)
    {
        return dSkills.Find(x => x.ID == _dataID);
    }

    public baseEquip GetEquip(int _dataID)
    {
        return dEquips.Find(x => x.ID == _dataID);
    }

    public baseItem GetItem(int _dataID)
    {
        return dItems.Find(x => x.ID == _dataID);
    }

    public baseMaterial GetMaterial(int _dataID)
    {
        return dMaterials.Find(x => x.ID == _dataID);
    }

    public baseEvent GetEvent(int _dataID)
    {
        return dEvents.Find(x => x.ID == _dataID);
    }

    /// <summary>
    /// Sorts dEvents into the two cached lists. An event has one Kind, so it can land in at most
    /// one of them.
    /// </summary>
    protected void SplitEvents()
    {
        _allActivityEvents = new List<baseEvent>();
        _allMainBattleEvents = new List<baseEvent>();

        for(int i = 0; i < dEvents.Count; i++)
        {
            var e = dEvents[i];

            // Activity events are kept only when bActivityBattle is set; other activity events are
            // excluded.
            if(e.Kind == E_EventKind.Activity && e.bActivityBattle)
            {
                _allActivityEvents.Add(e);
            }
            
            // Battle events are kept only when Enable is set.
            if(e.Kind == E_EventKind.Battle && e.Enable)
            {
                _allMainBattleEvents.Add(e);
            }
        }
    }

    protected List<baseEvent> _allActivityEvents;
    /// <summary>
    /// Built on first access from whatever dEvents holds at that moment. The cache is not rebuilt
    /// when the Events request later replaces dEvents, so it should first be read after ReadFile
    /// completes.
    /// </summary>
    public List<baseEvent> AllActivityEvents
    {
        get
        {
            if (_allActivityEvents != null)
                return _allActivityEvents;

            SplitEvents();
            return _allActivityEvents;
        }
    }

    protected List<baseEvent> _allMainBattleEvents;
    public List<baseEvent> AllMainBattleEvents
    {
        get
        {
            if (_allMainBattleEvents != null)
                return _allMainBattleEvents;

            SplitEvents();
            return _allMainBattleEvents;
        }
    }

    /// <summary>
    /// Returns a new list of enabled main battle events whose chapter matches, in dEvents order; it
    /// is empty when none match.
    /// </summary>
    public List<baseEvent> GetMainBattleEventsByChapterIndex(int chapterindex)
    {
        var reList = new List<baseEvent>();

        var allBattleEvents = AllMainBattleEvents;
        for (var i = 0; i < allBattleEvents.Count; ++i)
        {
            var battle = allBattleEvents[i];
            // Chapters are compared as text: chapterindex 1 becomes "1", so an event stored with
            // CharterIndex "01" would not match.
            if (battle.CharterIndex == chapterindex.ToString())
            {
                reList.Add(battle);
            }
        }
        return reList;
    }
    /// <summary>
    /// Returns the first enabled main battle event whose chapter and stage text both match, or the
    /// type's default when none does.
    /// </summary>
    public baseEvent GetMainBattleEventsByChapterAndStage(int chapterindex, int stageindex)
    {
        var allBattleEvents = AllMainBattleEvents;
        for (int i = 0; i < allBattleEvents.Count; ++i)
        {
            var battle = allBattleEvents[i];
            if (battle.CharterIndex == chapterindex.ToString()
                && battle.StageIndex == stageindex.ToString())
            {
                return battle;
            }
        }
        return default(baseEvent);
    }

    /// <summary>
    /// Activity battle events of one chapter. When inCanPlayOnly is true, each candidate must also
    /// pass EventHelper.CheckEventPreCondition to be included.
    /// </summary>
    public List<baseEvent> GetActivityBattleEventsByChapterIndex(int chapterindex, bool inCanPlayOnly = false)
    {
        var reList = new List<baseEvent>();

        var allActEvents = AllActivityEvents;
        for (int i = 0; i < allActEvents.Count; ++i)
        {
            var battle = allActEvents[i];
            if (battle.CharterIndex == chapterindex.ToString())
            {
                if (inCanPlayOnly)
                {
                    var pass = Util.EventHelper.CheckEventPreCondition(battle);
                    if (!pass)
                        continue;
                }

                reList.Add(battle);
            }
        }

        return reList;
    }
    /// <summary>
    /// Highest numeric chapter among enabled main battle events, never below 1.
    /// </summary>
    public int GetMainBattleEventMaxChapterIndex()
    {
        var maxChapter = 1;
        var allBattleEvents = AllMainBattleEvents;
        for (var i = 0; i < allBattleEvents.Count; ++i)
        {
            var battle = allBattleEvents[i];
            int cd;
            // A CharterIndex that does not parse leaves cd at 0, which never beats the starting
            // value. For chapters "1", "3" and "x" the result is 3; with no events it stays 1.
            int.TryParse(battle.CharterIndex, out cd);
            if (cd > maxChapter)
            {
                maxChapter = cd;
            }
        }
        return maxChapter;
    }
    /// <summary>
    /// Reads nStageIndex from the event returned below, so a chapter with no matching stage gives
    /// that field's value on a freshly constructed baseEvent.
    /// </summary>
    public int GetMainBattleEventMaxStageIndex(int inChapterIndex)
    {
        return GetMainBattleMaxStageIndexEvent(inChapterIndex).nStageIndex;
    }
    /// <summary>
    /// Scans the chapter's enabled battle events for the largest nStageIndex above 0. For stages 2,
    /// 5 and 3 it returns the stage-5 event. If none qualifies, it returns a new baseEvent that is
    /// not part of dEvents.
    /// </summary>
    public baseEvent GetMainBattleMaxStageIndexEvent(int inChapterIndex)
    {
        var maxStageIndex = 0;
        var maxStageEvent = new baseEvent();

        var chapter = inChapterIndex.ToString();

        var allBattleEvents = AllMainBattleEvents;
        for (int i = 0; i < allBattleEvents.Count; ++i)
        {
            var battle = allBattleEvents[i];
            if (battle.CharterIndex != chapter)
            {
                continue;
            }
            var index = battle.nStageIndex;
            if (index > maxStageIndex)
            {
                maxStageIndex = index;
                maxStageEvent = battle;
            }
        }
        return maxStageEvent;
    }

    /// <summary>
    /// Finds the entry for one level within the class's list; the result is the type's default when
    /// no entry has that Level.
    /// </summary>
    public baseClassList GetClass(E_GrowClass _class, int _level)
    {
        return GetClass(_class).Find(x => x.Level == _level);
    }

    /// <summary>
    /// Indexes GrowLists by the enum's integer value, which may first trigger the lazy build of
    /// blank entries.
    /// </summary>
    public List<baseClassList> GetClass(E_GrowClass _class)
    {
        return GrowLists[(int)_class].ClassList;
    }

    public baseClass GetGlowClass(E_GrowClass inClass)
    {
        return GrowLists[(int)inClass];
    }

    public baseConversation GetConversation(int _dataID)
    {
        return dConversations.Find(x => x.ID == _dataID);
    }
    /// <summary>
    /// Unlike GetConversation, returns every conversation entry sharing the ID rather than only the
    /// first.
    /// </summary>
    public List<baseConversation> TestConversation(int _dataID)
    {
        return dConversations.FindAll(x => x.ID == _dataID);
    }

    public baseMission GetMission(int _dataID)
    {
        return dMissions.Find(x => x.ID == _dataID);
    }

    /// <summary>
    /// Compares the mission's Specialty as an integer with the given kind.
    /// </summary>
    public List<baseMission> GetMissionByKind(int _missionkind)
    {
        return dMissions.FindAll(x => (int)x.Specialty == _missionkind);
    }

    public baseMix GetMix(int _dataID)
    {
        return dMixs.Find(x => x.ID == _dataID);
    }

    public baseMix GetMix(baseElement _element1, baseElement _element2, baseElement _element3)
    {
        return default(baseMix);
    }

    public List<baseMix> GetMix()
    {
        return dMixs;
    }

    public baseAchievement GetAchievement(int _dataID)
    {
        return dAchievement.Find(x => x.ID == _dataID);
    }

    public List<baseAchievement> GetAllAchievement
    {
        get { return dAchievement; }
    }

    /// <summary>
    /// Daily and general achievements are told apart only by bDaily; each call scans the full table
    /// and returns a new list.
    /// </summary>
    public List<baseAchievement> GetDailyAchievement()
    {
        return dAchievement.FindAll(x => x.bDaily == true);
    }

    public List<baseAchievement> GetDailyAchievementByKind(E_AchievementKind Kind)
    {
        return dAchievement.FindAll(x => x.bDaily == true && x.AchievementKind == Kind);
    }
    public List<baseAchievement> GetGeneralAchievement()
    {
        return dAchievement.FindAll(x => x.bDaily == false);
    }
    public List<baseAchievement> GetGeneralAchievementByKind(E_AchievementKind Kind)
    {
        return dAchievement.FindAll(x => x.bDaily == false && x.AchievementKind == Kind);
    }

    public List<baseSkilltree> SkillTrees
    {
        get { return dSkilltree; }
    }

    public baseSkilltree GetSkillTree(int _dataID)
    {
        return dSkilltree.Find(x => x.ID == _dataID);
    }

    public baseAI GetEnemyAI(int _dataID)
    {
        return dEnemyAI.Find(x => x.ID == _dataID);
    }

    public int GetStarPrice(int _star, int _level)
    {
        return 1;
    }


    /// <summary>
    /// Star prices come from parameters keyed by the star number: inStar 3 reads
    /// "EquipReinforce_3", and a missing key logs a warning and gives 0.
    /// </summary>
    public int GetStarPrice(int inStar)
    {
        return GetParameterInt("EquipReinforce_" + inStar, 0);
    }

    /// <summary>
    /// Picks a uniformly random tip on each read; Random.Range with int bounds excludes the upper
    /// bound, so index runs 0..Count-1. With no tips loaded the range is 0..0 and the indexing
    /// throws, so callers need the Tips request to have filled dTips.
    /// </summary>
    public unitTips GetLoadingTips
    {
        get
        {
            var index = UnityEngine.Random.Range(0, dTips.Count);
            return dTips[index];
        }
    }

    public int GetTipCount
    {
        get { return dTips.Count; }
    }

    public List<baseMission> AllMission
    {
        get { return dMissions; }
    }

    public Dictionary<string, float> Parameter
    {
        get { return gParameter; }
    }

    public List<baseParaBiscuit> ParaBiscuit
    {
        get { return dParaBiscuit; }
    }

    public List<baseDaily> AllDaily
    {
        get { return dDaily; }
    }

    /// <summary>
    /// Shop products match on Id, a different property from the ID used by the other tables.
    /// </summary>
    public ShopProduct GetShopProduct(int _dataID)
    {
        return dShop.Find(x => x.Id == _dataID);
    }

    public List<ShopProduct> GetShop(EShopType inShopType)
    {
        return dShop.FindAll(x => x.ShopType == inShopType);
    }
    public baseShopItem GetShopItem(int _dataID)
    {
        return dShopItem.Find(x => x.ID == _dataID);
    }

    /// <summary>
    /// Matches an event when any of its first five ConversationID slots equals the id. Each event's
    /// array must therefore hold at least five entries, or the lookup throws.
    /// </summary>
    public baseEvent GetEventByTalkID(int _dataID)
    {
        return dEvents.Find(x => x.ConversationID[0] == _dataID || x.ConversationID[1] == _dataID || x.ConversationID[2] == _dataID || x.ConversationID[3] == _dataID || x.ConversationID[4] == _dataID);
    }

    public baseEvent GetEventByFinishedMissionID(int _dataID)
    {
        return dEvents.Find(x => x.MarkFinishedMissionID == _dataID);
    }

    /// <summary>
    /// Rounds the stored float with Mathf.RoundToInt, which sends halves to the even integer: 2.5
    /// gives 2 and 3.5 gives 4. The int default is passed through as a float and rounded back
    /// unchanged.
    /// </summary>
    public int GetParameterInt(string inParamKey, int inDefault = 0)
    {
        return Mathf.RoundToInt(GetParameterValue(inParamKey, inDefault));
    }

    public baseMap GetMap(int inDataId)
    {
        return dMap.Find(x => (x.Id == inDataId));
    }

    public baseTicket GetTicket(int inDataId)
    {
        return dTicket.Find(x => (x.Id == inDataId));
    }

    public baseDespatch GetDespatch(int inDataId)
    {
        return dDespatch.Find(x => (x.Id == inDataId));
    }

    public baseRaidEvent GetRaidEvent(int inId)
    {
        return dRaidEvent.Find(x => (x.Id == inId));
    }

    public baseRaidBoss GetRaidBoss(int inId)
    {
        return dRaidBoss.Find(x => (x.Id == inId));
    }

    /// <summary>
    /// Map ids arrive as text; text that does not parse as an int, or an id with no map entry, both
    /// yield an empty string.
    /// </summary>
    public string GetBgmFromMap(string inMap)
    {
        int mapId = 0;
        if(!int.TryParse(inMap, out mapId))
        {
            return string.Empty;
        }

        var map = dMap.Find(x => (x.Id == mapId));
        return map == null? string.Empty : map.MapMusic;
    }

    public string GetMapNameFromMapData(string mapid)
    {
        int inMap = 0;
        if (!int.TryParse(mapid, out inMap))
        {
            return string.Empty;
        }

        var map = dMap.Find(x => (x.Id == inMap));
        return map == null ? string.Empty : map.LocalizeName.GetMessage();
    }

    public string GetLocationNameFromMapData(string mapid)
    {
        int inMap = 0;
        if (!int.TryParse(mapid, out inMap))
        {
            return string.Empty;
        }

        var map = dMap.Find(x => (x.Id == inMap));
        return map == null ? string.Empty : map.LocalizeLocation.GetMessage();
    }

    /// <summary>
    /// Unlike the text getters above, returns null for unparsable text, and the type's default for
    /// an unknown id.
    /// </summary>
    public baseMap GetMap(string inMapId)
    {
        int mapId = 0;
        if (!int.TryParse(inMapId, out mapId))
        {
            return null;
        }

        return dMap.Find(x => (x.Id == mapId));
    }

    /// <summary>
    /// Looks up the static message dictionary, logs a warning and returns an empty string for an
    /// unknown key, otherwise returns the message at index 0.
    /// </summary>
    [Obsolete("停用此函式，改使用LocalizeManager.Instance.GetMessage(string inKey)")]
    public string GetMessage(string inKey)
    {
        baseLocalMessage messageData;
        if (!dMessageList.TryGetValue(inKey, out messageData))
        {
            Debug.LogWarning("Get local message failed by given key: " + inKey);
            return string.Empty;
        }

        return messageData.GetMessage(0);
    }

    public bool CheckMessageKey(string inKey)
    {
        return dMessageList.ContainsKey(inKey);
    }

    /// <summary>
    /// Returns the default, with a logged warning, whenever the key is missing. Use
    /// IsParameterValueExist to test for a key without triggering the warning.
    /// </summary>
    public float GetParameterValue(string inKey, float defaultValue = 0f)
    {
        float value;
        if (!gParameter.TryGetValue(inKey, out value))
        {
            Debug.LogWarning("Get parameter failed by given key: " + inKey);
            value = defaultValue;
        }

        return value;
    }

    public baseEventReward GetEventReward(int inId)
    {
        return dEventRewardList.Find(x => x.ID == inId);

    }

    /// <summary>
    /// Static, so it can be called without an instance; it filters the shared activity list by type
    /// TimerReward.
    /// </summary>
    public static List<unitActivity> GetAllTimerReward()
    {
        return dActivityList.FindAll(x => x.ActivityType == ActivityType.TimerReward);
    }
    public bool IsParameterValueExist(string inKey)
    {
        return gParameter.ContainsKey(inKey);
    }

    /// <summary>
    /// The skill setting list is indexed by the enum's integer value, so its entries must follow
    /// E_SkillKind_Target's order. The getters below share this bound check and return a fallback
    /// instead of throwing for an index past the end.
    /// </summary>
    public bool IsLoopSkillSettingExist(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        // With 4 entries, Count - 1 is 3: an index of 4 or more returns false here.
        if (nIndex > dSkillKindList.Count - 1)
            return false;

        if (string.IsNullOrEmpty(dSkillKindList[nIndex].PrefabLoop))
        {
            return false;
        }

        return true;
    }

    public string GetSkillLoopPrefab(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dSkillKindList.Count - 1)
            return string.Empty;

        return dSkillKindList[nIndex].PrefabLoop;
    }

    public string GetSkillPromotePrefab(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dSkillKindList.Count - 1)
            return string.Empty;

        return dSkillKindList[nIndex].PrefabPromote;
    }

    public string GetSkillReducePrefab(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dSkillKindList.Count - 1)
            return string.Empty;

        return dSkillKindList[nIndex].PrefabReduce;
    }

    public string GetSkillKindDataHint(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dSkillKindList.Count - 1)
            return string.Empty;

        return dSkillKindList[nIndex].HintName;
    }

    public ZalviMex.eEffectSpawnPos GetSkillKindDataSpawn(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dSkillKindList.Count - 1)
            return ZalviMex.eEffectSpawnPos.None;

        return dSkillKindList[nIndex].eSpawnPos;
    }

    public SkillSettingData GetSkillSettingData(E_SkillKind_Target eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dSkillKindList.Count - 1)
            return default(SkillSettingData);

        return dSkillKindList[nIndex];
    }
    public baseLottery GetGacha(int _dataID)
    {
        return dGachaData.Find(x => x.ID == _dataID);
    }

    public List<baseLottery> GetRealGacha()
    {
        return dGachaData.FindAll(x => x.Type == E_LotteryType.MainLottery);
    }

    /// <summary>
    /// Leader skill data is indexed by eLeaderSkill's integer value, with the same past-the-end
    /// fallback as the skill settings.
    /// </summary>
    public string GetLeaderSkillEffectPrefab(eLeaderSkill eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dLeaderSkillList.Count - 1)
            return string.Empty;

        return dLeaderSkillList[nIndex].PrefabName;
    }

    public ZalviMex.eEffectSpawnPos GetLeaderSkillEffectPos(eLeaderSkill eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dLeaderSkillList.Count - 1)
            return ZalviMex.eEffectSpawnPos.None;

        return dLeaderSkillList[nIndex].eSpawnPos;
    }

    public string GetLeaderSkillDescription(eLeaderSkill eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dLeaderSkillList.Count - 1)
            return string.Empty;

        // An empty description falls back to the localised "BattleLeader_None" message, so callers
        // always get display text for a valid index.
        if (string.IsNullOrEmpty(dLeaderSkillList[nIndex].Description))
            return LocalizeManager.Instance.GetMessage("BattleLeader_None");

        return dLeaderSkillList[nIndex].Description;
    }

    public bool IsLeaderShowHint(eLeaderSkill eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dLeaderSkillList.Count - 1)
            return false;

        return dLeaderSkillList[nIndex].StartShowHint;
    }

    public string GetLeaderSkillHintText(eLeaderSkill eType)
    {
        var nIndex = (int)eType;
        if (nIndex > dLeaderSkillList.Count - 1)
            return string.Empty;

        return dLeaderSkillList[nIndex].HintText;
    }

    /// <summary>
    /// Returns every remind entry whose Event equals the given kind, in table order.
    /// </summary>
    public List<baseChocoRemind> GetChocoReminds(E_ChocoRemindKind _event)
    {
        return dChocoRemindList.FindAll(x => x.Event == _event);
    }

    /// <summary>
    /// Builds a new list of the enabled album teams on each call, so changes to the result do not
    /// affect dAlbumTeam.
    /// </summary>
    public List<baseAlbumTeam> GetAlbumList()
    {
        var list = dAlbumTeam.Where(x => x.Enable).ToList();
        return (list);
    }

    public List<baseDecoration> GetDecorations()
    {
        return dDecorationList;
    }

    public List<baseDecoration> GetDecorations(EDecoration inType)
    {
        return dDecorationList.FindAll(x => x.Type == inType);
    }

    public baseDecoration GetDecoration(int inId)
    {
        return dDecorationList.Find(x => x.Id == inId);
    }

    public List<unitActivity> GetActivityData()
    {
        return dActivityList.FindAll(x => x.ActivityType == ActivityType.Battle);
    }

    public List<unitGuildItem> GetGuildItemData()
    {
        // Only guild items with at least one level entry are returned.
        return dGuildItemList.FindAll(x => (x.LevelInfo.Count > 0));
    }

    /// <summary>
    /// Returns the item id for the product entry, or 0 when no entry has that Id.
    /// </summary>
    public int GetGuildItemIdByProduct(int inProductId)
    {
        var item = dGuildItemList.Find(x => (x.Id == inProductId));
        return (item != null)? item.ItemId : 0;
    }

    public unitGuildItem GetGuildItemData(int inProductId)
    {
        return dGuildItemList.Find(x => (x.Id == inProductId));
    }

    public List<unitBattle> GetNewBattleData()
    {
        return dBattleList;
    }

    public unitBattle GetNewBattleData(int inId)
    {
        return dBattleList.Find(x => (x.Id == inId));
    }

    /// <summary>
    /// Selects the difficulty's level data by the enum's integer value; an unknown battle id yields
    /// a new, empty unitBattleInfo instead of null.
    /// </summary>
    public unitBattleInfo GetNewBattleInfo(int inId, eBattleDifficulty inType = eBattleDifficulty.Easy)
    {
        var info = dBattleList.Find(x => (x.Id == inId));

        // LevelInfo must hold an entry for every difficulty value passed in; an index past its end
        // throws.
        return (info != null)?info.LevelInfo[(int)inType] : new unitBattleInfo();
    }

    public List<unitNewStarReward> GetNewStarData()
    {
        return dNewStarList;
    }

    /// <summary>
    /// Returns every reward of the chapter whose star threshold is met: with inStarCount 20, tiers
    /// at 10 and 20 stars are included and a 30-star tier is not.
    /// </summary>
    public List<unitNewStarReward> GetNewStarData(int inCharter, int inStarCount)
    {
        return dNewStarList.FindAll(x => (x.ChapterIndex == inCharter && x.StarCount <= inStarCount));
    }

    public unitNewStarReward GetNewStarData(int inId)
    {
        return dNewStarList.Find(x => (x.ID == inId));
    }

    public List<unitCosplay> GetCosplayData()
    {
        return dCosplayList;
    }

    public unitCosplay GetCosplayById(int inId)
    {
        return dCosplayList.Find(x => (x.ID == inId));
    }

    /// <summary>
    /// Searches by ShopId rather than by ID and returns the first match, or the type's default when
    /// none is found.
    /// </summary>
    public unitCosplay GetCosplayByShopId(int inShopId)
    {
        return dCosplayList.Find(x => (x.ShopId == inShopId));
    }

    public List<unitCosplay> GetCosplayListByCharacterId(int inId)
    {
        return dCosplayList.FindAll(x => (x.CharacterId == inId));
    }

}
