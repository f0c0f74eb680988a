/*
 * Drives one battle scene from loading to result. Start waits for the data and main managers,
 * picks a PvE or PvP battle state, loads the map and scenery, fills the player and enemy fighter
 * slots, restores any saved wave cache and then starts the first wave. Each wave runs the chain
 * StartWave, WaitFighterMoving, BossWavePerform and StartFighting. When EndFighting is called, the
 * chain continues through EnemyRetreat and EndWave, which either sets up the next wave or calls
 * GameEnd. The flags bStartFight and bGameOver guard this chain, so a second start or end call is
 * ignored. Between waves the state is written to NewBattleCache and sent to the server, and
 * LoadBattleCache reads it back on the next start; the class also paces reward drops, records
 * skill and item use, and plays the mini game sequences.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrivel;
using UGui;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// CTBSystem and BattleViewSystem are fetched with GetComponent in Awake, so these attributes
    /// make Unity add them; ScoreKeeper is not listed, so MyScore is null when that component is
    /// absent.
    /// </summary>
    [RequireComponent(typeof(CTBSystem))]
    [RequireComponent(typeof(BattleViewSystem))]
    public class GameBattleMode : MonoBehaviour
    {
        #region member

        /// <summary>
        /// Target speed recorded by SetTimeScale; with its default arguments SetTimeScale also
        /// pushes the same value into Sys_TimeUtility.TimeScale.
        /// </summary>
        [SerializeField]
        [Range(0.0f, 2.0f)]
        public float TimeScale = 1.0f;

        public bool InverseMode = false;

        /// <summary>
        /// Holds the spawn, battle and middle transforms. InitWarData lays out the player group
        /// from it and InitEnemyData lays out the enemy group per wave, and its arrays are indexed
        /// either by slot or by a packed counter that skips empty slots.
        /// </summary>
        [SerializeField]
        public FighterPositionData SpawnPositionInfo;

        /// <summary>
        /// Per-battle wave state: CurWave is the zero-based index into WaveList and TotalWave is
        /// its count; EndWave ends the game once CurWave reaches TotalWave.
        /// </summary>
        [SerializeField]
        public BattleInfo BattleInfo;

        /// <summary>
        /// Replaced in Start through SetLevelData with the battle state's level info; its Waves,
        /// SceneryID and BGM drive the rest of the setup.
        /// </summary>
        private unitBattleInfo MyLevelInfo = new unitBattleInfo();
        /// <summary>
        /// Filled in InitWarData from the child order of the FighterPlayGroup object, so a slot
        /// index here is the same index used for TeamList, spawn positions and the player cache.
        /// </summary>
        public List<FighterCommander> PlayerFighters;
        /// <summary>
        /// Filled in InitWarData from the children of FighterEnemyGroup; the same slots are
        /// refilled with new characters for each wave by InitEnemyData.
        /// </summary>
        public List<FighterCommander> EnemyFighters;

        /// <summary>
        /// Found in Awake with FindObjectOfType, so a value set in the Inspector is overwritten.
        /// </summary>
        public BattleCamera MyBattleCam;
        public Transform BossUITrans;

        /// <summary>
        /// Set by the first SetGameMode call; ShowWaveHud checks it to choose the PvP start path.
        /// </summary>
        public eBattleType BattleType { get; protected set; }//遊戲模式

        /// <summary>
        /// bStartFight and bGameOver are the guards that StartFighting, EndFighting and GameEnd
        /// check, and bVictory keeps the argument passed to the first GameEnd call.
        /// </summary>
        private bool bStartFight = false, bGameOver = false, bVictory = false, bPause = false;
        /// <summary>
        /// Set true in Start only after the scenery, fighters, items, drops and cache have all been
        /// set up.
        /// </summary>
        private bool Initialized = false;
        public bool IsStartFight { get { return bStartFight; } }
        public bool IsGameOver { get { return bGameOver; } }
        public bool IsVictory { get { return bVictory; } }
        /// <summary>
        /// The setter only stores the value; nothing else in this class reacts to it.
        /// </summary>
        public bool IsPause { get { return bPause; } set { bPause = value; } }
        [HideInInspector]
        public bool IsInitialized { get { return Initialized; } }

        /// <summary>
        /// Null outside standalone scenes; every standalone check tests it for null first.
        /// </summary>
        BattleStandaloneSetting MyStandalone;
        BattleViewSystem MyViewSystem;
        CTBSystem MyCTB;
        ScoreKeeper MyScore;
        /// <summary>
        /// Added as a component by SetGameMode; supplies the mode-specific level info, team,
        /// starting items, system buffs and end-of-game handling.
        /// </summary>
        BaseBattleState MyBattleState;

        public ScoreKeeper GetScoreKeeper { get { return MyScore; } }
        public BattleViewSystem GetViewSysmte { get { return MyViewSystem; } }
        public unitBattleInfo LevelInfo { get { return MyLevelInfo; } }
        /// <summary>
        /// Returns the list held by the current level info, so replacing the level with
        /// SetLevelData changes what this returns.
        /// </summary>
        public List<StarCondition> StarList { get { return MyLevelInfo.Stars; } }
        /// <summary>
        /// Must run before InitScenery and InitWarData, which read SceneryID and Waves from this
        /// object.
        /// </summary>
        public void SetLevelData(unitBattleInfo inInfo) { MyLevelInfo = inInfo; }

        Transform PlayerGroupTrans;//我方場上物件root
        Transform EnemyGroupTrans;//敵方場上物件root
        Transform ForegroundTrans;//場景前景物件
        [HideInInspector]
        public GameObject SceneObject { get; protected set; }//場景背景物件

        [HideInInspector]
        public bool IsSkillKOLast = false;
        public bool IsEverHeal = false;

        /// <summary>
        /// Both counters are restored from the cache in LoadBattleCache and are raised by
        /// AddUseItemList and AddUseSkillList on every call, including repeats of the same ID.
        /// </summary>
        public int UseItemCount = 0;
        public int UseSkillCount = 0;

        //隊長技能列表
        public eLeaderSkill PlayerLeaderType { get { return PlayerLeaderData.eType; } }
        public eLeaderSkill EnemyLeaderType { get { return EnemyLeaderData.eType; } }
        /// <summary>
        /// Both are filled in InitWarData: the player data from the character found by the team's
        /// LeaderId, and the enemy data only when some enemy slot index equals EnemyLeaderIndex.
        /// </summary>
        public LeaderSkillData PlayerLeaderData, EnemyLeaderData;

        /// <summary>
        /// Distinct skill and item IDs used in this battle, with separate lists for uses against a
        /// boss; the Add methods store each ID once, and LoadBattleCache restores these lists from
        /// the cache.
        /// </summary>
        public List<int> UseSkillList = new List<int>();
        public List<int> UseSkillToBossList = new List<int>();
        public List<int> UseItemList = new List<int>();
        public List<int> UseItemToBossList = new List<int>();

        //掉落
        public int TotalGiftCount = 0;
        /// <summary>
        /// Number of rewards already dropped; PerformDropItem keeps it at or below TotalGiftCount,
        /// and it is also the index of the next entry in the cached DropGift list.
        /// </summary>
        public int CurDropGift = 0;

        //掉落道具
        public GameObject GiftItemObject;
        public GameObject GiftMaterialObject;
        public GameObject GiftCoinObject;
        /// <summary>
        /// UI parent that each drop object is re-parented under, also handed to the drop animation
        /// as its target.
        /// </summary>
        public Transform GiftMoveToTran;

        //掉落假道具機率
        [Range(1, 100)]
        public int FakeDropRate = 50;
        /// <summary>
        /// Passed as the flight time to VFXDropGift.Play, while WaitDropInterlude is added to the
        /// start delay of each further drop in the same batch.
        /// </summary>
        public float WaitDropTime = 0.5f;
        public float WaitDropInterlude = 0.25f;


        /// <summary>
        /// Applied to each valid player fighter in InitWarData; enemies use the per-enemy CharScale
        /// instead.
        /// </summary>
        public float PlayerScale = 1.5f;

        //遇怪時進場時間
        public float EnemyRunAttackTime = 2.9f;//怪物進場
        /// <summary>
        /// The retreat time is also how long ProcessEnemyRetrest waits before EndWave when another
        /// wave follows. All four times are divided by BattleHelper.GetNowSpeed, so at speed 2 a 3
        /// second entrance takes 1.5 seconds.
        /// </summary>
        public float EnemyRetreatTime = 1.5f;//怪物下一波離場

        public float PlayerRunAttackTime = 3f;//人物進場
        public float CameraStartMoveTime = 3f;//鏡頭上升

        #endregion

        #region UnityEvent

        /// <summary>
        /// Mirrors each Register call in InitWarData one to one for both sides, so a handler added
        /// there needs its removal here too; nothing is unregistered when MyViewSystem was never
        /// found.
        /// </summary>
        private void OnDestroy()
        {
            //Unregister battle event
            if (MyViewSystem != null)
            {
                for (int iPlayer = 0; iPlayer < PlayerFighters.Count; ++iPlayer)
                {
                    PlayerFighters[iPlayer].UnRegisterTeammateEvent();
                    MyViewSystem.UnRegisterHitPointHudEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterAngryPointEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterOnSkillEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterSkillEndEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterAddBuffEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterRemoveBuffEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterPropertyEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterTalentSkillEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterBuffNotifyEvent(PlayerFighters[iPlayer]);
                    MyViewSystem.UnRegisterIdiotEvent(PlayerFighters[iPlayer]);

                    MyCTB.UnRegisterOnAttackEvent(PlayerFighters[iPlayer]);
                    MyCTB.UnRegisterOnDeadEvent(PlayerFighters[iPlayer]);
                    MyCTB.UnRegisterOnLaunchSkillEvent(PlayerFighters[iPlayer]);
                }
                for (int iPlayer = 0; iPlayer < EnemyFighters.Count; ++iPlayer)
                {
                    EnemyFighters[iPlayer].UnRegisterTeammateEvent();
                    MyViewSystem.UnRegisterHitPointHudEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterAngryPointEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterOnSkillEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterSkillEndEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterAddBuffEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterRemoveBuffEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterPropertyEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterTalentSkillEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterBuffNotifyEvent(EnemyFighters[iPlayer]);
                    MyViewSystem.UnRegisterIdiotEvent(EnemyFighters[iPlayer]);

                    MyCTB.UnRegisterOnAttackEvent(EnemyFighters[iPlayer]);
                    MyCTB.UnRegisterOnDeadEvent(EnemyFighters[iPlayer]);
                    MyCTB.UnRegisterOnLaunchSkillEvent(EnemyFighters[iPlayer]);
                }
            }

            MyStandalone = null;
            MyViewSystem = null;
            MyCTB = null;
            MyBattleState = null;

            MyScore = null;

            PlayerGroupTrans = null;
            EnemyGroupTrans = null;
            ForegroundTrans = null;
            SceneObject = null;
        }

        /// <summary>
        /// Resets every state flag so the guards in StartFighting, EndFighting and GameEnd start
        /// open, then caches the camera, standalone setting and sibling systems that the rest of
        /// the class reads.
        /// </summary>
        void Awake()
        {
            Initialized = false;
            bStartFight = false;
            bGameOver = false;
            bVictory = false;
            bPause = false;

            MyBattleCam = FindObjectOfType<BattleCamera>();
            MyStandalone = FindObjectOfType<BattleStandaloneSetting>();
            MyViewSystem = GetComponent<BattleViewSystem>();
            MyCTB = GetComponent<CTBSystem>();
            MyScore = GetComponent<ScoreKeeper>();
        }

        /// <summary>
        /// The order matters: SetGameMode must create MyBattleState before its level info, team and
        /// items are read, the map and scenery load before fighters are placed, and LoadBattleCache
        /// runs after InitWarData has built the fighters it restores.
        /// </summary>
        IEnumerator Start()
        {
            var GA = Singleton<GoogleAnalyticsSingleton>.Instance;
            GA.LogScreen();

            var AudioS = Singleton<AudioSingleton>.Instance;
            // The audio init state set here is cleared only at the very end, one frame after the
            // first wave has started.
            AudioS.SetInitState(true);

            // Polls every 0.2 seconds until both managers report ready, because the battle state
            // and level data are read from them.
            while (!ManagerData.IsReady || !ManagerMain.IsReady)
                yield return new WaitForSeconds(0.2f);

            // The battle type comes from the temp battle cache; SetGameMode ignores later calls,
            // so only this first type takes effect.
            SetGameMode(ManagerTempInfo.Temp.NewBattleCache.BattleType);

            SetLevelData(MyBattleState.GetLevelInfo());
            
            #region Init Scene
            // The map load starts here; the loop below waits on ManagerMain.IsReady again, one
            // frame at a time, before the scenery is built.
            ManagerBundle.GameBundle.LoadMap(MyLevelInfo.SceneryID);

            while (!ManagerMain.IsReady)
                yield return new WaitForEndOfFrame();

            yield return StartCoroutine(InitScenery());

            //init war data
            InitWarData();

            //init item info
            InitItem();

            // Drop counters are reset before LoadBattleCache, so a restored cache can overwrite
            // CurDropGift.
            InitDropItem();

            //讀取Cache
            LoadBattleCache();
            
            //初始化戰場buff (和所有戰鬥無關，有的戰鬥系統會有某場的hard code BUFF)
            MyBattleState.InitSystemBuff();
            #endregion

            // Set before StartWave, so anything checking IsInitialized sees the fighters ready
            // when the first wave begins.
            Initialized = true;

            //撥放BGM
            PlayBGM();

            //圖片過場
            MyViewSystem.PlayTransition(false);
            MyViewSystem.ShowBattleUI(true);
            MyViewSystem.ShowCharacterInfo(false);

            yield return new WaitForEndOfFrame();

            // Starts the chain StartWave, WaitFighterMoving, BossWavePerform, StartFighting for
            // the current wave, which may be a wave restored from the cache.
            StartWave();

            yield return new WaitForEndOfFrame();

            AudioS.SetInitState(false);
        }

        #endregion

        /// <summary>
        /// Builds both sides. It reads the fighter slots from the scene, fills the player slots
        /// from the team and friend cache, links teammates and enemies, and registers HUD and CTB
        /// events. It then copies the waves, preloads every effect ID it finds, applies a cached
        /// wave index and finally loads that wave's enemies.
        /// </summary>
        void InitWarData()
        {
            PlayerFighters = new List<FighterCommander>();
            EnemyFighters = new List<FighterCommander>();

            // Collects distinct effect IDs from normal attacks, talents, enemy AI skills and enemy
            // talents; each is played once far below the scene at the end of this method.
            var Resources = new List<string>();

            // Slots are the direct children of these named objects in hierarchy order; a missing
            // object leaves that side's list empty.
            var PlayerGroupGo = GameObject.Find("FighterPlayGroup");
            if (PlayerGroupGo != null)
            {
                PlayerGroupTrans = PlayerGroupGo.transform;

                for (int iFighter = 0, iTotal = PlayerGroupTrans.childCount; iFighter < iTotal; ++iFighter)
                {
                    var trans = PlayerGroupTrans.GetChild(iFighter);
                    PlayerFighters.Add(trans.GetComponent<FighterCommander>());
                }
            }

            var EnemyGroupGo = GameObject.Find("FighterEnemyGroup");
            if (EnemyGroupGo != null)
            {
                EnemyGroupTrans = EnemyGroupGo.transform;

                for (int iFighter = 0, iTotal = EnemyGroupTrans.childCount; iFighter < iTotal; ++iFighter)
                {
                    var trans = EnemyGroupTrans.GetChild(iFighter);
                    EnemyFighters.Add(trans.GetComponent<FighterCommander>());
                }
            }

            BattleTeamData BattleTeam = MyBattleState.GetBattleTeam();
            List<int> TeamList = BattleTeam.members;
            // leader is compared with slot indices below, while LeaderId is looked up as a
            // character ID, so the two fields are used in different ways.
            int TeamLeaderID = BattleTeam.leader;

            // Player slots at or past this count get no character and are marked invalid.
            int NormalCount = TeamList.Count;

            // The leader skill comes from the saved character found by the team's LeaderId and is
            // handed to the leader skill singleton before any fighter is set up.
            PlayerLeaderData = ManagerSave.Player.FindCharacter(BattleTeam.LeaderId).LeaderData;
            Singleton<LeaderSkillSingleton>.Instance.Init(PlayerLeaderData);

            #region PlayerData
            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                unitCharacter MyCharacter = null;
                unitEquip MyEquip = null;

                // The friend slot uses the helper from the friend cache only when ItsID is
                // non-zero, and takes the friendship value as the helper's mood; otherwise the
                // slot stays empty and is invalidated below.
                if(PlayerFighters[ii].IsFriend)
                {
                    if(ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID != 0)
                    {
                        MyCharacter = ManagerTempInfo.Temp.NewBattleCache.FriendCache.HelperCharacter;
                        MyEquip = ManagerTempInfo.Temp.NewBattleCache.FriendCache.HelperEquip;

                        MyCharacter.MoodValue = ManagerTempInfo.Temp.NewBattleCache.FriendCache.FriendShip;
                    }
                }
                else
                {
                    // Example: with 4 team members and 6 slots, slots 4 and 5 are invalid, as is
                    // any slot whose team entry is 0.
                    if (ii >= NormalCount)
                        MyCharacter = null;
                    else
                        MyCharacter = TeamList[ii] != 0 ? ManagerSave.Player.FindCharacter(TeamList[ii]) : null;
                }

                // Invalid slots skip character setup, CTB registration and resource collection,
                // but they still get a position and event registration in the loops further down.
                if (MyCharacter == null)
                {
                    PlayerFighters[ii].SetVaild(false);
                    continue;
                }

                // Only the friend path supplies its own equipment; every other character uses its
                // own Equip.
                if(MyEquip == null)
                    MyEquip = MyCharacter.Equip;

                // A slot is the leader when its index matches the team's leader value.
                PlayerFighters[ii].IsTeamLeader = (ii == TeamLeaderID);
                PlayerFighters[ii].SetInfo(MyCharacter, MyEquip);
                // Every fighter on a side holds the same two list objects, so a change to either
                // list is seen by all of them.
                PlayerFighters[ii].TeamList = PlayerFighters;
                PlayerFighters[ii].EnemyList = EnemyFighters;
                PlayerFighters[ii].SetScale(PlayerScale);
                PlayerFighters[ii].SetAI(null);

                //set ctb character
                MyCTB.AddPlayer(PlayerFighters[ii]);

                //預先創建資源，以避免menory leak
                baseSkill normalAttack = PlayerFighters[ii].NormalAttack;
                // Exists is a linear scan, so each ID is kept once; empty IDs are collected as
                // well but skipped when played.
                if (!Resources.Exists(x => { return x == normalAttack.EffectID; }))
                    Resources.Add(normalAttack.EffectID);
                if (!Resources.Exists(x => { return x == normalAttack.SubEffectID; }))
                    Resources.Add(normalAttack.SubEffectID);

                foreach (baseSkill _talent in PlayerFighters[ii].Talents)
                {
                    if (!Resources.Exists(x => { return x == _talent.EffectID; }))
                        Resources.Add(_talent.EffectID);
                    if (!Resources.Exists(x => { return x == _talent.SubEffectID; }))
                        Resources.Add(_talent.SubEffectID);
                }
            }
            #endregion

            #region EnemyData
            // Enemy slots get their team links and leader status once here; their characters are
            // set per wave in InitEnemyData.
            int EnemyLeaderIdx = ManagerTempInfo.Temp.NewBattleCache.EnemyLeaderIndex;
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                EnemyFighters[ii].TeamList = EnemyFighters;
                EnemyFighters[ii].EnemyList = PlayerFighters;
                EnemyFighters[ii].IsTeamLeader = (ii == EnemyLeaderIdx);

                if (EnemyFighters[ii].IsTeamLeader)
                {
                    EnemyLeaderData = ManagerTempInfo.Temp.NewBattleCache.GetEnemyLeaderData();
                    Singleton<LeaderSkillSingleton>.Instance.InitEnemy(EnemyLeaderData);
                }
            }

            /*
             * Scene 和所有戰鬥無關，這邊為了考慮動畫播放動態調整立足站位，先做解巢的處理好了
             */
            int totalr = BattleHelper.CheckFighterPlayCount(PlayerFighters);
            // The player group is laid out for the number of playable slots counted by
            // BattleHelper, or for 6 when that count is 0.
            SpawnPositionInfo.InitPlayerGroupPosition(totalr > 0 ? totalr : 6);
            // Passed to all fighters through a static setter, so the player group layout must be
            // set before this call.
            FighterCommander.SetBattlePositionData(SpawnPositionInfo);

            for (int i = 0; i < PlayerFighters.Count; ++i)
            {
                // Each slot, valid or not, takes the spawn point with its own index, so
                // PlayerSpawnPosition needs at least as many entries as there are player slots.
                PlayerFighters[i].transform.position = SpawnPositionInfo.PlayerSpawnPosition[i].position;
                PlayerFighters[i].LeaderData = PlayerLeaderData;
                PlayerFighters[i].RegisterTeammateEvent();
                // Every HUD and event registration in these two loops has a matching removal in
                // OnDestroy.
                MyViewSystem.AddFighterInfoHUD(PlayerFighters[i]);
                MyViewSystem.RegisterHitPointHudEvent(PlayerFighters[i]);
                MyViewSystem.RegisterAngryPointEvent(PlayerFighters[i]);
                MyViewSystem.RegisterOnSkillEvent(PlayerFighters[i]);
                MyViewSystem.RegisterSkillEndEvent(PlayerFighters[i]);
                MyViewSystem.RegisterAddBuffEvent(PlayerFighters[i]);
                MyViewSystem.RegisterRemoveBuffEvent(PlayerFighters[i]);
                MyViewSystem.RegisterPropertyEvent(PlayerFighters[i]);
                MyViewSystem.RegisterTalentSkillEvent(PlayerFighters[i]);
                MyViewSystem.RegisterBuffNotifyEvent(PlayerFighters[i]);
                MyViewSystem.RegisterIdiotEvent(PlayerFighters[i]);

                MyCTB.RegisterOnAttackEvent(PlayerFighters[i]);
                MyCTB.RegisterOnDeadEvent(PlayerFighters[i]);
                MyCTB.RegisterOnLaunchSkillEvent(PlayerFighters[i]);
            }

            for (int i = 0; i < EnemyFighters.Count; ++i)
            {
                // Enemies receive EnemyLeaderData even when no slot matched the leader index, in
                // which case the field keeps its earlier value.
                EnemyFighters[i].LeaderData = EnemyLeaderData;
                EnemyFighters[i].RegisterTeammateEvent();
                MyViewSystem.AddFighterInfoHUD(EnemyFighters[i]);
                MyViewSystem.RegisterHitPointHudEvent(EnemyFighters[i]);
                MyViewSystem.RegisterAngryPointEvent(EnemyFighters[i]);
                MyViewSystem.RegisterOnSkillEvent(EnemyFighters[i]);
                MyViewSystem.RegisterSkillEndEvent(EnemyFighters[i]);
                MyViewSystem.RegisterAddBuffEvent(EnemyFighters[i]);
                MyViewSystem.RegisterRemoveBuffEvent(EnemyFighters[i]);
                MyViewSystem.RegisterPropertyEvent(EnemyFighters[i]);
                MyViewSystem.RegisterTalentSkillEvent(EnemyFighters[i]);
                MyViewSystem.RegisterBuffNotifyEvent(EnemyFighters[i]);
                MyViewSystem.RegisterIdiotEvent(EnemyFighters[i]);

                MyCTB.RegisterOnAttackEvent(EnemyFighters[i]);
                MyCTB.RegisterOnDeadEvent(EnemyFighters[i]);
                MyCTB.RegisterOnLaunchSkillEvent(EnemyFighters[i]);
            }
            #endregion

            // WaveList holds new unitWave objects built from the level's wave data, one per wave.
            BattleInfo.CurWave = 0;
            BattleInfo.TotalWave = MyLevelInfo.Waves.Count;
            BattleInfo.WaveList = MyLevelInfo.Waves.ConvertAll<unitWave>((x) => { return new unitWave(x); });

            #region 預先創建資源，以避免menory leak
            // Enemy characters and AI come from every wave's enemy list; entries with no character
            // are skipped.
            for (int ii = 0; ii < BattleInfo.WaveList.Count; ++ii)
            {
                List<baseEnemy> WaveEnemys = BattleInfo.WaveList[ii].Enemys;
                for (int jj = 0; jj < WaveEnemys.Count; ++jj)
                {
                    var character = WaveEnemys[jj].Character;
                    if (character == null)
                        continue;

                    baseSkill newNormalAttack = character.NewNormalAttack;

                    if (!Resources.Exists(x => { return x == newNormalAttack.EffectID; }))
                        Resources.Add(newNormalAttack.EffectID);
                    if (!Resources.Exists(x => { return x == newNormalAttack.SubEffectID; }))
                        Resources.Add(newNormalAttack.SubEffectID);

                    var enemy = WaveEnemys[jj];
                    var NewAI = enemy.NewAI;
                    if (NewAI != null)
                    {
                        foreach (var ai in NewAI.AIList)
                            foreach (var skillID in ai.Skills)
                            {
                                // Each skill an AI entry can cast is looked up by ID in the game
                                // data to reach its effect IDs.
                                var skillData = ManagerData.GameData.GetSkill(skillID);
                                if (!Resources.Exists(x => { return x == skillData.EffectID; }))
                                    Resources.Add(skillData.EffectID);
                                if (!Resources.Exists(x => { return x == skillData.SubEffectID; }))
                                    Resources.Add(skillData.SubEffectID);
                            }
                    }

                    foreach (var enemyTalent in character.TalentsForEnemy)
                    {
                        if (!Resources.Exists(x => { return x == enemyTalent.EffectID; }))
                            Resources.Add(enemyTalent.EffectID);
                        if (!Resources.Exists(x => { return x == enemyTalent.SubEffectID; }))
                            Resources.Add(enemyTalent.SubEffectID);
                    }
                }
            }
            #endregion

            // Runs before the cached wave is applied, so the boss panel is prepared from the last
            // talk wave wherever the battle resumes.
            InitBossIsComingUI();

            // When resuming from a cache, CurWave jumps to the saved wave and the spawn root is
            // moved once for each wave from 1 through FinalWave that has IsRun set, repeating the
            // moves NextWaveSetup made. Example: FinalWave 2 with waves 1 and 2 both running gives
            // two moves.
            if(ManagerTempInfo.Temp.NewBattleCache.IsCacheExist() && ManagerTempInfo.Temp.NewBattleCache.FinalWave > 0)
            {
                this.BattleInfo.CurWave = ManagerTempInfo.Temp.NewBattleCache.FinalWave;

                for (int ii = 1; ii <= ManagerTempInfo.Temp.NewBattleCache.FinalWave; ++ii)
                {
                    if (this.BattleInfo.WaveList[ii].IsRun)
                        SpawnPositionInfo.SpawnPointRootMoveNext();
                }
            }
            
            // Each collected effect is played once at y = -100, so its instance is created out of
            // view before combat.
            var initPos = new Vector3(0.0f, -100.0f, 0.0f);
            for (int i = 0; i < Resources.Count; ++i)
            {
                if (!string.IsNullOrEmpty(Resources[i]))
                    Singleton<VisualEffectSingleton>.Instance.Play(Resources[i], initPos, Vector3.zero, true, 0.0f);
            }

            // Runs after the cache has set CurWave, so the enemies of the resumed wave are loaded
            // rather than those of the first wave.
            InitEnemyData(this.BattleInfo.CurWave);
        }
        /// <summary>
        /// Fills the enemy slots for one wave. Slots past the wave's enemy list or without a
        /// character are invalidated; the rest get character, equipment, AI, scale and a CTB entry.
        /// The enemy group is then laid out for the number that was set, and an index past the wave
        /// list logs an error and changes nothing.
        /// </summary>
        void InitEnemyData(int inWave)
        {
            if (inWave >= BattleInfo.WaveList.Count)
            {
                Debug.LogError("InitEnemyData failed: wave not found " + inWave);
                return;
            }
            
            unitWave NewWave = BattleInfo.WaveList[inWave];
            var WaveEnemies = NewWave.Enemys;
            var SetCount = 0;
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (ii >= WaveEnemies.Count)
                {
                    EnemyFighters[ii].SetVaild(false);
                    continue;
                }

                var MyCharacter = WaveEnemies[ii].Character;
                if (MyCharacter == null)
                {
                    EnemyFighters[ii].SetVaild(false);
                    continue;
                }

                // BossIdx is compared with the slot index, so a wave with BossIdx -1 marks no
                // boss.
                EnemyFighters[ii].IsBoss = (NewWave.BossIdx == ii);
                EnemyFighters[ii].SetInfo(MyCharacter, WaveEnemies[ii].NewEquip);
                EnemyFighters[ii].SetAI(WaveEnemies[ii].NewAI);

                EnemyFighters[ii].SetScale(WaveEnemies[ii].CharScale);
                MyCTB.AddEnemy(EnemyFighters[ii]);
                
                ++SetCount;
            }

            // Example: 5 slots and a 3-enemy wave give SetCount 3; in the loop below, the jj
            // counter packs the fighters that are not dead into consecutive spawn points,
            // independent of their slot index.
            SpawnPositionInfo.InitEnemyGroupPosition(SetCount);
            for (int ii = 0, jj = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (EnemyFighters[ii].IsDead)
                    continue;
                EnemyFighters[ii].transform.position = SpawnPositionInfo.EnemySpawnPosition[jj++].position;
            }
        }

        /// <summary>
        /// Instantiates the scenery prefab named by SceneryID asynchronously and waits, one frame
        /// at a time, until the load callback has run.
        /// </summary>
        IEnumerator InitScenery()
        {
            var _sceneName = MyLevelInfo.SceneryID;
            if (string.IsNullOrEmpty(_sceneName))
            {
                yield return 0;
            }

            bool bWait = true;
            ManagerBundle.GameBundle.InstantiatePrefabAsync(E_BundleKind.ScenePhotograph, _sceneName,
                (callback) => {

                    // Called before the null check, with whatever object the loader returned.
                    ManagerBundle.ReAssignShader(callback);

                    if (callback != null)
                    {
                        var trans = callback.transform;
                        trans.position = new Vector3(0, 2.18f, 23);
                        trans.rotation = Quaternion.identity;
                        // ForegroundTrans must be assigned before SetSceneObjectActive, which acts
                        // only on it, so the foreground starts hidden.
                        ForegroundTrans = callback.transform.FindChild("foreground");

                        SetSceneObjectActive(false);
                        SceneObject = callback;
                    }

                    // Cleared on both the success and the null path, so the wait loop below ends
                    // either way.
                    bWait = false;
                });

            while (bWait)
                yield return new WaitForEndOfFrame();

            yield return 0;
        }

        /// <summary>
        /// The starting item set comes from the battle state; LoadBattleCache later overwrites the
        /// counts, totals and cooldowns slot by slot.
        /// </summary>
        void InitItem()
        {
            MyViewSystem.SetItemInfo(MyBattleState.GetInitItem());
        }

        /// <summary>
        /// Starts the players, the camera and the enemies moving together, with durations scaled by
        /// the current speed, shows the wave or VS HUD and then hands over to WaitFighterMoving.
        /// Example: at speed 2 the 3 second player run and camera move take 1.5 seconds and the 2.9
        /// second enemy entrance takes 1.45 seconds.
        /// </summary>
        void StartWave()
        {
            PlayerRunToNextField(E_RunMode.Attack,
                PlayerRunAttackTime / BattleHelper.GetNowSpeed);

            MyBattleCam.PlayHorizontalMove(
                CameraStartMoveTime / BattleHelper.GetNowSpeed);

            EnemyRunToNextField(E_RunMode.Attack,
                EnemyRunAttackTime / BattleHelper.GetNowSpeed);

            ShowWaveHud();

            StartCoroutine(WaitFighterMoving());
        }

        /// <summary>
        /// Waits for the player run time, then polls each physics step until no enemy and then no
        /// player is running, restoring idle animation and draw order for each side. It pauses one
        /// more second scaled by speed, then plays the pre-wave talk or goes straight to
        /// BossWavePerform.
        /// </summary>
        IEnumerator WaitFighterMoving()
        {
            yield return new WaitForSeconds(PlayerRunAttackTime / BattleHelper.GetNowSpeed);

            #region Enemy
            /*
             * Enemy move to corner.
             */
            while (BattleHelper.CheckFighterIsRunning(EnemyFighters))
                yield return new WaitForFixedUpdate();

            // Sorting is redone after each side settles, because draw order depends on the
            // fighters' final heights.
            RearrangeSortingOrder();

            EnemyToNormal();

            yield return new WaitForEndOfFrame();
            #endregion

            #region Player
            /*
            * Player move to corner.
            */
            while (BattleHelper.CheckFighterIsRunning(PlayerFighters))
                yield return new WaitForFixedUpdate();

            PlayerToNormal();
            RearrangeSortingOrder();
            MyViewSystem.SortFighterHUD();

            #endregion

            yield return new WaitForSeconds(1.0f / BattleHelper.GetNowSpeed);
            
            // The pre-wave talk plays only when the wave has a positive PreChatID and
            // HasBattleFlag returns false for this battle and difficulty; the talk panel is given
            // BossWavePerform as its callback.
            var ChatID = BattleInfo.WaveList[BattleInfo.CurWave].PreChatID;
            if (ChatID > 0 && !ManagerSave.Flags.HasBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty))
            {
                var talkData = ManagerData.GameData.GetConversation(ChatID);
                var MyCanvasPanel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel", null);

                if (MyCanvasPanel != null)
                {
                    MyCanvasPanel.Play(talkData, BossWavePerform, null);
                }
            }
            else
            {
                BossWavePerform();
            }
        }

        /// <summary>
        /// IsTalk marks a boss wave here: it shows the boss HUD, whose callback plays the boss
        /// music and then starts the fight, while any other wave starts fighting at once.
        /// </summary>
        void BossWavePerform()
        {
            bool bBoss = BattleInfo.WaveList[BattleInfo.CurWave].IsTalk;

            if (bBoss)
            {
                ShowBossHud(OnBossAppear);
            }
            else
            {
                StartFighting();
            }
        }

        #region BOSS Wave

        void OnBossAppear()
        {
            StartCoroutine(ProcessBossAppear());
        }

        /// <summary>
        /// Switches to the boss music and waits one second, not divided by GetNowSpeed, before
        /// starting the fight.
        /// </summary>
        IEnumerator ProcessBossAppear()
        {
            var MyAudio = Singleton<AudioSingleton>.Instance;
            MyAudio.PlayBGM(InfoSP.MusicBossBattle, false, true, 0.3f);

            yield return new WaitForSeconds(1.0f);

            StartFighting();
        }

        #endregion

        /// <summary>
        /// Starts combat for the current wave. The guard makes repeat calls and calls after game
        /// over do nothing, which is why the revive and PvP paths clear bStartFight before calling
        /// it.
        /// </summary>
        void StartFighting()
        {
            if (bStartFight || bGameOver)
                return;

            bStartFight = true;

            // The CTB round count is reset for each wave before the system is set to STARTROUND.
            MyCTB.ResetRoundCount();
            MyCTB.SetSystemStatus(eBattleStatus.STARTROUND);
            MyViewSystem.UpdateFighterInfoHUDPosition();
            MyViewSystem.ShowBattleUI(true);
            MyViewSystem.ShowBattleUITween(true);
            MyViewSystem.UpdateFighterUpUI();
            MyViewSystem.ShowFighterInfoUI(true, 0.5f);

            BattleHelper.ResetAttackCountRound(PlayerFighters);

            // AI hooks fire once per wave start, and a second time with BossWaveStart when the
            // wave's BossIdx is 0 or more.
            NotifyFighterAI(E_LaunchTiming.WaveStart);

            if(BattleInfo.WaveList[BattleInfo.CurWave].BossIdx >= 0)
                NotifyFighterAI(E_LaunchTiming.BossWaveStart);

            Util.FrameworkManager.Instance.SendMessage("BattleStart");

            Singleton<LeaderSkillSingleton>.Instance.ShowLeaderHint();
        }

        /// <summary>
        /// Ends combat for the current wave: it stops the CTB, hides the combat UI and plays the
        /// post-wave talk, then continues to the enemy retreat. A call while no fight is running
        /// does nothing.
        /// </summary>
        public void EndFighting()
        {
            if (bStartFight == false)
                return;

            bStartFight = false;

            MyCTB.SetSystemStatus(eBattleStatus.WAITING);
            MyCTB.ClearAttacker();
            MyCTB.ClearSignSymbol();

            MyViewSystem.ShowBattleUITween(false);
            MyViewSystem.ShowFighterInfoUI(false, 0.0f);
            MyViewSystem.SetHudSignSymbol(false);

            // Same talk rule as before the wave, using AftChatID and EnemyRetreat as the
            // follow-up.
            var ChatID = BattleInfo.WaveList[BattleInfo.CurWave].AftChatID;
            if (ChatID > 0 && !ManagerSave.Flags.HasBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty))
            {
                var talkData = ManagerData.GameData.GetConversation(ChatID);
                var MyCanvasPanel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel", null);

                if (MyCanvasPanel != null)
                {
                    MyCanvasPanel.Play(talkData, EnemyRetreat, null);
                }
            }
            else
            {
                EnemyRetreat();
            }
        }

        void EnemyRetreat()
        {
            StartCoroutine(ProcessEnemyRetrest());
        }

        /// <summary>
        /// Advances the wave index. With TotalWave 3, finishing wave 2 raises CurWave to 3 and ends
        /// the game as a win, while finishing wave 0 or 1 sets up the next wave.
        /// </summary>
        void EndWave()
        {
            BattleInfo.CurWave++;

            if (BattleInfo.CurWave >= BattleInfo.TotalWave)
            {
                GameEnd(true);
            }
            else
            {
                NextWaveSetup();
            }
        }

        /// <summary>
        /// The spawn root moves first when the new wave has IsRun, then the cache is saved and sent
        /// with CurWave already pointing at the new wave, and only then are the new enemies loaded
        /// at the moved spawn points and the wave started.
        /// </summary>
        void NextWaveSetup()
        {
            // Reads IsRun from the level's wave list, using the same index as BattleInfo.WaveList.
            bool bMove = MyLevelInfo.Waves[BattleInfo.CurWave].IsRun;
            if (bMove)
                SpawnPositionInfo.SpawnPointRootMoveNext();

            SaveBattleCache(false);
            SendBattleCacheToServer();

            InitEnemyData(this.BattleInfo.CurWave);

            StartWave();
        }

        /// <summary>
        /// Only the first call has any effect. It records the result, resets time scale and
        /// speed-up, stops the CTB, sets SuperMan on both sides through BattleHelper, hides the UI,
        /// returns the camera and passes the result to the battle state.
        /// </summary>
        public void GameEnd(bool bWin)
        {
            if (bGameOver == true)
                return;

            bGameOver = true;
            bVictory = bWin;

            SetTimeScale(1.0f);
            BattleHelper.IsSpeedUp = false;
            MyCTB.ExitSystem();
            BattleHelper.SetFighterSuperMan(EnemyFighters, true);
            BattleHelper.SetFighterSuperMan(PlayerFighters, true);

            MyViewSystem.ShowBattleUI(false);
            MyBattleCam.PlayMovement(eCameraMovementType.Original, null);

            MyBattleState.GameEnd(bVictory);
        }

        private bool bCheatWin = false;
        public bool IsCheatWin { get { return bCheatWin; } }
        /// <summary>
        /// Ends the battle as a win through GameEnd and only afterwards sets bCheatWin.
        /// </summary>
        public void CheatWin()
        {
            GameEnd(true);
            bCheatWin = true;

        }

        /// <summary>
        /// Removes the enemies from the CTB and ends the current fight, which then follows the
        /// normal retreat and EndWave path.
        /// </summary>
        public void CheatNextWave()
        {
            MyCTB.ClearEnemyList(EnemyFighters);
            EndFighting();
        }

        public void OnPlayerRivive()
        {
            StartCoroutine(ProcessRivive());
        }

        /// <summary>
        /// Waits half a second, revives every dead player fighter, waits two more seconds, then
        /// clears both guards so StartFighting runs again as a new fight.
        /// </summary>
        IEnumerator ProcessRivive()
        {
            yield return new WaitForSeconds(0.5f);

            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                FighterRevive(PlayerFighters[ii]);
            }

            yield return new WaitForSeconds(2.0f);

            bStartFight = bGameOver = false;
            StartFighting();
        }

        /// <summary>
        /// Sets HP straight to TempTotalHP for each non-empty slot, without going through
        /// UpdateHitPoint.
        /// </summary>
        public void PlayerFullHp()
        {
            for(int i = 0; i < PlayerFighters.Count; i ++)
            {
                if (PlayerFighters[i].IsEmpty) continue;

                PlayerFighters[i].Hp = PlayerFighters[i].TempTotalHP;
            }
        }

        /// <summary>
        /// Only dead, non-empty fighters are revived, and each goes back into the CTB list for its
        /// own side.
        /// </summary>
        public void FighterRevive(FighterCommander inFighter)
        {
            if (inFighter == null || inFighter.IsEmpty || !inFighter.IsDead)
                return;

            inFighter.Revive();

            if (inFighter.IsPlayer)
                MyCTB.AddPlayer(inFighter);
            else
                MyCTB.AddEnemy(inFighter);

            MyViewSystem.UpdateFighterInfoHUD(inFighter);
        }

        /// <summary>
        /// Time scale is reset before the battle state handles the exit.
        /// </summary>
        public void Confirm_Leave()
        {
            SetTimeScale(1.0f);
            MyBattleState.OnExitConfirm();
        }

        #region Animation

        /// <summary>
        /// The retreat starts at once; the wait happens only when another wave follows, so after
        /// the last wave EndWave and GameEnd run without delay.
        /// </summary>
        IEnumerator ProcessEnemyRetrest()
        {
            float duration = EnemyRetreatTime / BattleHelper.GetNowSpeed;
            EnemyRunToNextField(E_RunMode.Retreat,
                duration);

            if (BattleInfo.CurWave + 1 < BattleInfo.TotalWave)
                yield return new WaitForSeconds(duration);

            EndWave();
        }

        /// <summary>
        /// Wave 0 always runs in, and later waves move only when IsRun is set. Retreat, and any
        /// mode not listed, uses spawn points, Attack uses battle points, and jj packs the
        /// non-empty fighters into consecutive points.
        /// </summary>
        void PlayerRunToNextField(E_RunMode inMode, float duration)
        {
            bool bRun = (BattleInfo.CurWave == 0) ? true : BattleInfo.WaveList[BattleInfo.CurWave].IsRun;
            if (!bRun)
                return;

            Transform[] RunPosition;
            switch (inMode)
            {
                default:
                case E_RunMode.Retreat:
                    RunPosition = SpawnPositionInfo.PlayerSpawnPosition;
                    break;
                case E_RunMode.Attack:
                    RunPosition = SpawnPositionInfo.PlayerBattlePosition;
                    break;
            }

            for (int ii = 0, jj = 0; ii < PlayerFighters.Count; ++ii)
            {
                if (PlayerFighters[ii].IsEmpty)
                    continue;

                Vector3 pos = RunPosition[jj++].position;
                PlayerFighters[ii].PlayRunning(pos, duration);
            }
        }
        
        /// <summary>
        /// Used by the Tangle mini game: Attack sends every available player to MiddlePosition, and
        /// Retreat sends each alive, non-empty player back to the next battle point in order.
        /// </summary>
        void PlayerJumpToCenter(E_RunMode inMode, float duration)
        {
            switch (inMode)
            {
                default:
                case E_RunMode.Retreat:
                    {
                        Transform[] RunPosition = SpawnPositionInfo.PlayerBattlePosition;
                        for (int ii = 0, jj = 0; ii < PlayerFighters.Count; ++ii)
                        {
                            if (PlayerFighters[ii].IsDead || PlayerFighters[ii].IsEmpty)
                                continue;

                            PlayerFighters[ii].PlayJump(RunPosition[jj++].position, duration);
                        }
                    }
                    break;
                case E_RunMode.Attack:
                    {
                        Vector3 targetPos = SpawnPositionInfo.MiddlePosition.position;
                        var targetList = BattleHelper.PickAvailableFighter(PlayerFighters);
                        for(int ii = 0; ii < targetList.Count; ++ii)
                        {
                            targetList[ii].PlayJump(targetPos, duration);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Attack moves only fighters that are not dead, to packed battle points. Retreat, the
        /// default, sends every slot by its own index to its spawn point and clears its death
        /// effect, so EnemySpawnPosition needs an entry for every enemy slot.
        /// </summary>
        void EnemyRunToNextField(E_RunMode inMode, float duration)
        {
            switch(inMode)
            {
                case E_RunMode.Attack:
                    {
                        Transform[] RunPosition = SpawnPositionInfo.EnemyBattlePosition;
                        for (int ii = 0, jj = 0; ii < EnemyFighters.Count; ++ii)
                        {

                            if (EnemyFighters[ii].IsDead)
                                continue;

                            Vector3 pos = RunPosition[jj++].position;
                            EnemyFighters[ii].PlayRunning(pos, duration);
                        }
                    }
                    break;
                default:
                case E_RunMode.Retreat:
                    {
                        Transform[] RunPosition = SpawnPositionInfo.EnemySpawnPosition;
                        for (int ii = 0; ii < EnemyFighters.Count; ++ii)
                        {
                            Vector3 pos = RunPosition[ii].position;
                            EnemyFighters[ii].PlayRunning(pos, duration);

                            //set dead false
                            EnemyFighters[ii].SetDeadEffect(false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Attack jumps the available enemies to the middle; Retreat plays a jump to each fighter's
        /// current position, so they hop in place.
        /// </summary>
        void EnemyJumpToCenter(E_RunMode inMode, float duration)
        {
            var targetList = BattleHelper.PickAvailableFighter(EnemyFighters);

            switch (inMode)
            {
                case E_RunMode.Attack:
                    {
                        Vector3 targetPos = SpawnPositionInfo.MiddlePosition.position;
                        for (int ii = 0; ii < targetList.Count; ++ii)
                        {
                            targetList[ii].PlayJump(targetPos, duration);
                        }
                    }
                    break;
                default:
                case E_RunMode.Retreat:
                    {
                        for (int ii = 0; ii < targetList.Count; ++ii)
                        {
                            targetList[ii].PlayJump(targetList[ii].GetTransform().position, duration);
                        }
                    }
                    break;
            }


        }

        /// <summary>
        /// The middle position is passed to every slot, including dead and empty ones.
        /// </summary>
        public void PlayerToNormal()
        {
            Vector3 targetPos = SpawnPositionInfo.MiddlePosition.position;
            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                PlayerFighters[ii].RecoverNormalAnimation(targetPos);
            }
        }

        public void PlayerPlayAnimation(E_Anim inAnim, bool bLoop, bool bCheck = false)
        {
            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                if (bCheck)
                {
                    if (PlayerFighters[ii].IsDead || PlayerFighters[ii].IsEmpty)
                        continue;
                }

                PlayerFighters[ii].PlaySpecifyAnimation(inAnim, true);
            }
        }

        /// <summary>
        /// Cats play Daze2 and dogs play Daze1, each only when the skeleton has that animation;
        /// other creature types play nothing.
        /// </summary>
        public void PlayerPlayDaze(bool bLoop, bool bCheckAlive)
        {
            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                if (bCheckAlive)
                {
                    if (PlayerFighters[ii].IsDead || PlayerFighters[ii].IsEmpty)
                        continue;
                }

                if(PlayerFighters[ii].MyCreatureType == eCreatureType.Cat)
                {
                    if(PlayerFighters[ii].SkeletonAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze2)))
                        PlayerFighters[ii].PlaySpecifyAnimationRecovery(E_Anim.Daze2);
                }
                else if(PlayerFighters[ii].MyCreatureType == eCreatureType.Dog)
                {
                    if (PlayerFighters[ii].SkeletonAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze1)))
                        PlayerFighters[ii].PlaySpecifyAnimationRecovery(E_Anim.Daze1);
                }
            }
        }

        public void EnemyToNormal()
        {
            Vector3 targetPos = SpawnPositionInfo.MiddlePosition.position;
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                EnemyFighters[ii].RecoverNormalAnimation(targetPos);
            }
        }

        public void EnemyPlayAnimation(E_Anim inAnim, bool bLoop)
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (EnemyFighters[ii].IsDead || EnemyFighters[ii].IsEmpty)
                    continue;

                EnemyFighters[ii].PlaySpecifyAnimation(inAnim, bLoop);
            }
        }

        public void EnemyPlayAnimationRecovery(E_Anim inAnim)
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (EnemyFighters[ii].IsDead || EnemyFighters[ii].IsEmpty)
                    continue;

                EnemyFighters[ii].PlaySpecifyAnimationRecovery(inAnim);
            }
        }
        /// <summary>
        /// Plays the animation only on bosses that are alive and not empty.
        /// </summary>
        void BossPlayAnimation(E_Anim inAnim, bool bLoop)
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (!EnemyFighters[ii].IsBoss || EnemyFighters[ii].IsDead || EnemyFighters[ii].IsEmpty)
                    continue;

                EnemyFighters[ii].PlaySpecifyAnimation(inAnim, bLoop);
            }
        }
        /// <summary>
        /// Returns the animation duration of the first boss that is alive and not empty, or 1
        /// second when there is none.
        /// </summary>
        float GetBossAnimationDuration(E_Anim inAnim)
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (!EnemyFighters[ii].IsBoss || EnemyFighters[ii].IsDead || EnemyFighters[ii].IsEmpty)
                    continue;

                return EnemyFighters[ii].GetAnimationDuration(inAnim);
            }
            return 1.0f;
        }
        #endregion

        /// <summary>
        /// Enemies are notified before players, and dead fighters on either side are skipped.
        /// </summary>
        void NotifyFighterAI(E_LaunchTiming eType)
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (EnemyFighters[ii].IsDead)
                    continue;

                EnemyFighters[ii].ApplyAI(eType, null, 0);
            }

            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                if (PlayerFighters[ii].IsDead)
                    continue;

                PlayerFighters[ii].ApplyAI(eType, null, 0);
            }
        }

        /// <summary>
        /// _fixedTimeScale chooses between Sys_TimeUtility.TimeScale and Unity's Time.timeScale,
        /// and _setTimeScale decides whether the TimeScale field records the value as well.
        /// </summary>
        public void SetTimeScale(float _timeScale, bool _fixedTimeScale = true, bool _setTimeScale = true)
        {
            if (_setTimeScale)
                TimeScale = _timeScale;

            if (_fixedTimeScale)
                Sys_TimeUtility.TimeScale = _timeScale;
            else
                Time.timeScale = _timeScale;
        }

        /// <summary>
        /// In standalone mode the main manager and the asset bundle manager are destroyed and the
        /// current scene is reloaded. Otherwise the map is unloaded and the scene after the cached
        /// PreSceneIdx is loaded; for example, PreSceneIdx 2 gives E_Scene value 3.
        /// </summary>
        public void BattleEndChangeScene()
        {
            BattleHelper.IsSpeedUp = false;

            if (IsStandaloneMode())
            {
                // IsReady is cleared before the manager is destroyed, so Start in the reloaded
                // scene waits for a new manager to become ready.
                ManagerMain.IsReady = false;
                Destroy(ManagerMain.GameMain.gameObject);

                var bundleManager = AssetBundles.AssetBundleManager.Instance;
                if (bundleManager != null)
                {
                    Destroy(bundleManager.gameObject);
                    AssetBundles.AssetBundleManager.Instance = null;
                }

                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                return;
            }

            ManagerBundle.GameBundle.UnLoadMap(MyLevelInfo.SceneryID);

            int preSceneIdx = ManagerTempInfo.Temp.NewBattleCache.PreSceneIdx;
            ManagerMain.GameMain.ChangeScene((E_Scene)(preSceneIdx + 1), string.Empty);
        }

        #region Hud

        /// <summary>
        /// PvP battles show the VS screen instead of a wave banner. Setting bStartFight here makes
        /// the StartFighting call at the end of WaitFighterMoving return early, so the fight begins
        /// only when PvPStartGame runs from the VS screen callback.
        /// </summary>
        public void ShowWaveHud()
        {
            if(BattleType == eBattleType.PVP)
            {
                /*
                 * 强制开始战斗防止各种诡异的异常
                 */
                bStartFight = true;
                MyViewSystem.ShowVsUI(PvPStartGame);
                return;
            }


            // Talk waves get the alert music before the banner; ShowWave receives the zero-based
            // CurWave and the wave total.
            bool bTalk = BattleInfo.WaveList[BattleInfo.CurWave].IsTalk;

            if (bTalk)
            {
                var MyAudio = Singleton<AudioSingleton>.Instance;
                MyAudio.PlayBGM(InfoSP.MusicAlertBattle, false, true, 2.0f);
            }

            MyViewSystem.ShowWave(bTalk, BattleInfo.CurWave, BattleInfo.TotalWave);
        }

        /// <summary>
        /// Clears the flag set in ShowWaveHud so the guard in StartFighting lets this call through.
        /// </summary>
        private void PvPStartGame()
        {
            bStartFight = false;
            StartFighting();
        }

        /// <summary>
        /// Shows the boss panel when the battle and difficulty flag is not set and the wave has a
        /// valid boss with a character, and the panel is given the callback to run. In every other
        /// case the callback runs directly.
        /// </summary>
        void ShowBossHud(System.Action inCallback)
        {
            MyViewSystem.ShowAlertHud(false);

            if (!ManagerSave.Flags.HasBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty))
            {
                unitWave NowWaveInfo = BattleInfo.WaveList[BattleInfo.CurWave];

                int bossIndex = NowWaveInfo.BossIdx;
                if (bossIndex >= 0)
                {
                    if (NowWaveInfo.Enemys.Count > bossIndex)
                    {
                        var MyCharacter = NowWaveInfo.Enemys[bossIndex].Character;

                        if (MyCharacter != null)
                        {
                            var MyBossPanel = CanvasControl.Instance.ShowPanel<BossIsComing>("UGuiPrefabs/BossIsComing", null);

                            if (MyBossPanel != null)
                            {
                                // The panel is initialised again only when it holds a different
                                // boss from the one InitBossIsComingUI prepared.
                                if (!MyBossPanel.CheckIsSameBoss(MyCharacter.DataID))
                                {
                                    MyBossPanel.Init(MyCharacter, BattleInfo.WaveList[BattleInfo.CurWave].Text);
                                }

                                MyBossPanel.ShowBossHud(inCallback);
                                return;
                            }
                        }
                    }
                }
            }


            if (inCallback != null)
                inCallback();
        }

        /// <summary>
        /// Searches the waves from last to first for a talk wave with a valid boss character and
        /// prepares the boss panel with it, stopping at the first success. Example: with talk waves
        /// 1 and 3, the boss of wave 3 is used.
        /// </summary>
        void InitBossIsComingUI()
        {
            for (int ii = BattleInfo.TotalWave - 1; ii >= 0; --ii)
            {
                unitWave NowWaveInfo = BattleInfo.WaveList[ii];

                if (NowWaveInfo.IsTalk)
                {
                    int bossIndex = NowWaveInfo.BossIdx;
                    
                    if(bossIndex >= 0)
                    {
                        if (NowWaveInfo.Enemys.Count > bossIndex)
                        {
                            var MyCharacter = BattleInfo.WaveList[ii].Enemys[bossIndex].Character;

                            if (MyCharacter != null)
                            {
                                var MyBossPanel = CanvasControl.Instance.ShowPanel<BossIsComing>("UGuiPrefabs/BossIsComing", null);
                                if (MyBossPanel != null)
                                {
                                    MyBossPanel.Init(MyCharacter, BattleInfo.WaveList[ii].Text);
                                    break;
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion

        /// <summary>
        /// Sorts the fighters of both sides by height, highest first, and gives them sort orders 0,
        /// 5, 10 and so on, so a fighter lower on screen gets a larger value; each fighter's VFX
        /// scale is refreshed at the same time.
        /// </summary>
        void RearrangeSortingOrder()
        {
            var SortList = new List<FighterCommander>();
            SortList.AddRange(EnemyFighters);
            SortList.AddRange(PlayerFighters);

            var OrderList = SortList.OrderByDescending((x) => { return x.GetTransform().position.y; });
            int ii = 0;
            foreach (var Fighter in OrderList)
            {
                Fighter.SetSortOrder((ii++) * 5);
                Fighter.RefreshVfxScale();
            }

            SortList.Clear();
        }
        
        void OnApplicationQuit()
        {
            ManagerInfo.BuhoLog("GameBattleMode", "OnApplicationQuit", ManagerInfo.LogType.Normal);
        }

        #region BattleCache

        /// <summary>
        /// Writes the wave index, round counts, drop count, item state, both sides' fighter state
        /// and the use counters into NewBattleCache. UseFirstWave is set so that LoadBattleCache
        /// will accept the cache, and standalone mode saves nothing.
        /// </summary>
        public void SaveBattleCache(bool useEnemyData = false)
        {
            if (MyStandalone != null && MyStandalone.IsStandaloneMode())
                return;

            ManagerTempInfo.Temp.NewBattleCache.UseFirstWave = true;
            ManagerTempInfo.Temp.NewBattleCache.FinalWave = BattleInfo.CurWave;
            ManagerTempInfo.Temp.NewBattleCache.NowRound = MyCTB.WaveRound;
            ManagerTempInfo.Temp.NewBattleCache.TotalRound = MyCTB.TotalRound;
            ManagerTempInfo.Temp.NewBattleCache.CurDropCount = CurDropGift;

            ManagerTempInfo.Temp.NewBattleCache.SetItemCache(MyViewSystem.MyItemController.ItemCountList, MyViewSystem.MyItemController.ItemTotalCount, MyViewSystem.MyItemController.ItemCD);

            ManagerTempInfo.Temp.NewBattleCache.SetPlayerCache(PlayerFighters);

            ManagerTempInfo.Temp.NewBattleCache.UseEnemyData = useEnemyData;
            ManagerTempInfo.Temp.NewBattleCache.SetEnemyCache(EnemyFighters);

            ManagerTempInfo.Temp.NewBattleCache.SetBattleConditionCache(this);
        }

        /// <summary>
        /// Sends the saved cache only outside standalone mode and only once the MainPart2 tutorial
        /// is finished; the server reply is checked and logged.
        /// </summary>
        public void SendBattleCacheToServer()
        {
            if (MyStandalone != null && MyStandalone.IsStandaloneMode())
                return;

            if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                return;

            ManagerConnect.Battle.BattleSetWave(ManagerTempInfo.Temp.NewBattleCache.GetCache(), (callback) =>
            {
                string myAction = "BattleSaveCache";
                if (!ManagerInfo.ServerCallbackCheck(myAction, callback, null)) return;

                ManagerInfo.BuhoLog(myAction, "success " + callback, ManagerInfo.LogType.Normal);


            });
        }

        /// <summary>
        /// Restores a saved wave after InitWarData. It restores round counts, drops, item counts
        /// and cooldowns, and player positions and camera. For each player it restores skill, HP,
        /// rage value, property, leader counter and buffs, then enemy state when the cache asks for
        /// it, and the usage lists.
        /// </summary>
        void LoadBattleCache()
        {
            if (IsStandaloneMode())
                return;

            if (!ManagerTempInfo.Temp.NewBattleCache.IsCacheExist() || !ManagerTempInfo.Temp.NewBattleCache.UseFirstWave)
                return;

            MyCTB.WaveRound = ManagerTempInfo.Temp.NewBattleCache.NowRound;
            MyCTB.TotalRound = ManagerTempInfo.Temp.NewBattleCache.TotalRound;
            CurDropGift = ManagerTempInfo.Temp.NewBattleCache.CurDropCount;
            TotalGiftCount = ManagerTempInfo.Temp.NewBattleCache.RewardCount;//戰鬥掉落次數
            MyViewSystem.SetDripGiftCount(CurDropGift);

            var CacheUseItemCount = ManagerTempInfo.Temp.NewBattleCache.ItemCache.UseItemCount;
            var TotalItemCount = ManagerTempInfo.Temp.NewBattleCache.ItemCache.TotalItemCount;
            var ItemCD = ManagerTempInfo.Temp.NewBattleCache.ItemCache.ItemCD;

            // The length of CacheUseItemCount sets the loop length, so TotalItemCount and ItemCD
            // need at least as many entries.
            for (int ii = 0; ii < CacheUseItemCount.Length; ++ii)
            {
                MyViewSystem.MyItemController.SetItemDataCount(ii, CacheUseItemCount[ii]);
                MyViewSystem.MyItemController.SetItemDataTotal(ii, TotalItemCount[ii]);

                MyViewSystem.MyItemController.SetCDData(ii, ItemCD[ii]);
            }

            // Matches PlayerRunToNextField: if the players will run in this wave they start at
            // spawn points by slot index, otherwise they are placed on packed battle points.
            bool bRun = (BattleInfo.WaveList[BattleInfo.CurWave].IsRun) || (BattleInfo.CurWave == 0);
            if (bRun)
            {
                for (int ii = 0; ii < PlayerFighters.Count; ++ii)
                {
                    PlayerFighters[ii].transform.position = SpawnPositionInfo.PlayerSpawnPosition[ii].position;
                }
            }
            else
            {
                for (int ii = 0, jj = 0; ii < PlayerFighters.Count; ++ii)
                {
                    if (!PlayerFighters[ii].IsEmpty)
                        PlayerFighters[ii].transform.position = SpawnPositionInfo.PlayerBattlePosition[jj++].position;
                }
            }
            // After wave 0 the camera is moved with a zero duration, so a resumed battle starts
            // from the moved camera position.
            if (BattleInfo.CurWave != 0)
            {
                MyBattleCam.PlayHorizontalMove(0.0f);
            }

            // Cache entries are matched to slots by index, and the loop stops when the cache has
            // fewer entries than there are slots.
            for (int ii = 0; ii < PlayerFighters.Count; ++ii)
            {
                if (ManagerTempInfo.Temp.NewBattleCache.PlayerCache.Count <= ii)
                    break;
                
                if (PlayerFighters[ii].IsEmpty)
                    continue;
                
                var cacheData = ManagerTempInfo.Temp.NewBattleCache.PlayerCache[ii];

                PlayerFighters[ii].SetSkillAttack(cacheData.UseSkillAtk);
                // The difference from full HP is passed; for example, TempTotalHP 1000 and a
                // cached Hp of 640 gives 360.
                PlayerFighters[ii].UpdateHitPoint(PlayerFighters[ii].TempTotalHP - cacheData.Hp, false);
                PlayerFighters[ii].AddAngryValue(cacheData.Mp, false);
                PlayerFighters[ii].SwitchProperty(cacheData.eProperty);//卡牌属性
                PlayerFighters[ii].LeaderData.Counter = cacheData.LeaderSkillCounter;

                foreach (KeyValuePair<E_SkillKind_Target, SkillBuff> buffPair in cacheData.BuffMap)
                {
                    BattleHelper.AddBuffByData(PlayerFighters[ii], buffPair.Value, buffPair.Key, true);
                }
                foreach (KeyValuePair<E_SkillKind_Target, SkillBuff> debuffPair in cacheData.DebuffMap)
                {
                    BattleHelper.AddBuffByData(PlayerFighters[ii], debuffPair.Value, debuffPair.Key, false);
                }
            }
            // Enemy state is restored only when the save asked for it; NextWaveSetup saves with
            // false.
            if (ManagerTempInfo.Temp.NewBattleCache.UseEnemyData)
            {
                for (int ii = 0; ii < EnemyFighters.Count; ++ii)
                {
                    if (ManagerTempInfo.Temp.NewBattleCache.EnemyCache.Count <= ii)
                        break;

                    if (EnemyFighters[ii].IsEmpty)
                        continue;

                    var cacheEnemyData = ManagerTempInfo.Temp.NewBattleCache.EnemyCache[ii];

                    EnemyFighters[ii].UpdateHitPoint(EnemyFighters[ii].TempTotalHP - cacheEnemyData.Hp, false);
                    EnemyFighters[ii].SwitchProperty(cacheEnemyData.eProperty);//卡牌属性
                    
                    foreach (KeyValuePair<E_SkillKind_Target, SkillBuff> buffPair in cacheEnemyData.BuffMap)
                    {
                        BattleHelper.AddBuffByData(EnemyFighters[ii], buffPair.Value, buffPair.Key, true);
                    }
                    foreach (KeyValuePair<E_SkillKind_Target, SkillBuff> debuffPair in cacheEnemyData.DebuffMap)
                    {
                        BattleHelper.AddBuffByData(EnemyFighters[ii], debuffPair.Value, debuffPair.Key, false);
                    }
                }
            }
            
            // New lists are built, so later additions do not change the lists held by the cache.
            UseItemList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseItemList);
            UseItemToBossList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseItemToBossList);
            UseSkillList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseSkillList);
            UseSkillToBossList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseSkillToBossList);
            UseItemCount = ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseItemCount;
            UseSkillCount = ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseSkillCount;
        }

        #endregion

        /// <summary>
        /// True when any enemy slot is not dead; an empty list gives false.
        /// </summary>
        public bool IsEnemyAlive()
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
                if (!EnemyFighters[ii].IsDead)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With TotalWave 3, this is true only on wave 2.
        /// </summary>
        public bool IsFinalWave()
        {
            return BattleInfo.CurWave >= (BattleInfo.TotalWave - 1);
        }

        /// <summary>
        /// With TotalWave 3, this is true on waves 1 and 2; PerformDropItem tests IsFinalWave
        /// first, so only wave 1 reaches its second branch.
        /// </summary>
        public bool IsBeforeFinalWave()
        {
            return BattleInfo.CurWave >= (BattleInfo.TotalWave - 2);
        }

        #region LittleGame

        /// <summary>
        /// All fighters get SuperMan for the mini game; only Tangle plays a preparation animation,
        /// the Charge animation on alive players and enemies.
        /// </summary>
        public void ProcessLittleGameReady(E_AddFuncType inType)
        {
            BattleHelper.SetFighterSuperMan(EnemyFighters, true);
            BattleHelper.SetFighterSuperMan(PlayerFighters, true);

            switch (inType)
            {
                case E_AddFuncType.Tangle:
                    PlayerPlayAnimation(E_Anim.Charge, true, true);
                    EnemyPlayAnimation(E_Anim.Charge, true);
                    break;
                case E_AddFuncType.ScreamDuck:
                    {
                    }
                    break;
                case E_AddFuncType.PropertyRoller:
                    {
                    }
                    break;
                case E_AddFuncType.HealingChich:
                    {
                    }
                    break;

            }
        }

        /// <summary>
        /// Tangle jumps both sides to the middle in 0.3 seconds and hides the players' VFX; the
        /// other mini games do nothing at start.
        /// </summary>
        public void ProcessLittleGameStart(E_AddFuncType inType)
        {
            switch (inType)
            {
                case E_AddFuncType.Tangle:
                    PlayerJumpToCenter(E_RunMode.Attack, 0.3f);
                    EnemyJumpToCenter(E_RunMode.Attack, 0.3f);
                    var targetList = BattleHelper.PickAvailableFighter(PlayerFighters);
                    for (int ii = 0; ii < targetList.Count; ++ii)
                    {
                        targetList[ii].SetVfxVisable(false);
                    }
                    break;
                case E_AddFuncType.ScreamDuck:
                    {
                    }
                    break;
                case E_AddFuncType.PropertyRoller:
                    {
                    }
                    break;
                case E_AddFuncType.HealingChich:
                    {
                    }
                    break;

            }
        }

        /// <summary>
        /// SuperMan is removed again before the chosen mini game's result is applied; ScreamDuck
        /// applies at once, and the others run as coroutines.
        /// </summary>
        public void ProcessLittleGameEnd(E_AddFuncType inType, eLittleGameResult inScore, int inValue)
        {
            BattleHelper.SetFighterSuperMan(EnemyFighters, false);
            BattleHelper.SetFighterSuperMan(PlayerFighters, false);

            switch (inType)
            {
                case E_AddFuncType.Tangle:
                    StartCoroutine(ProcessLittleGameTangle(inScore, inValue));
                    break;
                case E_AddFuncType.ScreamDuck:
                    ProcessLittleGameScreamDuck(inScore, inValue);
                    break;
                case E_AddFuncType.PropertyRoller:
                    StartCoroutine(ProcessLittleGameRoller(inScore, inValue));
                    break;
                case E_AddFuncType.HealingChich:
                    StartCoroutine(ProcessLittleGameChick(inScore, inValue));
                    break;
            }
        }

        /// <summary>
        /// Players jump back to their battle points in 0.2 seconds and play the daze animation with
        /// their VFX shown again. After 1.0 - 0.2 - 0.2 = 0.6 more seconds the enemies hop for one
        /// second, then each available enemy takes damage computed by TransferValueAmount from its
        /// current HP and inValue as a percentage.
        /// </summary>
        IEnumerator ProcessLittleGameTangle(eLittleGameResult inScore, int inValue)
        {
            float duration = 1.0f;
            float playerJump = 0.2f;
            PlayerJumpToCenter(E_RunMode.Retreat, playerJump);
            yield return new WaitForSeconds(playerJump);
            PlayerPlayDaze(true, true);
            var targetList = BattleHelper.PickAvailableFighter(PlayerFighters);
            for (int ii = 0; ii < targetList.Count; ++ii)
            {
                targetList[ii].SetVfxVisable(true);
            }

            yield return new WaitForSeconds(duration - playerJump - 0.2f);
            EnemyJumpToCenter(E_RunMode.Retreat, duration);

            yield return new WaitForSeconds(duration);

            var aliveEnemy = BattleHelper.PickAvailableFighter(EnemyFighters);
            for(int i = 0; i < aliveEnemy.Count; i ++)
            {
                int damage = BattleHelper.TransferValueAmount(aliveEnemy[i].Hp, inValue, E_Skill_Amount.Percent);
                aliveEnemy[i].UpdateHitPoint(damage, false, false, true);
            }
        }

        /// <summary>
        /// Builds a temporary skill that applies Confusion to all available enemies for 2 rounds,
        /// with inValue as its success value, then plays the hit recovery animation on them.
        /// </summary>
        void ProcessLittleGameScreamDuck(eLittleGameResult inScore, int inValue)
        {
            baseSkill newSkill;

            newSkill = new baseSkill();
            newSkill.SkillTarget = E_Skill_Target.OtherSide;
            newSkill.SkillRange = E_Skill_Range.All;
            newSkill.EffectID = ManagerData.GameData.GetSkillLoopPrefab(E_SkillKind_Target.Confusion);
            newSkill.EffectKindTraget = E_SkillKind_Target.Confusion;
            newSkill.EffectSuccess = inValue;
            newSkill.EffectRound = 2;
            newSkill.EffectKind = E_SkillKind.Reduction;
            newSkill.SpawnPositionType = eEffectSpawnPos.Body;

            var targetList = BattleHelper.PickAvailableFighter(EnemyFighters);

            BattleHelper.ProcessSkillEffect(newSkill, targetList, E_Property.None, null);

            EnemyPlayAnimationRecovery(E_Anim.Hit);
        }

        /// <summary>
        /// After 3 seconds the mini game score is turned into a property, and a matching condition
        /// skill is applied to all available player fighters.
        /// </summary>
        IEnumerator ProcessLittleGameRoller(eLittleGameResult inScore, int inValue)
        {
            yield return new WaitForSeconds(3.0f);
            E_Property newProperty = BattleHelper.TransferProperty(inScore);
            baseSkill propSkill = new baseSkill();
            propSkill.SkillTarget = E_Skill_Target.OurSide;
            propSkill.SkillRange = E_Skill_Range.All;
            propSkill.SkillKind = E_SkillKind.Condition;
            propSkill.SkillKindTraget = BattleHelper.TransferSkillProperty(newProperty);
            propSkill.EffectID = ManagerData.GameData.GetSkillLoopPrefab(propSkill.SkillKindTraget);
            propSkill.SpawnPositionType = eEffectSpawnPos.Body;

            var targetList = BattleHelper.PickAvailableFighter(PlayerFighters);

            BattleHelper.ProcessSkillEffect(propSkill, targetList, E_Property.None, null);
        }

        /// <summary>
        /// After 1.5 seconds, a heal of inValue percent on TotalHP is applied to all available
        /// player fighters.
        /// </summary>
        IEnumerator ProcessLittleGameChick(eLittleGameResult inScore, int inValue)
        {
            yield return new WaitForSeconds(1.5f);
            baseSkill healSkill = new baseSkill();
            healSkill.SkillTarget = E_Skill_Target.OurSide;
            healSkill.SkillRange = E_Skill_Range.All;
            healSkill.SkillKind = E_SkillKind.Promotion;
            healSkill.SkillKindTraget = E_SkillKind_Target.TotalHP;
            healSkill.EffectID = ManagerData.GameData.GetSkillLoopPrefab(E_SkillKind_Target.HP);
            healSkill.SpawnPositionType = eEffectSpawnPos.None;
            healSkill.SkillValue = inValue;
            healSkill.SkillValueAmount = E_Skill_Amount.Percent;

            var targetList = BattleHelper.PickAvailableFighter(PlayerFighters);

            BattleHelper.ProcessSkillEffect(healSkill, targetList, E_Property.None, null);
        }

        #endregion

        #region Add to use skill or item id list

        /// <summary>
        /// Counts every use but stores each ID only once per list. Example: casting skill 7 twice
        /// at a boss leaves 7 once in both lists and adds 2 to UseSkillCount.
        /// </summary>
        public void AddUseSkillList(int inID, bool bBoss)
        {
            AddSkillEverUse(inID);

            if (bBoss)
                AddSkillToBossEverUse(inID);

            ++UseSkillCount;
        }

        public void AddSkillEverUse(int inID)
        {
            if (!IsSkillEverUse(inID))
                UseSkillList.Add(inID);
        }
        /// <summary>
        /// Linear scan of the list; the boss and item variants below work the same way.
        /// </summary>
        public bool IsSkillEverUse(int inID)
        {
            bool bResult = false;
            if (UseSkillList.Exists(delegate (int x) { return x == inID; }))
            {
                bResult = true;
            }
            return bResult;
        }

        public void AddSkillToBossEverUse(int inID)
        {
            if (!IsSkillToBossEverUse(inID))
                UseSkillToBossList.Add(inID);
        }
        public bool IsSkillToBossEverUse(int inID)
        {
            bool bResult = false;
            if (UseSkillToBossList.Exists(delegate (int x) { return x == inID; }))
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Same rules as AddUseSkillList, applied to items.
        /// </summary>
        public void AddUseItemList(int inID, bool bBoss)
        {
            AddItemEverUse(inID);

            if (bBoss)
                AddItemToBossEverUse(inID);

            ++UseItemCount;
        }

        public void AddItemEverUse(int inID)
        {
            if (!IsItemEverUse(inID))
                UseItemList.Add(inID);
        }
        public bool IsItemEverUse(int inID)
        {
            bool bResult = false;
            if (UseItemList.Exists(delegate (int x) { return x == inID; }))
            {
                bResult = true;
            }
            return bResult;
        }

        public void AddItemToBossEverUse(int inID)
        {
            if (!IsItemToBossEverUse(inID))
                UseItemToBossList.Add(inID);
        }
        public bool IsItemToBossEverUse(int inID)
        {
            bool bResult = false;
            if (UseItemToBossList.Exists(delegate (int x) { return x == inID; }))
            {
                bResult = true;
            }
            return bResult;
        }

        #endregion

        /// <summary>
        /// Only the foreground child of the scenery is toggled; when no foreground was found it
        /// does nothing.
        /// </summary>
        public void SetSceneObjectActive(bool bActive)
        {
            if (ForegroundTrans == null)
                return;

            ForegroundTrans.gameObject.SetActive(bActive);
        }

        /// <summary>
        /// TotalGiftCount is the reward count stored in the battle cache for this battle.
        /// </summary>
        void InitDropItem()
        {
            TotalGiftCount = ManagerTempInfo.Temp.NewBattleCache.RewardCount;
            CurDropGift = 0;
        }

        /// <summary>
        /// Decides how many rewards to drop when an enemy dies. Before the last wave, a
        /// FakeDropRate chance drops one but never past TotalGiftCount - 1, and clearing the
        /// second-to-last wave drops everything up to TotalGiftCount - 1. On the last wave single
        /// drops may reach the total, and clearing it drops all that remain. Example: with a total
        /// of 5 and 2 already shown, clearing the second-to-last wave drops 2 more and leaves 1.
        /// </summary>
        public void PerformDropItem(FighterCommander inFighter)
        {
            if (inFighter == null || inFighter.IsPlayer)
                return;

            if (CurDropGift >= TotalGiftCount)
                return;

            if (IsFinalWave())
            {
                if (BattleHelper.CheckFighterAllDead(EnemyFighters))
                {
                    int andDropCount = TotalGiftCount - CurDropGift;
                    if (andDropCount > 0)
                    {
                        ProcessDropItem(inFighter, CurDropGift, andDropCount);
                        CurDropGift += andDropCount;
                    }
                }
                else
                {
                    if (!BattleHelper.RandomRange100(FakeDropRate))
                        return;

                    ProcessDropItem(inFighter, CurDropGift, 1);
                    ++CurDropGift;
                }
            }
            else if(IsBeforeFinalWave())
            {
                if (BattleHelper.CheckFighterAllDead(EnemyFighters))
                {
                    int andDropCount = TotalGiftCount - 1 - CurDropGift;
                    if (andDropCount > 0)
                    {
                        ProcessDropItem(inFighter, CurDropGift, andDropCount);
                        CurDropGift += andDropCount;
                    }
                }
                else
                {
                    if (!BattleHelper.RandomRange100(FakeDropRate))
                        return;

                    if (TotalGiftCount - 1 > CurDropGift)
                    {
                        ProcessDropItem(inFighter, CurDropGift, 1);
                        ++CurDropGift;
                    }
                }
            }
            else
            {
                if (!BattleHelper.RandomRange100(FakeDropRate))
                    return;

                if (TotalGiftCount - 1 > CurDropGift)
                {
                    ProcessDropItem(inFighter, CurDropGift, 1);
                    ++CurDropGift;
                }
            }
        }

        /// <summary>
        /// Spawns pooled objects for the cached gifts from inIdx to inIdx + inCount - 1, stopping
        /// at the end of DropGift, and skips kinds other than Item, Material and Coin. Subtracting
        /// an interlude of -1 adds 1 to the x offset per drop, and each start delay grows by
        /// WaitDropInterlude: offsets 0, 1, 2 and delays 0.7, 0.95, 1.2 with the default 0.25.
        /// </summary>
        void ProcessDropItem(FighterCommander inFighter, int inIdx, int inCount)
        {
            float offset = 0.0f;
            float interlude = -1.0f; //兩個Prefab間隔
            float startDelay = 0.7f;

            var gifts = ManagerTempInfo.Temp.NewBattleCache.DropGift;

            for (int ii = inIdx; ii < inIdx + inCount; ++ii)
            {
                if (ii >= gifts.Count)
                    break;

                GameObject dropPrefab = null;
                baseGift gift = gifts[ii];
                switch (gift.GiftKind)
                {
                    case E_OwnerKind.Item:
                        dropPrefab = ObjectPoolManager.CreatePooled(GiftItemObject, Vector3.zero, Quaternion.identity);
                        break;
                    case E_OwnerKind.Material:
                        dropPrefab = ObjectPoolManager.CreatePooled(GiftMaterialObject, Vector3.zero, Quaternion.identity);
                        break;
                    case E_OwnerKind.Coin:
                        dropPrefab = ObjectPoolManager.CreatePooled(GiftCoinObject, Vector3.zero, Quaternion.identity);
                        break;
                }

                if (dropPrefab == null)
                    continue;
                
                var item = dropPrefab.transform;

                Vector3 newPos = inFighter.GetTransform().position;
                newPos.x += offset;
                newPos.z += 0.01f;

                offset -= interlude;

                item.SetParent(GiftMoveToTran, false);
                // The world point is projected to the screen with the main camera and back with
                // the canvas camera, so the drop starts over the fighter in UI space.
                Vector3 screenPos = Camera.main.WorldToScreenPoint(newPos);
                Vector3 endPos = CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(screenPos);
                VFXDropGift dropGift = dropPrefab.GetComponent<VFXDropGift>();
                
                if(dropGift!=null)
                    dropGift.Play(endPos, GiftMoveToTran, WaitDropTime, startDelay, () =>
                    {
                        // Each finished animation shows CurDropGift as it is at that moment, which
                        // PerformDropItem has already raised for the whole batch.
                        MyViewSystem.SetDripGiftCount(CurDropGift);
                    });

                startDelay += WaitDropInterlude;
            }
        }

        public bool IsStandaloneMode()
        {
            if (MyStandalone != null && MyStandalone.IsStandaloneMode())
                return true;

            return false;
        }

        public void PlayBGM()
        {
            var MyAudio = Singleton<AudioSingleton>.Instance;
            // When the level has no BGM of its own, the current wave's IsTalk chooses boss music
            // over normal battle music.
            MyAudio.PlayBGM(string.IsNullOrEmpty(MyLevelInfo.BGM) ? BattleInfo.WaveList[BattleInfo.CurWave].IsTalk ? InfoSP.MusicBossBattle : InfoSP.MusicNormalBattle : MyLevelInfo.BGM, false, true, 2.0f);
        }

        /// <summary>
        /// Only the first call takes effect, because a battle state exists after it. PvP gets
        /// PvpBattleState, while PVE, Raid and any other type get PveBattleState.
        /// </summary>
        public void SetGameMode(eBattleType inType)
        {
            if (MyBattleState != null)
                return;

            BattleType = inType;

            switch (inType)
            {
                case eBattleType.PVP:
                    MyBattleState = gameObject.AddComponent<PvpBattleState>();
                    break;
                case eBattleType.PVE:
                case eBattleType.Raid:
                default:
                    MyBattleState = gameObject.AddComponent<PveBattleState>();
                    break;
            }
        }

        /// <summary>
        /// Delegates to the battle state's CheckGame.
        /// </summary>
        public bool IsGameEnding()
        {
            return MyBattleState.CheckGame();
        }

        /// <summary>
        /// Changes only renderer visibility; the fighters stay in their lists and in the CTB.
        /// </summary>
        public void SetEnemyVisable(bool bActive)
        {
            for (int ii = 0; ii < EnemyFighters.Count; ++ii)
            {
              EnemyFighters[ii].SetRendererVisable(bActive);
            }
        }
    }
}
